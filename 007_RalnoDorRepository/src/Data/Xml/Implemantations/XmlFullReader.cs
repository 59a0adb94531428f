/*
 * Loads and saves one whole object of type T as the XML file at XmlFilePath. DeserializeItem gives
 * null when the file is absent or deserialization throws, and SerializeItem turns a failed write
 * into false. The flag set by the second constructor is passed unchanged to
 * Serializer.DeserializeXml.
 */
#region StandardNamespaces
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Utilities;
using RalnoDor.Utilities.SerializationUtils;
using System;
using System.IO;
#endregion


namespace RalnoDor.Repository.Data.Xml.Implemantations
{
    public class XmlFullReader<T> : IXmlReader<T>
    where T : class
    {
        /// <summary>
        /// Stays false unless the two-argument constructor sets it.
        /// </summary>
        bool _checkForCanDeserialize;

        public string XmlFilePath { get; private set; }

        public XmlFullReader(string repositoryPath)
        {
            XmlFilePath = repositoryPath;
        }

        public XmlFullReader(string repositoryPath, bool checkForCanDeserialize) : this(repositoryPath)
        {
            _checkForCanDeserialize = checkForCanDeserialize;
        }

        public virtual T DeserializeItem()
        {
            T item = null;

            try
            {
                if (InputOutputUtilities.FileExists(XmlFilePath))
                {
                    item = Serializer.DeserializeXml(typeof(T), XmlFilePath, false, _checkForCanDeserialize) as T;
                }
            } catch 
            {
            }

            return item;
        }

        public bool SerializeItem(T item)
        {
            // Runs outside the try, so an error while creating the parent folder reaches the
            // caller instead of becoming false.
            CreateDirectoryIfNotExist(XmlFilePath);

            try
            {
                Serializer.SerializeXml(item, XmlFilePath);
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        void CreateDirectoryIfNotExist(string fullPath)
        {
            string dirName = Path.GetDirectoryName(fullPath);

            if (!Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);
        }
    }
}
