namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig
{
    using System;
    using System.IO;
    using System.Linq;
    using Autodesk.Revit.DB;
    using ConfigurationFiles;
    using Repository.Common;
    using RalnoDor.Utilities;

   /// <summary>
   /// Sort mark config files preloader
   /// </summary>
   public class SMConfigFilesPreloader
   {
      /// <summary>
      /// Source directory
      /// </summary>
      private string _sourceDirectory;
      /// <summary>
      /// Destination directory
      /// </summary>
      private string _destinationDirectory;

      /// <summary>
      /// Source directory
      /// </summary>
      public string SourceDirectory {
         get
         {
            return _sourceDirectory;
         }
         set
         {
            _sourceDirectory = value;
         }
      }

      /// <summary>
      /// Destination directory
      /// </summary>
      public string DestinationDirectory {
         get
         {
            return _destinationDirectory;
         }
         set
         {
            _destinationDirectory = value;
         }
      }

      /// <summary>
      /// constructor of preloader initializes source and destination directories based on region
      /// </summary>
      /// <param name="sourceDirectory"> tmpl folder</param>
      /// <param name="destinationDirectory">user app data folder</param>
      public SMConfigFilesPreloader(string sourceDirectory, string destinationDirectory)
      {
         /// Configurations
         string sourceDir = Path.Combine(sourceDirectory, "Configurations");
         string destinationDir = Path.Combine(destinationDirectory, "Configurations");
         /// Common (common folder will be present in both tmpl and user app data directory
         string commonRegion = RegionUtils.GetRegionName("Common");
         // If the template folder has a subfolder for the current region, both source and
         // destination use it; otherwise both fall back to "Common", so the two sides always share
         // one folder name.
         string currentRegionTmplPath = Path.Combine(sourceDir, commonRegion);
         if (Directory.Exists(currentRegionTmplPath))
         {
            this._sourceDirectory = currentRegionTmplPath;
            this._destinationDirectory = Path.Combine(destinationDir, commonRegion);
         }
         else
         {
            this._sourceDirectory = Path.Combine(sourceDir, "Common");
            this._destinationDirectory = Path.Combine(destinationDir, "Common");
         }
      }
      /// <summary>
      /// Load files
      /// </summary>
      /// <param name="bic">current bic, created directory named like that</param>
      /// <param name="copyFiles">do not copy files, just create directory</param>
      public void LoadNeededFilesToDestination(BuiltInCategory bic, bool copyFiles)
      {
         // Any failure, such as an unreachable folder, is swallowed, so the caller gets no signal
         // that preloading did not happen.
         try
         {
            // Category folders are named after the BuiltInCategory enum name, so renaming an enum
            // member would orphan folders that already exist.
            string destinationRevitCategoryPath = Path.Combine(this._destinationDirectory, bic.ToString());
            // When copyFiles is false only the empty category folder is created and no templates
            // are copied.
            if (!copyFiles)
            {
               InputOutputUtilities.CreateDirectory(destinationRevitCategoryPath);
            }
            else
            {
               string sourceCategoryPath = Path.Combine(this._sourceDirectory, bic.ToString());
               // With no template folder for this category, nothing is created or copied and no
               // GUID list is written.
               if (Directory.Exists(sourceCategoryPath))
               {
                  /// Create path
                  InputOutputUtilities.CreateDirectory(destinationRevitCategoryPath);
                  /// Get existing configurations guids
                  ExistingConfigurationsInDir existingConfigurationsInDirection = ExistingConfigurationsInDir.GetFromDirectory(destinationRevitCategoryPath);
                  SerializedTypeProvider tp = new SerializedTypeProvider(sourceCategoryPath);
                  // templateConfigs can be null, and then the GUID list is not persisted either.
                  var templateConfigs = tp.GetObjectsAndFileInfoFromPath<Config.SMConfig>(false);
                  if (templateConfigs != null)
                  {
                     foreach (var config in templateConfigs)
                     {
                        // A failure on one template file is swallowed so that the remaining
                        // templates are still copied.
                        try
                        {
                           /// Assure that guid does not exist in destination
                           if (!existingConfigurationsInDirection.ConfigurationsGUIDS.Any(x => x == config.Item.ConfigurationGUID))
                           {
                              // A template is skipped when either its GUID or its file name
                              // already exists in the destination, so a user's edited or renamed
                              // copy is never overwritten or duplicated.
                              string destinationPath = Path.Combine(destinationRevitCategoryPath, config.FileInformation.Name);
                              /// if file with same name does not exist in destination
                              if (!File.Exists(destinationPath))
                              {
                                 /// copy to destination
                                 if (config.FileInformation.CopyTo(destinationPath, false) != null)
                                 {
                                    /// add guid to destination
                                    existingConfigurationsInDirection.ConfigurationsGUIDS.Add(config.Item.ConfigurationGUID);
                                 }
                              }
                           }
                        }
                        catch { }
                     }
                     /// Save list of guids
                     existingConfigurationsInDirection.Pesist(destinationRevitCategoryPath);
                  }
               }
            }
         }
         catch { }
      }
   }
}
