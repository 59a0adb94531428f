/*
 * Abstract base for repositories of configuration files in the directory returned by GetPath,
 * caching every deserialized file except _excludeFile. Subclasses can adjust the loaded set
 * through OnAllConfigurationsWasReadFromRepository, which ReLoad calls after each read, and the
 * returned lists through OnConfigReturn. SaveConfigurationWithInstanceLogic and
 * InsertToConfigurationsPartOrSheathing return false unless overridden. Lookups prefer the name
 * from the default-configuration provider and fall back to the first usable entry.
 */
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration;
using RalnoDor.Repository.Repositories.Interfaces;
using RalnoDor.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalnoDor.Repository.Repositories.Implementations
{
    public abstract class GenericRepository<T> : IConfigurationFilesRepositorySimple<T> 
        where T : IXmlConfiguration, IXmlConfigurationWithPersistance<T>, new()
    {
        private string _path;

        protected IEnumerable<DeserializedObjectFromFile<T>> _configurations;

        private DefaultConfigurationNameProvider _defaultConfigInfo;

        /// <summary>
        /// Called from the base constructor through Init, before any derived constructor body runs,
        /// so an override must not depend on state that a derived constructor sets.
        /// </summary>
        public abstract string GetPath();

        //---------------------------------------------------------
        public DefaultConfigurationNameProvider DefaultConfigInfo
        {
            get
            {
                return _defaultConfigInfo;
            }
            set
            {
                _defaultConfigInfo = value;
            }
        }

        public IEnumerable<DeserializedObjectFromFile<T>> Configurations
        {
            get
            {
                return _configurations;
            }
        }

        readonly string _excludeFile = "_Default_Configuration.xml";
        //---------------------------------------------------------
        public GenericRepository(bool init = true) 
        {
            // Passing false defers loading until the caller invokes Init.
            if(init)
                Init();
        }

        /// <summary>
        /// This constructor skips directory creation and the default provider, so
        /// _defaultConfigInfo stays null unless set through DefaultConfigInfo; errors during
        /// loading are swallowed.
        /// </summary>
        public GenericRepository(string path)
        {
            try
            {
                _path = path;

                ReLoad();
            }
            catch
            {
            }
        }

        public void Init()
        {
            try
            {
                _path = GetPath();

                // The directory is created first so that the provider lookup and the scan below
                // have a directory to read.
                Directory.CreateDirectory(_path);

                _defaultConfigInfo = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_path);

                ReLoad();
            }
            catch
            {
            }
        }

        public virtual void ReLoad() 
        {
            SerializedTypeProvider serTypeProv = new SerializedTypeProvider(_path);

            serTypeProv.ExcludeNames = new List<string> { _excludeFile };

            _configurations = serTypeProv.GetObjectsAndFileInfoFromPath<T>(false);

            // The hook receives the freshly read sequence, and its return value replaces the
            // cache.
            _configurations = OnAllConfigurationsWasReadFromRepository(Configurations);
        }

        public virtual bool SaveConfigurationWithInstanceLogic(T config, bool plsOnlyInstances = false) 
        {
            return false;
        }

        protected virtual IEnumerable<DeserializedObjectFromFile<T>> OnAllConfigurationsWasReadFromRepository(IEnumerable<DeserializedObjectFromFile<T>> configs) 
        {
            return configs;
        }
        
        public DeserializedObjectFromFile<T> GetDefaultConfig()
        {
            try
            {
                // A null DefaultConfigInfo throws here and is caught, falling through to the
                // fallback below; entries whose Item is null are passed over.
                DeserializedObjectFromFile<T> result = Configurations.FirstOrDefault(x => x.Item != null && x.Item.ConfigurationName == _defaultConfigInfo.ConfigurationName);
                if (result != null && result.Item != null)
                    return result;
            }
            catch
            {
            }

            // The null-conditional makes a missing cache give null instead of throwing.
            return Configurations?.FirstOrDefault(x => x.Item != null && x.Item.ConfigurationName != "-1");
        }

        public T GetDefaultConfigItem()
        {
            try
            {
                // A null cache makes Any throw, and the catch then returns a new T; an empty cache
                // is reloaded once.
                if (!_configurations.Any())
                    ReLoad();

                // Goes through GetConfigBaseInfo, so an OnConfigReturn override changes which
                // items the default is chosen from.
                T result = GetConfigBaseInfo().FirstOrDefault(x => x.ConfigurationName == _defaultConfigInfo?.ConfigurationName);
                if (result != null)
                    return result;

                result = GetConfigBaseInfo().FirstOrDefault();
                if (result != null)
                    return result;
            }
            catch
            {
            }
            // Callers get a fresh instance rather than null when nothing matches or an error
            // occurs.
            return new T();
        }

        public virtual bool InsertToConfigurationsPartOrSheathing(T newConfig) 
        {
            return false;
        }

        public List<T> GetConfigBaseInfo(bool addToCount = false)
        {
            List<T> result = new List<T>();
            try
            {
                foreach (var item in Configurations)
                {
                    if(item != null && item.Item != null)
                        result.Add(item.Item);
                }
            }
            catch
            {
            }
            // The list passes through the hook even when enumeration failed partway and it is
            // incomplete.
            return OnConfigReturn(result);
        }

        public virtual List<T> OnConfigReturn(List<T> configs)
        {
            return configs;
        }

        public T GetConfiguration(string name)
        {
            T result = default(T);
            try
            {
                // With no match, FirstOrDefault yields null and reading Item throws, which the
                // catch turns into default(T).
                result = Configurations.FirstOrDefault(x => x.Item != null && x.Item.ConfigurationName == name).Item;
            }
            catch
            {
            }
            return result;
        }

        public T GetConfigurationFromDisk(string name) 
        {
            T result = default(T);
            try
            {
                // Reads the name plus ".xml" straight from disk under GetPath(), bypassing both
                // the cache and any path given to the constructor.
                result = (T)Utilities.AppDomainUtils.ApplicationData.DeserializeXmlFromPath(typeof(T), Path.Combine(GetPath(), name + ".xml"), false);
            }
            catch
            {

            }
            return result;
        }

        /// <summary>
        /// Write-only; the value replaces the cache without passing through
        /// OnAllConfigurationsWasReadFromRepository.
        /// </summary>
        public IEnumerable<DeserializedObjectFromFile<T>> SetConfigurations 
        {
            set
            {
                _configurations = value;
            }
        }
    }
}
