/*
 * Keeps in memory the objects of type T deserialized from the files of one directory, leaving out
 * the file named by _excludeFile, together with the default-configuration name provider read from
 * that directory. The constructor creates the directory, reads that provider and loads the files;
 * any error there is swallowed, so fields it had not reached stay null. Lookups match entries
 * against the provider's ConfigurationName and fall back to the first suitable entry, and
 * UpdateConfigs swaps an in-memory item by name.
 */
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Configuration;
using RalnoDor.Repository.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

#region System
using System.IO;
#endregion System

namespace RalnoDor.Repository.Repositories.Implementations
{
    public class ConfigurationFilesRepositorySimple<T> : IConfigurationFilesRepositorySimple<T>
        where T : IXmlConfiguration
    {
        private string _path;

        private IEnumerable<DeserializedObjectFromFile<T>> _configurations;

        private DefaultConfigurationNameProvider _defaultConfigInfo;

        /// <summary>
        /// Given to SerializedTypeProvider as an excluded name, so ReLoad does not read this file
        /// as a configuration.
        /// </summary>
        private string _excludeFile = "_Default_Configuration.xml";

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

        //---------------------------------------------------------
        public ConfigurationFilesRepositorySimple(string path)
        {
            try
            {
                _path = path;

                Directory.CreateDirectory(_path);

                _defaultConfigInfo = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_path);

                ReLoad();
            }
            catch
            {
            }
        }


        public string GetFullPath(string fileName)
        {
            return Path.Combine(_path, fileName);
        }

        public void ReLoad() 
        {
            // A fresh provider is built on each call, so the directory is scanned again every
            // time.
            SerializedTypeProvider serTypeProv = new SerializedTypeProvider(_path);

            serTypeProv.ExcludeNames = new List<string> { _excludeFile };

            _configurations = serTypeProv.GetObjectsAndFileInfoFromPath<T>(true);
        }

        public DeserializedObjectFromFile<T> GetDefaultConfig()
        {
            try
            {
                // Any null entry or null item met before a match throws, as does a null
                // _defaultConfigInfo, and the search then drops to the fallback below.
                DeserializedObjectFromFile<T> result = Configurations.FirstOrDefault(x => x.Item.ConfigurationName == _defaultConfigInfo.ConfigurationName);
                if (result != null)
                    return result;
            }
            catch
            {
            }

            // This runs outside the try, so a null Configurations throws to the caller; null
            // entries, null items and the name "-1" are skipped.
            return Configurations.FirstOrDefault(x => x != null && x.Item != null && x.Item.ConfigurationName != "-1");
        }

        public void UpdateConfigs (T config)
        {
            try
            {
                if (config != null && Configurations != null)
                {
                    // Only the first entry whose ConfigurationName equals config's is changed; a
                    // config with no matching name is ignored.
                    foreach (DeserializedObjectFromFile<T> item in Configurations)
                    {
                        if (item != null && item.Item != null)
                        {
                            if (item.Item.ConfigurationName == config.ConfigurationName)
                            {
                                item.Item = config;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        public T GetDefaultConfigItem()
        {
            try
            {
                // A null cache makes Count throw, which ends in default(T); an empty cache
                // triggers one reload first.
                if (_configurations.Count() == 0)
                    ReLoad();

                T result = GetConfigBaseInfo().FirstOrDefault(x => x.ConfigurationName == _defaultConfigInfo.ConfigurationName);
                if (result != null)
                    return result;

                // First throws on an empty list, landing in default(T); a null item at the head of
                // the list also leads there through the null check.
                result = GetConfigBaseInfo().First();
                if (result != null)
                    return result;
            }
            catch
            {
            }
            return default(T);
        }

        public List<T> GetConfigBaseInfo(bool addToCount = false)
        {
            List<T> result = new List<T>();
            try
            {
                foreach (DeserializedObjectFromFile<T> item in Configurations)
                {
                    // Only null entries are dropped, so an entry whose Item is null still adds
                    // null. If enumeration throws partway, the items gathered so far are returned.
                    if (item != null)
                        result.Add(item.Item);
                }
            }
            catch
            {
            }
            return result;
        }

        public List<T> GetConfigBaseInfoWithoutDefault(bool addToCount = false)
        {
            List<T> result = new List<T>();
            try
            {
                foreach (DeserializedObjectFromFile<T> item in Configurations)
                {
                    if (item != null && item.Item != null)
                    {
                        // The entry with this placeholder name is left out, together with null
                        // items.
                        if (item.Item.ConfigurationName != "-- Select Configuration --")
                        {
                            result.Add(item.Item);
                        }
                    }
                }
            }
            catch
            {
            }

            return result;
        }
    }
}
