namespace RalnoDor.Repository.Configuration
{
    /// <summary>
    /// A configuration kept as an XML file, known by its name.
    /// </summary>
    public interface IXmlConfiguration
    {
        string ConfigurationName { get; set; }
    }
}
