/*
 * Connects a configuration view to a sort-mark configuration file repository. The constructor
 * subscribes to the view's events and fills the view at once. Each handler reads the view's
 * SelectedConfiguration and calls the repository to create, save, delete, rename or mark a
 * default. Where the list changes, it then reloads the repository and pushes the list and a
 * selection back to the view. Two handlers cast the repository to SMConfigRepository to set its
 * ParameterName, and filter capture casts the view to FormSortMark, which yields a null filter for
 * any other view.
 */
using RalnoDor.Repository.Common;
using RalnoDor.Repository.Repositories.Interfaces;
using System;
using System.Linq;
using System.Windows.Forms;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Common.ConfigurationFiles;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.Utilities;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig
{
   /// <summary>
   /// Sortmark multi config presenter
   /// </summary>
   public class SMMultiConfigPresenter
   {
      /// <summary>
      /// interface for multi config user interface
      /// </summary>
      private readonly IConfigurationView<DeserializedObjectFromFile<SMConfig>> _view;
      /// <summary>
      /// repository for multi config user interface
      /// </summary>
      private readonly IConfigurationFilesRepository<SMConfig> _repository;

      /// <summary>
      /// Constructor of sortmark presenter
      /// </summary>
      /// <param name="view">associated view</param>
      /// <param name="repository">associated repository</param>
      public SMMultiConfigPresenter(IConfigurationView<DeserializedObjectFromFile<SMConfig>> view, 
         IConfigurationFilesRepository<SMConfig> repository)
      {
         this._view = view;
         this._repository = repository;
         view.ConfigurationChanged += ConfigurationChanged;
         view.ReloadConfigurations += ReloadConfigurations;
         view.NewConfiguration += NewConfiguration;
         view.SaveConfiguration += SaveConfiguration;
         view.DeleteConfiguration += DeleteConfiguration;
         view.RenameConfiguration += RenameConfiguration;
         view.SetDefaultConfiguration += SetDefaultConfiguration;
         // Runs only after all handlers are attached, so the view starts with the repository's
         // list and the default configuration selected.
         LoadConfigurations();
      }

      /// <summary>
      /// Load configurations
      /// </summary>
      public void LoadConfigurations()
      {
         // ReLoad must run first so Configurations reflects the current files and filters;
         // GetDefaultConfig then picks the entry whose name matches the stored default, or else
         // the first entry whose GUID is not "-1".
         this._repository.ReLoad();
         this._view.LoadConfigurations(this._repository.Configurations);
         this._view.SetConfiguration(this._repository.GetDefaultConfig());
      }
      
      /// <summary>
      /// Reload configurations when parameter name changes
      /// </summary>
      /// <param name="parameterName">New parameter name</param>
      public void ReloadConfigurations(string parameterName)
      {
         (_repository as SMConfigRepository).ParameterName = parameterName;
         this._repository.ReLoad();
         this._view.LoadConfigurations(this._repository.Configurations);
         // Unlike LoadConfigurations, this selects the first entry; when the parameter name is not
         // blank, ReLoad has inserted the "please select" placeholder at index 0, so that
         // placeholder becomes the selection.
         this._view.SetConfiguration(this._repository.Configurations.FirstOrDefault());
      }

      /// <summary>
      /// On configuration changed, load selected configuration to ui
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="e">arguments</param>
      private void ConfigurationChanged(object sender, EventArgs e)
      {
         // A selection change only shows the chosen item in the UI; nothing is written to disk.
         this._view.LoadConfiguration(this._view.SelectedConfiguration);
      }

      /// <summary>
      /// New configuration
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="e">arguments</param>
      private void NewConfiguration(object sender, EventArgs e)
      {
         if (this._view.SelectedConfiguration != null)
         {
            string currentName = this._view.SelectedConfiguration.Item.ConfigurationName;
            // When the placeholder is selected, the localized new-name caption is proposed instead
            // of the placeholder's caption.
            if (currentName == Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration"))
               currentName = Ac.Mui.Localization.GetString("globalCaptionNewName");

            string configurationName = GetName(currentName, Ac.Mui.Localization.GetString("globalCaptionSaveConfiguration"));
            // GetName returns an empty string on cancel, so a blank result ends the handler
            // without changes.
            if (!String.IsNullOrWhiteSpace(configurationName))
            {
               // The placeholder caption is refused as a name as well, so no saved configuration
               // can share its caption.
               if (InputOutputUtilities.ValidateFileName(configurationName) && configurationName != Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration"))
               {
                  // New saves the selected item under a file named after configurationName,
                  // re-reads it, assigns a fresh GUID and returns it; if that fails it returns the
                  // selected item itself, which then receives the filter and save below.
                  var newCItemDef = this._repository.New(this._view.SelectedConfiguration, configurationName);
                  var newCitem = newCItemDef.Item;
                  newCitem.ElementsFilter = (_view as Forms.FormSortMark)?.GetCurrentFilterConfigFromUI();
                  this._repository.Save(newCItemDef);
                  (_repository as SMConfigRepository).ParameterName = this._view.SelectedConfiguration.Item.ConfigurationParameter.InternalName;
                  // ParameterName has just been set from the selected configuration's parameter,
                  // so this reload filters by that parameter before selecting the stored default.
                  this.LoadConfigurations();
                  if (newCItemDef != null)
                  {
                     /// SET Default NEW Config
                     _repository.SetDefaultConfig(newCItemDef);
                     // The new item's name is persisted as default both before and after it is
                     // selected; both calls store the same name.
                     this._view.SetConfiguration(newCItemDef);
                     _repository.SetDefaultConfig(newCItemDef);
                  }
               }
               else
               {
                  // Reached when the name fails file-name validation or equals the placeholder
                  // caption.
                  MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Warning, true, false);
               }
            }
         }
      }

      /// <summary>
      /// Saves sortmark configuration config
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="e">arguments</param>
      private void SaveConfiguration(object sender, EventArgs e)
      {
         if (this._view.SelectedConfiguration != null)
         {
            // The form's current filter is copied into the item before saving, so filter edits are
            // stored; Save writes to the item's existing file, or builds a file name from its
            // configuration name when the file does not exist.
            this._view.SelectedConfiguration.Item.ElementsFilter = (_view as Forms.FormSortMark)?.GetCurrentFilterConfigFromUI();
            this._repository.Save(this._view.SelectedConfiguration);
         }
      }

      /// <summary>
      /// Deletes configuration
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="e">arguments</param>
      private void DeleteConfiguration(object sender, EventArgs e)
      {
         if (this._view.SelectedConfiguration != null)
         {
            // Delete removes only the file; the reload afterwards drops the entry and reselects
            // the default.
            this._repository.Delete(this._view.SelectedConfiguration);
            LoadConfigurations();
         }
      }

      /// <summary>
      /// Gets name using interface to get value
      /// </summary>
      /// <param name="defaultName">Default name</param>
      /// <param name="formCaption">form caption</param>
      /// <returns>user input value</returns>
      private string GetName(string defaultName, string formCaption)
      {
         FormGetValue giv = new FormGetValue(formCaption, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
         // The dialog asks for a string value at twice its normal width, prefilled with
         // defaultName; any result other than OK returns an empty string.
         giv.Width *= 2;
         giv.SetDefaultValueString(defaultName);
         if (giv.ShowDialog() == DialogResult.OK)
         {
            return giv.ReturnValue;
         }
         return "";
      }

      /// <summary>
      /// Renames current sortmark configuration
      /// </summary>
      /// <param name="sender">Sender</param>
      /// <param name="e">arguments</param>
      private void RenameConfiguration(object sender, EventArgs e)
      {
         if (this._view.SelectedConfiguration != null)
         {
            string currentName = this._view.SelectedConfiguration.Item.ConfigurationName;
            if (currentName == Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration"))
               currentName = Ac.Mui.Localization.GetString("globalCaptionNewName");
            string configurationName = GetName(currentName, Ac.Mui.Localization.GetString("globalCaptionRename"));


            if (!String.IsNullOrWhiteSpace(configurationName))
            {
               if (InputOutputUtilities.ValidateFileName(configurationName) && configurationName != Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration"))
               {
                  // The filter is captured first because Rename saves the item under the new
                  // name's file and then deletes the old file when the paths differ.
                  this._view.SelectedConfiguration.Item.ElementsFilter = (_view as Forms.FormSortMark)?.GetCurrentFilterConfigFromUI();
                  this._repository.Rename(this._view.SelectedConfiguration, configurationName);
                  // Storing the new name as default makes the following reload select the renamed
                  // configuration.
                  this._repository.SetDefaultConfig(this._view.SelectedConfiguration);
                  this.LoadConfigurations();
               }
               else
               {
                  MessageBoxUtilities.ShowMessage1(Ac.Mui.Localization.GetString("messageNameContainsInvalidCharacters"), MessageBoxIcon.Warning, true, false);
               }
            }
         }
      }

      /// <summary>
      /// Set default configuration
      /// </summary>
      /// <param name="sender">sender</param>
      /// <param name="e">arguments</param>
      private void SetDefaultConfiguration(object sender, EventArgs e)
      {
         try
         {
            // With no selection, SetDefaultConfig catches its own failure and the previously
            // stored default name stays.
            this._repository.SetDefaultConfig(this._view.SelectedConfiguration);
         }
         catch { }
      }
   }
}
