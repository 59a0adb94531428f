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

        public string ConfigurationName { get; set; }

        /// <summary>
        /// The default named in the folder; null where the folder names none.
        /// </summary>
        public static DefaultConfigurationNameProvider GetDefaultConfigInfo(string path)
        {
            var fullPath = Path.Combine(path, FileName);
            return File.Exists(fullPath)
                ? Serializer.DeserializeXml(typeof(DefaultConfigurationNameProvider), fullPath, true, true) as DefaultConfigurationNameProvider
                : null;
        }
    }
}
