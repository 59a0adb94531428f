/*
 * Stores each T in its own file under RepositoryFullPath, named by the caller's file name plus
 * FileExtension, using a reader that the injected factory builds for each full path. Load falls
 * back to the optional default provider when the reader returns null and saves that default at
 * once. Save reports the written path, and Delete reports whether the file is gone. GetAll reads
 * the whole directory through SerializedTypeProvider rather than through the factory's readers.
 */
using RalnoDor.CollectionExtensions;
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Data.Factory.Interfaces;
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Repository.Repositories.Interfaces;
using System.Collections.Generic;
using System.IO;

namespace RalnoDor.Repository.Repositories.Implementations
{
    public class XmlDirectoryRepository<T> : IDirectoryRepository<T>
    {
        IFactory<IXmlReader<T>, string> _xmlReaderFactory;
        IFactory<T> _defaultSettingsProvider;

        public string RepositoryFullPath { get; set; }

        /// <summary>
        /// Public and mutable; every method builds paths from its current value, e.g. "alpha"
        /// becomes RepositoryFullPath\alpha.xml.
        /// </summary>
        public string FileExtension = ".xml";

        public XmlDirectoryRepository(
            string repositoryFullPath,
            IFactory<IXmlReader<T>, string> xmlReaderFactory)
        {
            RepositoryFullPath = repositoryFullPath;
            _xmlReaderFactory = xmlReaderFactory;
        }

        public XmlDirectoryRepository(string repositoryFullPath,
            IFactory<IXmlReader<T>, string> xmlReaderFactory,
            IFactory<T> defaultSettingsProvider) : this (repositoryFullPath, xmlReaderFactory)
        {
            _defaultSettingsProvider = defaultSettingsProvider;
        }

        public T Load(string fileName)
        {
            IXmlReader<T> xmlReader = _xmlReaderFactory.Construct(Path.Combine(RepositoryFullPath, fileName + FileExtension));
            T result = xmlReader.DeserializeItem();

            if (result == null && _defaultSettingsProvider != null)
            {
                result = _defaultSettingsProvider.Construct();
                // The outcome of this save is not checked; the default is returned even if writing
                // failed.
                Save(fileName, result);
            }

            return result;
        }

        public string Save(string fileName, T configuration)
        {
            string filePath = Path.Combine(RepositoryFullPath, fileName + FileExtension);
            IXmlReader<T> xmlReader = _xmlReaderFactory.Construct(filePath);
            // An empty string signals a failed write.
            return xmlReader.SerializeItem(configuration) == true ?
                filePath :
                "";
        }

        public bool Delete(string fileName)
        {
            string filePath = Path.Combine(RepositoryFullPath, fileName + FileExtension);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);

                // True only when the file existed and no longer exists after deletion.
                return !File.Exists(filePath);
            }

            return false;
        }

        public List<T> GetAll()
        {
            SerializedTypeProvider serTypeProv = new SerializedTypeProvider(RepositoryFullPath);

            return serTypeProv.GetObjectsFromPath<T>(true);
        }
    }
}
