/*
 * Exposes a single XML file as a repository of at most one T, delegating reads and writes to an
 * IXmlReaderWithMaybe at RepositoryFullPath.
 */
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Repository.Repositories.Interfaces;
using RalnoDor.CollectionExtensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalnoDor.Repository.Repositories.Implementations
{
    public class XmlFileRepositoryWithMaybe<T> : IRepositoryWithMaybe<T>, IGetRepositoryWithMaybe<T>
    {
        IXmlReaderWithMaybe<T> _xmlReader;

        public XmlFileRepositoryWithMaybe(string repositoryFullPath, IXmlReaderWithMaybe<T> xmlReader)
        {
            RepositoryFullPath = repositoryFullPath;
            _xmlReader = xmlReader;
        }

        public string RepositoryFullPath { get; private set; }

        public List<T> Get()
        {
            // Passes the file name without its extension as the id, then turns the Maybe into a
            // list through ToList.
            return Get(Path.GetFileNameWithoutExtension(RepositoryFullPath)).ToList();
        }

        public Maybe<T> Get(string id)
        {
            // The id is not used; every call reads RepositoryFullPath.
            return _xmlReader.DeserializeItem(RepositoryFullPath);
        }

        public void Delete(T configuration)
        {
            // The same file that Get and Save use.
            var fullPathToFile = RepositoryFullPath;

            if (File.Exists(fullPathToFile))
            {
                File.Delete(fullPathToFile);
            }
        }

        public void Save(T configuration)
        {
            // Errors raised by the reader are not caught here.
            _xmlReader.SerializeItem(configuration, RepositoryFullPath);
        }
    }
}
