using System.IO;
using RalnoDor.Utilities.SerializationUtils;

namespace RalnoDor.Repository.Common
{
    /// <summary>
    /// The name of a folder's default configuration, kept in the folder's "_Default_Configuration.xml".
    /// </summary>
    public class DefaultConfigurationNameProvider
    {
        public const string FileName = "_Default_Configuration.xml";

        private string _path;

        public string ConfigurationName { get; set; }

        /// <summary>
        /// The default named in the folder, kept with the folder; one naming none where the folder has no default
        /// file yet, null where its file cannot be read.
        /// </summary>
        public static DefaultConfigurationNameProvider GetDefaultConfigInfo(string path)
        {
            var fullPath = Path.Combine(path, FileName);
            var provider = File.Exists(fullPath)
                ? Serializer.DeserializeXml(typeof(DefaultConfigurationNameProvider), fullPath, true, true) as DefaultConfigurationNameProvider
                : new DefaultConfigurationNameProvider();
            if (provider != null)
                provider._path = path;
            return provider;
        }

        /// <summary>
        /// Writes the default's name to the folder's file.
        /// </summary>
        public void Persist()
        {
            Serializer.SerializeXml(this, Path.Combine(_path, FileName));
        }
    }
}
