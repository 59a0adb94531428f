/*
 * Registers the add-in with Revit and runs licence setup at launch and licence release at exit.
 * OnStartup sets the UI language, builds the ribbon menu, writes a default network licence
 * location and, for limited versions on the old licensing path, resets and starts the network
 * licence runner. OnShutdown reverses that path: it stops the runner on the old system and may
 * release the held licence. Both methods branch on the static
 * CreateMenu.UseNewNetworkLicencingSystem flag and on
 * LicenceReleaseSettingsManager.IsUnlimitedVersion, and both return Succeeded.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using System.Windows;

using RalnoDor.Revit.NetworkLicense.Menu;
using RalnoDor.Revit.NetworkLicense.Classes;
using System;
using RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools;

namespace RalnoDor.Revit.NetworkLicense.Applications
{
    /// <summary>
    /// Current Application
    /// </summary>
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class StartUp : IExternalApplication
    {
        #region Const and static variables

        public static bool useMacForEncryption = false;

        #endregion

        /// <summary>
        /// Current Startup    
        /// </summary>
        /// <param name="application">Revit class</param>
        /// <returns>Result class</returns>
        public Result OnStartup(UIControlledApplication application)
        {

            #region AppDomain culture settings

            // AppDomain culture settings
            Ac.Mui.Utils.Culture.ResetCurrentCultureToOriginal();
            // The language is set before the menu is built because CreateMenu.Create fetches every
            // button label through Localization.GetString.
            Ac.Mui.Localization.Language = global::RalnoDor.Utilities.AppDomainUtils.ConfigAppDomain.GetDesiredLanguage("en");
            #endregion


            #region Create Menu
            CreateMenu.Create(application);
            #endregion



            #region Set neutaral key 

            // Any exception while writing the default location is caught and dropped, so startup
            // still reaches the runner setup and returns Succeeded.
            try
            {
                var _valueLicences = new global::RalnoDor.Revit.NetworkLicense.Classes.NetworkLicenseLocationManager();

                if (global::RalnoDor.Revit.NetworkLicense.Menu.CreateMenu.UseNewNetworkLicencingSystem)
                {
                    // On the new system, the helper's store check runs before the new default
                    // location is written.
                    SoftwarePotentialTools.Hellper.VerifyStoresInitializedNL();
                    _valueLicences.SetDefaultNetworkLicenceLocationNEW();
                }
                else
                {
                    _valueLicences.SetDefaultNetworkLicenceLocation();
                }

            }
            catch
            {
            }

            #endregion;



            #region Network Server

            //check if we have unlimited version then do not initiate the timer
            if (!LicenceReleaseSettingsManager.IsUnlimitedVersion() && !global::RalnoDor.Revit.NetworkLicense.Menu.CreateMenu.UseNewNetworkLicencingSystem)
            {
                // This runs only for limited versions on the old system, and the timer is reset
                // before the runner is started.
                NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();

                // Set up settings Applications Releasing options
                NetworkLicenseManager_Runner.Start(application);
            }
            #endregion

            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            if (!LicenceReleaseSettingsManager.IsUnlimitedVersion())
            {
                if (!global::RalnoDor.Revit.NetworkLicense.Menu.CreateMenu.UseNewNetworkLicencingSystem)
                {
                    NetworkLicenseManager_Runner.Shutdown(application);
                }

                // Release on exit depends only on the saved ReleaseOnShutdown setting, so it also
                // applies on the new licensing system.
                if (LicenceReleaseSettingsManager.GetSettings().ReleaseOnShutdown)
                {
                    // Release Licence without messages
                    NetworkLicenseManager_Runner.NetworkLicenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component, false, false);
                }
            }
            return Result.Succeeded;
        }

    }
}
