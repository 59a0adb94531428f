/*
 * Runs the interactive sort-mark workflow for one category. It gathers the category's instances
 * and builds an SMConfig whose numbering type depends on the category. It then loads configuration
 * files into the active or default folder and shows FormSortMark, wired through a presenter to the
 * stored configurations. Afterwards it either selects the elements that pass the chosen
 * configuration's filter or numbers them. Parameters are collected from the elements before the
 * config drops unavailable ones, and the SortMark parameter must exist before the form opens.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Microsoft.VisualBasic;

using System.Collections.Generic;
using System.Linq;

using Ac.ProgressBar;
using RalnoDor.Common.Filtering.Factories;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.Filtering.Repositories;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Controls.SortMark.Controllers;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Forms;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.MultiConfig;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.ParameterOrder;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.ParameterOrder.Forms;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.ParameterOrder.MultiConfig;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Properties;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.Utilities;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses
{
    public class SortMarkFunctions
    {
        /// <summary>
        /// Convenience overload that throws away the list of sorted elements.
        /// </summary>
        public static Global.FormExitCodes Sort(UIApplication uiApp, Category category, string parameterName, ref List<Element> sortElements, string defaultConfigurationPath, 
            string activeConfigurationPath, bool setFormLocationByMouse = false, bool setSortByLines = true, bool fromConfig = false)
        {
            List<Element> sortedElements = null;
            return Sort(uiApp, category, parameterName, ref sortElements, out sortedElements, defaultConfigurationPath, activeConfigurationPath, setFormLocationByMouse, setSortByLines, fromConfig);
        }
        
        /// <summary>
        /// Returns Break when no elements are found, when the SortMark parameter is missing, or
        /// when the dialog closes with anything other than Yes or OK. Returns SelectElements after
        /// Yes and OK after numbering.
        /// </summary>
        public static Global.FormExitCodes Sort(
            UIApplication uiApp, 
            Category category, 
            string parameterName, 
            ref List<Element> sortElements, 
            out List<Element> sortedElements, 
            string defaultConfigurationPath, 
            string activeConfigurationPath, 
            bool setFormLocationByMouse = false, 
            bool setSortByLines=true, 
            bool fromConfigParam=false)
        {
            // Reading from a configuration clears the column parameter, so neither the config nor
            // the repository is tied to a grid column.
            if (fromConfigParam)
            {
                parameterName = string.Empty;
            }
            sortedElements = new List<Element>();
            List<Element> elements = SortMarkCommon.GetElementsByCategory(uiApp.ActiveUIDocument.Document, category);
            // For walls, only elements that have phases are kept.
            if (!CollectionUtils.IsNullOrEmptyIList(elements) && category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
            {
                elements.RemoveAll(x=>!x.HasPhases());
            }
            if (elements.Count == 0)
            {
                Interaction.MsgBox("Elements not found.");
                return Global.FormExitCodes.Break;
            }

            BuiltInCategory builtInCategory = category.GetBuiltInCategory();
            
            SMConfig config=new SMConfig(category, parameterName);
            
            // Structural framing and columns get structural subnumbering, walls get wall
            // subnumbering, and every other category uses standard numbering.
            if (category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming || category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns)
            {
                config.NumberingType = SMNumberingType.StructuralSubnumberingAndMarking;
            }
            else if (category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls)
            {
                config.NumberingType = SMNumberingType.WallSubnumberingAndMarking;
            }
            else
            {
                config.NumberingType = SMNumberingType.Standard;
            }

            var parameters = SMParameterAnalizer.CollectParameters(config, elements);
            
            config.SetSortByLines(setSortByLines);
            
            config.FixAndRemoveNonAvailableParams(parameters);

            if (!config.PredefinedParameters.ParameterSortMark.Exists)
            {
                Interaction.MsgBox("SortMark parameter '" + config.PredefinedParameters.ParameterSortMark.InternalName + "' does not exists!");
                return Global.FormExitCodes.Break;
            }
            // A null sortElements means "the whole category". sortElements then points at the same
            // list as elements, so the form receives true for its all-elements flag.
            if (sortElements == null)
            {
                sortElements = elements;
            }
            
            config.SetData(uiApp);
            
            FormSortMark form = new FormSortMark(uiApp, parameters, ref config, sortElements.Count == elements.Count, sortElements.Count, category)
            {
                SetFormLocationByMouse = setFormLocationByMouse,
                NumberingType = config.NumberingType,
                PredefinedParameters = config.PredefinedParameters,
                setSortByLines = setSortByLines
            };
            
            // The loader's default destination is the application-data tool folder. An existing
            // activeConfigurationPath replaces it. The case-insensitive comparison records whether
            // that path is the default folder.
            SMConfigFilesPreloader loader = new SMConfigFilesPreloader(defaultConfigurationPath, AppDomainUtils.ApplicationData.GetApplicationDataAndToolFolder());
            
            bool isDefaultConfigFolder = true;
            if (InputOutputUtilities.DirectoryExists(activeConfigurationPath))
            {
                isDefaultConfigFolder = activeConfigurationPath?.ToLower() == loader.DestinationDirectory?.ToLower();
                loader.DestinationDirectory = activeConfigurationPath;
            }

            loader.LoadNeededFilesToDestination(builtInCategory, isDefaultConfigFolder);
            
            SMConfigRepository configRepository = new SMConfigRepository(loader.DestinationDirectory, category, parameterName, fromConfigParam, false, SmConfigType.Marking);
            
            // Connects the form to the configuration repository before the dialog is shown.
            SMMultiConfigPresenter presenter = new SMMultiConfigPresenter(form, configRepository);
        
            form.ShowDialog();
            
            // Yes means select rather than number. Elements that fail the chosen configuration's
            // filter are removed from sortElements in place, which the caller sees through ref,
            // and the rest are selected in the document.
            if (form.DialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                config = form.SelectedConfiguration.Item;

                Utilities.ProgressUtilities.Show(Ac.Mui.Localization.GetString("messgeUpdatingProject"));

                ICompositionFilter<Element> multiFilterForSelect = FilterSortMarkElements.ConstructCompositionFilter(config.ElementsFilter, config.ExcludeVoidElements);
                
                sortElements.RemoveAll(x => !multiFilterForSelect.Belongs(x));
                SelectionUtils.SelectElements(uiApp.ActiveUIDocument, sortElements, true);

                Progress.Hide();

                return Global.FormExitCodes.SelectElements;
            }

            if (form.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return Global.FormExitCodes.Break;
            }
            
            // On OK, the form's selected configuration replaces the local one. SetData runs again
            // because this is a different object from the one prepared before the dialog.
            config = form.SelectedConfiguration.Item;
            form.Close();
            
            config.SetData(uiApp);

            Utilities.ProgressUtilities.Show(Ac.Mui.Localization.GetString("messgeUpdatingProject"));
            
            // Numbers the elements and fills sortedElements with the result.
            SMNumbering.SortMarkElements(sortElements, config, out sortedElements);

            Progress.Hide();

            return Global.FormExitCodes.OK;
        }
    }
}
