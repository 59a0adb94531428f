namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig
{
   using Autodesk.Revit.DB;
   using Autodesk.Revit.UI;
   using Ac.Mui;
   using Config;
   using Repository.Common;
   using Repository.Configuration;
   using Repository.Repositories.Interfaces;
   using System;
   using System.Collections.Generic;
   using System.IO;
   using System.Linq;
using ElementUtils;
using Forms;
using AppDomainUtils = RalnoDor.Utilities.AppDomainUtils;
using RalnoDor.Utilities;

   /// <summary>
   /// Multi config repository for sort mark
   /// </summary>
   public class SMConfigRepository : IConfigurationFilesRepository<SMConfig>
   {
      /// <summary>
      /// Path to single element sort mark configurations folder
      /// </summary>
      private string _path;
      /// <summary>
      /// Parameter name
      /// </summary>
      private string _parameterName;
      /// <summary>
      /// Category
      /// </summary>
      private Category _category;
      /// <summary>
      /// UI application
      /// </summary>
      public UIApplication _uiApp;
      /// <summary>
      /// Configurations
      /// </summary>
      private List<DeserializedObjectFromFile<SMConfig>> _configurations;
      /// <summary>
      /// Default configuration path provider
      /// </summary>
      private DefaultConfigurationNameProvider _defaultConfigInfo;

      /// <summary>
      /// Sort mark configuration type
      /// </summary>
      private SmConfigType _configType;
      /// <summary>
      /// Parameter name
      /// </summary>
      public string ParameterName
      {
         get
         {
            return _parameterName;
         }
         set
         {
            _parameterName = value;
         }
      }

      /// <summary>
      /// Work with configs with configuration parameter saved
      /// </summary>
      public bool WorkWithConfigsWithConfigurationParameterSaved
      {
         get;
         set;
      }

      /// <summary>
      /// Load all only by category
      /// </summary>
      public bool LoadAllOnlyByCategory
      {
         get;
         set;
      }

      /// <summary>
      /// Configurations - class and file info
      /// </summary>
      public IEnumerable<DeserializedObjectFromFile<SMConfig>> Configurations
      {
         get
         {
            return _configurations;
         }
      }

      /// <summary>
      /// free constructor
      /// </summary>
      public SMConfigRepository()
      {
      }


      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="path">Path to sortmark configurations</param>
      /// <param name="category">Category, used to filter out configurations by category id</param>
      /// <param name="parameterName">Parameter name, used to filter out configurations by parameter</param>
      /// <param name="fromConfigParam">from configuration parameter</param>
      /// <param name="loadAllOnlyByCategory">"LoadAllOnlyByCategory"</param>
      /// <param name="type">type of sort mark configurations</param>
      public SMConfigRepository(string path, Category category, string parameterName, bool fromConfigParam, bool loadAllOnlyByCategory = false, SmConfigType type = SmConfigType.Marking)
      {
         // If anything fails here, such as a null category, the exception is swallowed and
         // _configurations stays null, so later calls to Configurations or GetDefaultConfig will
         // fail.
         try
         {
            _configType = type;
            LoadAllOnlyByCategory = loadAllOnlyByCategory;
            _parameterName = parameterName;
            WorkWithConfigsWithConfigurationParameterSaved = fromConfigParam;
            _category = category;
            // Each category gets its own subfolder, named after the BuiltInCategory; the
            // default-config marker is read from that subfolder too.
            _path = Path.Combine(path, category.GetBuiltInCategory().ToString());
            Directory.CreateDirectory(_path);
            _defaultConfigInfo = DefaultConfigurationNameProvider.GetDefaultConfigInfo(_path);
            ReLoad();
         }
         catch { }
      }

      /// <summary>
      /// Reload all configurations
      /// </summary>
      public void ReLoad()
      {
         /// Get serialized objects and file info
         var sp = new SerializedTypeProvider(_path);
         // Type filtering runs before category filtering, so configurations of another
         // SmConfigType never reach the list.
         _configurations = sp.GetObjectsAndFileInfoFromPath<SMConfig>(true);
         /// Filter by configuration type
         _configurations = _configurations.FindAll(x => x.Item.Type == this._configType);
         /// Initialize is guid is not initalized
         foreach (var item in _configurations)
         {
            // GUIDs generated here live only in memory until the configuration is saved, so they
            // change on every reload of an unsaved file.
            if (String.IsNullOrWhiteSpace(item?.Item.ConfigurationGUID))
            {
               item.Item.ConfigurationGUID = Guid.NewGuid().ToString();
            }
         }
         /// Filter selected category
         if (LoadAllOnlyByCategory)
         {
            // The branch order matters: LoadAllOnlyByCategory wins over both parameter-based
            // filters, and with no flag and no parameter name no category filter is applied at
            // all.
            _configurations = _configurations.FindAll(x => x.Item.CategoryId == _category.Id.IntegerValue);
         }
         else if (WorkWithConfigsWithConfigurationParameterSaved && String.IsNullOrWhiteSpace(_parameterName))
         {
            _configurations = _configurations.FindAll(x => x.Item.CategoryId == _category.Id.IntegerValue && x.Item.ConfigurationParameter != null && !String.IsNullOrWhiteSpace(x.Item.ConfigurationParameter.InternalName));
         }
         else if (!String.IsNullOrWhiteSpace(_parameterName))
         {
            // Configurations without a ConfigurationParameter are kept for any parameter name,
            // because the parameter name is assigned to them later in SmConfigOnDeserialized.
            _configurations = _configurations.FindAll(x => x.Item.CategoryId == _category.Id.IntegerValue && (x.Item.ConfigurationParameter == null || x.Item.ConfigurationParameter.InternalName == _parameterName));
         }
         /// Sort by name
         this._configurations = this._configurations?.OrderBy(x => x.Item.ConfigurationName).ToList();
         // GetDefaultConfig reads the list already filtered and sorted above, so the fallback
         // parameter name comes from that filtered set.
         string parameterName = !String.IsNullOrWhiteSpace(_parameterName) ? _parameterName : this.GetDefaultConfig()?.Item.ConfigurationParameter?.InternalName ?? "";
         // The "please select" placeholder is added only when a parameter name is known; it has
         // GUID "-1" and an empty path, and is always placed first.
         if (!String.IsNullOrWhiteSpace(parameterName))
         {
            SMConfig noneConfig = new SMConfig(this._category, parameterName);
            noneConfig.ConfigurationName = Localization.GetString("globalCaptionPleaseSelectConfiguration");
            noneConfig.ConfigurationGUID = "-1";
            /// Add fake element to knockup
            _configurations.Insert(0, new DeserializedObjectFromFile<SMConfig>(noneConfig, ""));
         }
         /// In order the changed sortmark configuration to be initiated with proper sortmark parameter name
         foreach (DeserializedObjectFromFile<SMConfig> deserialized in _configurations)
         {
            // Every item, including the placeholder, is given the resolved parameter name and then
            // SetData, so edited configurations carry the right sort mark parameter.
            SmConfigOnDeserialized(deserialized.Item, parameterName);
         }
      }

      /// <summary>
      /// Deserialize single config from path
      /// </summary>
      /// <param name="path">path of sortmark configuration to deserialize</param>
      /// <returns>sortmark configuration</returns>
      public SMConfig DeserializeSingleSmConfigurationFromPath(string path)
      {
         SMConfig sortConfig = null;
         try
         {
            /// Deserialize
            sortConfig = AppDomainUtils.ApplicationData.DeserializeXmlFromPath(typeof(SMConfig), path, false) as SMConfig;
            /// Configure sort mark configuration
            if (sortConfig != null)
            {
               // An empty default name means only configurations that already have a parameter get
               // their sort mark name synced.
               SmConfigOnDeserialized(sortConfig, "");
            }
         }
         catch { }
         return sortConfig;
      }

      /// <summary>
      /// Object on deserialization, initialize parameter if it does not exist
      /// </summary>
      /// <param name="smConfig">Sortmark configuration</param>
      /// <param name="defaultParamName">Default parameter name</param>
      private void SmConfigOnDeserialized(SMConfig smConfig, string defaultParamName)
      {
         /// if configuration parameter not initalized, pass element
         if (smConfig.ConfigurationParameter == null && !String.IsNullOrWhiteSpace(defaultParamName) || smConfig.ConfigurationGUID == "-1")
         {
            smConfig.ConfigurationParameter = smConfig.PredefinedParameters.ParameterSortMark;
            /// to be sure if configuration parameter is null, element sortmark assign internal name
            smConfig.PredefinedParameters.ParameterSortMark.InternalName = defaultParamName;
         }
         /// if configuration parameter exists it has precedence over sortmark configuration
         else if (smConfig.ConfigurationParameter != null && !String.IsNullOrWhiteSpace(smConfig.ConfigurationParameter.InternalName))
         {
            /// used when configuration is saved
            smConfig.PredefinedParameters.ParameterSortMark.InternalName = smConfig.ConfigurationParameter.InternalName;
         }
         try
         {
            // SetData failures are ignored; _uiApp is a public field and is null unless a caller
            // sets it.
            smConfig.SetData(this._uiApp);
         }
         catch {  }
      }

      /// <summary>
      /// Saves given item to its provided path
      /// </summary>
      /// <param name="item">configuration to save</param>
      public void Save(DeserializedObjectFromFile<SMConfig> item)
      {
         try
         {
            // A missing file, as with a new or renamed configuration, is saved under a name built
            // from ConfigurationName, first cleaned with FixFileNameValid if that name is not a
            // valid file name.
            if (item != null && item.FileInformation != null)
            {
               try
               {
                  if (item.FileInformation.Exists)
                  {
                     item.Item.Save(item.FileInformation.FullName);
                  }
                  else if (!FileNameUtils.IsFileNameValid(item.Item.ConfigurationName, false))
                  {
                     string fileNameValid = FileNameUtils.FixFileNameValid(item.Item.ConfigurationName);

                     item.Item.Save(GetFullPath(item.Item.GetConfigurationFileName(fileNameValid)));
                  }
                  else
                  {
                     item.Item.Save(GetFullPath(item.Item.GetConfigurationFileName()));
                  }
               }
               catch
               {
                  // If any path above throws, saving falls back once to the unfixed name; a second
                  // failure is swallowed by the outer catch.
                  item.Item.Save(GetFullPath(item.Item.GetConfigurationFileName()));
               }
            }
         }
         catch { }
      }


      /// <summary>
      /// Deletes given item by specified path from fileinfo of configuration
      /// </summary>
      /// <param name="item">configuration object provided</param>
      public void Delete(DeserializedObjectFromFile<SMConfig> item)
      {
         try
         {
            if (item != null && item.FileInformation != null)
            {
               item.FileInformation.Delete();
            }
         }
         catch { }
      }

      /// <summary>
      /// Creates new sortmark configuration with specified name
      /// </summary>
      /// <param name="itemFrom">Item to copy settings and file info from</param>
      /// <param name="configurationName">Configuration name</param>
      /// <returns>sortmark configuration that was created</returns>
      public DeserializedObjectFromFile<SMConfig> New(DeserializedObjectFromFile<SMConfig> itemFrom, string configurationName)
      {
         try
         {
            // The source is saved under the new file name, read back from disk, then given a fresh
            // name and GUID and saved again, so the copy never shares the source's GUID.
            if (itemFrom != null)
            {
               /// first serialize items from
               string fileName = FileNameUtils.IsFileNameValid(configurationName, false) ? configurationName : FileNameUtils.FixFileNameValid(configurationName);
               string path = GetFullPath(itemFrom.Item.GetConfigurationFileName(fileName));

               /// first save current items, if not valid, they will be invalid as well
               itemFrom.Item.Save(path);
               /// Deserializefrom full path
               var sortMarkObj = SerializedTypeProvider.GetObjectAndFileInfoFromFullPath<SMConfig>(path);
               if (sortMarkObj != null)
               {
                  /// set needed properties
                  sortMarkObj.Item.ConfigurationName = configurationName;
                  sortMarkObj.Item.PredefinedParameters.ParameterSortMark.InternalName = itemFrom.Item.PredefinedParameters.ParameterSortMark.InternalName;
                  sortMarkObj.Item.ConfigurationGUID = Guid.NewGuid().ToString();
                  /// save again
                  sortMarkObj.Item.Save(path);

                  /// With file path
                  return sortMarkObj;
               }
            }
         }
         catch { }
         // On any failure the source item itself is returned, so callers cannot tell whether a
         // copy was made.
         return itemFrom;
      }

      /// <summary>
      /// Gets full path of file to save
      /// </summary>
      /// <param name="fileName">File name to save</param>
      /// <returns>Full path with filename</returns>
      public string GetFullPath(string fileName)
      {
         return Path.Combine(_path, fileName);
      }

      /// <summary>
      /// Gets default configuration
      /// </summary>
      /// <returns>sortmark configuration</returns>
      public DeserializedObjectFromFile<SMConfig> GetDefaultConfig()
      {
         try
         {
            // The default is matched by name, not GUID, so renaming without SetDefaultConfig loses
            // the default.
            var d = Configurations.FirstOrDefault(x => x.Item.ConfigurationName == _defaultConfigInfo.ConfigurationName);
               if (d != null)
            {
               return d;
            }
         }
         catch { }
         // If no name matches, the first real entry in sorted order is used, skipping the
         // placeholder; with an empty list this is null.
         return Configurations.FirstOrDefault(x => x.Item.ConfigurationGUID != "-1");
      }

      /// <summary>
      /// Sets default configuration
      /// </summary>
      /// <param name="item">configuration to be set to default</param>
      public void SetDefaultConfig(DeserializedObjectFromFile<SMConfig> item)
      {
         try
         {
            this._defaultConfigInfo.ConfigurationName = item.Item.ConfigurationName;
            this._defaultConfigInfo.Persist();
         }
         catch { }
      }

      /// <summary>
      /// Renames given item to desired name
      /// </summary>
      /// <param name="itemFrom">configuration item to rename</param>
      /// <param name="newName">New name of configuration</param>
      public void Rename(DeserializedObjectFromFile<SMConfig> itemFrom, string newName)
      {
         try
         {
            if (itemFrom != null)
            {
               itemFrom.Item.ConfigurationName = newName;
               string path = GetFullPath(itemFrom.Item.GetConfigurationFileName());
               /// configuration file name is now different, but file info is not updated
               itemFrom.Item.Save(path);
               try
               {
                  // The old file is deleted only after the new one is written; FileInformation
                  // still points to the old path afterwards.
                  if (!String.Equals(itemFrom.FileInformation.FullName, Path.GetFullPath(path), StringComparison.OrdinalIgnoreCase))
                  {
                     itemFrom.FileInformation.Delete();
                  }
               }
               catch { }
            }
         }
         catch { }
      }
   }
}
