/*
 * Wraps one XML file and an IXmlReader, with Mode deciding whether writes happen. Load uses the
 * optional custom deserializer only when it is set and the file exists, and the reader otherwise.
 * A non-null result goes through the load processing function; a null one is replaced by the
 * default provider's object, which is saved unless Mode is Read. Save applies the save processing
 * function before writing.
 */
using RalnoDor.Repository.Data.Factory.Interfaces;
using RalnoDor.Repository.Data.Xml.Interfaces;
using RalnoDor.Repository.Repositories.Interfaces;
using RalnoDor.Utilities;
using System;
using System.IO;

namespace RalnoDor.Repository.Repositories.Implementations
{
    public class XmlFileRepository<T> : IRepository<T>
    {
        IXmlReader<T> _xmlReader;
        IFactory<T> _defaultSettingsProvider;

        Func<string, T> _deserializeFunc;
        Func<T, T> _loadProcessingFunc;
        Func<T, T> _saveProcessingFunc;

        public RepositoryMode Mode { get; set; }
        public string RepositoryFullPath { get; private set; }

        public XmlFileRepository(string repositoryFullPath, IXmlReader<T> xmlReader) 
        {
            RepositoryFullPath = repositoryFullPath;
            _xmlReader = xmlReader;
        }

        public XmlFileRepository(string repositoryFullPath, IXmlReader<T> xmlReader, IFactory<T> defaultSettingsProvider) : this (repositoryFullPath, xmlReader)
        {
            _defaultSettingsProvider = defaultSettingsProvider;
        }

        public XmlFileRepository(string repositoryFullPath,
            IXmlReader<T> xmlReader,
            IFactory<T> defaultSettingsProvider,
            Func<T, T> loadProcessingFunc,
            Func<T, T> saveProcessingFunc,
            Func<string, T> deserializeFunc = null) : this(repositoryFullPath, xmlReader, defaultSettingsProvider)
        {
            _loadProcessingFunc = loadProcessingFunc;
            _saveProcessingFunc = saveProcessingFunc;
            _deserializeFunc = deserializeFunc;
        }

        public T Load()
        {
            // With a custom deserializer but no file, the call still goes to the reader, so the
            // reader decides what an absent file yields.
            T item = _deserializeFunc != null && InputOutputUtilities.FileExists(RepositoryFullPath) ? _deserializeFunc(RepositoryFullPath) : _xmlReader.DeserializeItem();

            if (item != null && _loadProcessingFunc != null)
                item = _loadProcessingFunc(item);

            // The default item skips the load processing function but passes through the save one
            // when it is saved.
            if (item == null && _defaultSettingsProvider != null)
            {
                item = _defaultSettingsProvider.Construct();
                if(Mode != RepositoryMode.Read)
                    Save(item);
            }

            return item;
        }

        public bool Save(T item)
        {
            if (Mode == RepositoryMode.ReadWrite)
            {
                if (item != null && _saveProcessingFunc != null) item = _saveProcessingFunc(item);
                
                return _xmlReader.SerializeItem(item);
            }

            // In Read mode nothing is written, yet true is returned; any mode other than Read and
            // ReadWrite gives false.
            return Mode == RepositoryMode.Read ? true : false;
        }

        public bool Delete()
        {
            // Ignores Mode and the reader and removes the file directly.
            if (File.Exists(RepositoryFullPath))
            {
                File.Delete(RepositoryFullPath);

                return !File.Exists(RepositoryFullPath);
            }

            return false;
        }
    }
}
