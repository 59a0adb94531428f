namespace RalnoDor.Repository.Configuration
{
    /// <summary>
    /// Marks a configuration of type T that a configuration repository keeps on disk.
    /// </summary>
    public interface IXmlConfigurationWithPersistance<T>
    {
    }
}
