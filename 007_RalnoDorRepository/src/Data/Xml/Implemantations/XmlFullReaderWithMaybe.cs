/*
 * Reads and writes objects of type T as XML files whose paths are given on each call, wrapping
 * reads in Maybe. DeserializeItems visits the paths in the given order and collects values through
 * each Maybe's Do callback. DeserializeItem takes the None path only for a missing file, and
 * writes create the parent folder before serializing.
 */
using RalnoDor.CollectionExtensions;
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Utilities.SerializationUtils;
using System.Collections.Generic;
using System.IO;

namespace RalnoDor.Repository.Data.Xml.Implemantations
{
    public class XmlFullReaderWithMaybe<T> : IXmlReaderWithMaybe<T> where T : class
    {
        public XmlFullReaderWithMaybe(string repositoryPath)
        {
            RepositoryPath = repositoryPath;
        }

        public string RepositoryPath { get; private set; }

        public List<T> DeserializeItems(IEnumerable<string> fullPaths)
        {
            List<T> configurations = new List<T>();

            foreach (var fp in fullPaths)
            {
                DeserializeItem(fp).Do(c =>
                {
                    configurations.Add(c);
                });
            }

            return configurations;
        }

        public Maybe<T> DeserializeItem(string fullPath)
        {
            if (!File.Exists(fullPath))
                return Maybe<T>.None();

            // When the deserializer throws, item stays null and is what Some receives below; only
            // a missing file takes the None path above.
            var item = default(T);
            try
            {
                item = Serializer.DeserializeXml(typeof(T), fullPath, false, false) as T;
            } catch { }

            return Maybe<T>.Some(item);
        }

        /// <summary>
        /// A write that fails is thrown to the caller.
        /// </summary>
        public void SerializeItem(T item, string fullPath)
        {
            var path = fullPath;
            // Creating the folder first lets the serializer write to a path whose directory does
            // not yet exist.
            CreateDirectoryIfNotExist(path);

            Serializer.SerializeXml(item, path);
        }

        void CreateDirectoryIfNotExist(string fullPath)
        {
            string dirName = Path.GetDirectoryName(fullPath);

            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);
        }
    }
}
