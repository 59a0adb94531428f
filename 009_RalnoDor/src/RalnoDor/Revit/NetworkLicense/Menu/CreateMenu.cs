/*
 * Builds the add-in's ribbon: one panel holding a drop-down button whose items depend on the
 * static UseNewNetworkLicencingSystem flag, which startup and shutdown also read. The new system
 * gets server setup and checkout items, and the old one gets file location, release time, and get,
 * release and free-check items. About is always appended. MenuCreator.Create then places the panel
 * on the tab named by package and component parameters, and contextual help from
 * EHelpWeb.GetHelpURL is attached to the built button and its items.
 */
using System.Text;
using RalnoDor.Revit.MenuBuilder;

namespace RalnoDor.Revit.NetworkLicense.Menu
{
    public class CreateMenu
    {
        #region Variables

        /// <summary>
        /// This defaults to false, so the old menu and the old startup and shutdown path run unless
        /// something sets it before OnStartup calls Create.
        /// </summary>
        public static bool UseNewNetworkLicencingSystem = false;
        
        #endregion

        /// <summary>
        /// Function creates the Menu tree for current Package.
        /// </summary>
        /// <param name="application">Revit class</param>
        public static void Create(Autodesk.Revit.UI.UIControlledApplication application)
        {
            // Current assembly Location 
            var assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;


            #region Set Licence Visibility

            // This is fixed at false here, so the old menu always includes the release time and
            // licence items below.
            var hideLicenceItems = false;

            #endregion



            #region Create Panel

            // The panel and the drop-down button both take the component's definition id and
            // display name.
            var panel = new Panel(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);
            var mainButton = new DropDownButton(CurrentComponent.Component.Definition.Id, CurrentComponent.Component.DisplayName);
            CurrentComponent.SetBitmapForMainButton(mainButton);
            panel.Items.Add(mainButton);

            // Both branches end with a separator, which keeps a divider between the licence items
            // and About.
            if (UseNewNetworkLicencingSystem)
            {
                // Each entry passes the command's full type name, as both id and class name,
                // together with this assembly's path; together these identify the IExternalCommand
                // that Revit runs.
                mainButton.Items.Add(new Command(typeof(Commands.SetNetworkLicenceServer).FullName, Ac.Mui.Localization.GetString("cSetNetworkLicenceServer"),
                    assemblyLocation, typeof(Commands.SetNetworkLicenceServer).FullName, null));

                mainButton.Items.Add(new Command(typeof(Commands.cCheckOutLicence).FullName, Ac.Mui.Localization.GetString("cCheckOutLicence"),
                    assemblyLocation, typeof(Commands.cCheckOutLicence).FullName, null));
                
                mainButton.Items.Add(new Separator());                
            }
            else
            {
                //create old menu
                mainButton.Items.Add(new Command(typeof(Commands.CommandLicenseFileLocation).FullName, Ac.Mui.Localization.GetString("CommandLicenseFileLocation"),
                    assemblyLocation, typeof(Commands.CommandLicenseFileLocation).FullName, null));

                mainButton.Items.Add(new Separator());

                if (!hideLicenceItems)
                {
                    mainButton.Items.Add(new Command(typeof(Commands.CommandLicenseReleaseTime).FullName, Ac.Mui.Localization.GetString("CommandLicenseReleaseTime"),
                        assemblyLocation, typeof(Commands.CommandLicenseReleaseTime).FullName, null));

                    mainButton.Items.Add(new Separator());

                    mainButton.Items.Add(new Command(typeof(Commands.CommandGetLicense).FullName, Ac.Mui.Localization.GetString("CommandGetLicense"),
                        assemblyLocation, typeof(Commands.CommandGetLicense).FullName, null));

                    mainButton.Items.Add(new Command(typeof(Commands.CommandReleaseLicense).FullName, Ac.Mui.Localization.GetString("CommandReleaseLicense"),
                        assemblyLocation, typeof(Commands.CommandReleaseLicense).FullName, null));

                    mainButton.Items.Add(new Command(typeof(Commands.CommandCheckForFreeLicense).FullName, Ac.Mui.Localization.GetString("CommandCheckForFreeLicense"),
                        assemblyLocation, typeof(Commands.CommandCheckForFreeLicense).FullName, null));
                    mainButton.Items.Add(new Separator());
                }
            }

            // Because this flag is true, the help entry below is not added, and About is the only
            // entry that follows the licence items.
            var enableHideEHelpAndAboutMenuItem = true;

            if (!enableHideEHelpAndAboutMenuItem)
            {
                mainButton.Items.Add(new Command(typeof(Commands.EHelpWeb).FullName, Ac.Mui.Localization.GetString("CommandEHelp"),
                    assemblyLocation, typeof(Commands.EHelpWeb).FullName, RalnoDor.Revit.NetworkLicense.Properties.Resources.icon_16x16_help));
            }
            mainButton.Items.Add(new Command(typeof(Commands.About).FullName, Ac.Mui.Localization.GetString("CommandAbout"),
                assemblyLocation, typeof(Commands.About).FullName, RalnoDor.Revit.NetworkLicense.Properties.Resources.icon_16x16_about1));
            
            // Both names read a parameter called RibbonTabName: the tab name comes from the
            // package and the panel name from the component.
            var tabName = CurrentPackage.Package.Parameters.GetValue("RibbonTabName");
            var panelName = CurrentComponent.Component.Parameters.GetValue("RibbonTabName");
            MenuCreator.Create(application, panel, tabName, panelName);

            #endregion


            #region Set help for menu
            // This block reads CreatedButton, so it follows MenuCreator.Create; any exception here
            // is swallowed and the ribbon is left without contextual help.
            try
            {
                Autodesk.Revit.UI.ContextualHelp ContextHelp = new Autodesk.Revit.UI.ContextualHelp(Autodesk.Revit.UI.ContextualHelpType.Url, Commands.EHelpWeb.GetHelpURL());

                mainButton.CreatedButton.SetContextualHelp(ContextHelp);
                // Each pulldown item gets the same help object as the main button.
                foreach (Autodesk.Revit.UI.PushButton _item in mainButton.CreatedButton.GetItems())
                {
                    _item.SetContextualHelp(ContextHelp);
                }
            }
            catch { }
            #endregion
        }
    }
}
