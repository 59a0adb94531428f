namespace RalnoDor.Repository.Configuration.Interfaces
{
    /// <summary>
    /// A configuration kept as an XML file among others of its kind in a folder.
    /// </summary>
    public interface IConfiguration : IXmlConfiguration
    {
    }
}
