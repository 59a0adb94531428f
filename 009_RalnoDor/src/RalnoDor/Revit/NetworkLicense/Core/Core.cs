using System.IO;
using System.Windows.Forms;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Revit.NetworkLicense.Classes;
using RalnoDor.Revit.NetworkLicense.Forms;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools;

namespace RalnoDor.Revit.NetworkLicense.Core
{
    /// <summary>
    /// Runs the licence command named by action (its class name) through the shared licence manager, on the current
    /// package and component.
    /// </summary>
    public class Core
    {
        public UIApplication uiApp;

        /// <summary>
        /// Handed back to the host, which shows it when the command fails.
        /// </summary>
        public string message;

        public ElementSet elements;

        public string action;

        public string actionParam;

        /// <summary>
        /// Failed until an action has run.
        /// </summary>
        public Result Result { get; private set; } = Result.Failed;

        public void Start()
        {
            var licenseManager = NetworkLicenseManager_Runner.NetworkLicenseManager;
            switch (action)
            {
                case "CommandGetLicense":
                    Result = licenseManager.GetLicense(CurrentPackage.Package, CurrentComponent.Component) ? Result.Succeeded : Result.Failed;
                    break;
                case "CommandReleaseLicense":
                    licenseManager.ReleaseLicense(false, CurrentPackage.Package, CurrentComponent.Component);
                    Result = Result.Succeeded;
                    break;
                case "CommandCheckForFreeLicense":
                    licenseManager.CheckLicense(CurrentPackage.Package, CurrentComponent.Component, out var checkMessage);
                    ShowMessage(checkMessage);
                    Result = Result.Succeeded;
                    break;
                case "CommandLicenseFileLocation":
                    Result = SetLicenceFolder();
                    break;
                case "CommandLicenseReleaseTime":
                    Result = SetReleaseSettings();
                    break;
                case "SetNetworkLicenceServer":
                    Result = SetLicenceServer();
                    break;
                case "cCheckOutLicence":
                    Result = CheckOutLicence();
                    break;
            }
        }

        /// <summary>
        /// Asks for the licence folder, starting from the one the user licence knows, and keeps the answer in the user
        /// licence.
        /// </summary>
        private Result SetLicenceFolder()
        {
            var userLicense = NetworkLicenseManager.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            var currentFolder = string.IsNullOrEmpty(userLicense.LicensePath) ? string.Empty : Path.GetDirectoryName(userLicense.LicensePath);
            var folder = LicenseLocationForm.PromptForLicenceFolder(currentFolder);
            if (string.IsNullOrEmpty(folder))
                return Result.Cancelled;

            NetworkLicenseLocationManager.SetNetworkLicenceLocation(userLicense, folder);
            return Result.Succeeded;
        }

        /// <summary>
        /// Asks for the release settings and saves them; the inactivity count starts again under the new settings.
        /// </summary>
        private Result SetReleaseSettings()
        {
            var settings = LicenceReleaseSettingsManager.GetSettings();
            if (!LicenceReleaseSettingsForm.PromptForSettings(settings))
                return Result.Cancelled;

            LicenceReleaseSettingsManager.SaveSettings(settings);
            NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
            return Result.Succeeded;
        }

        /// <summary>
        /// New licensing system: asks for the licence server's address and keeps it in the client's store.
        /// </summary>
        private Result SetLicenceServer()
        {
            var client = Hellper.Client;
            var address = Microsoft.VisualBasic.Interaction.InputBox(Localization.GetString("labelLicenceServer"), Localization.GetString("cSetNetworkLicenceServer"), client.ServerAddress ?? string.Empty).Trim();
            if (string.IsNullOrEmpty(address))
                return Result.Cancelled;

            client.ServerAddress = address;
            return Result.Succeeded;
        }

        /// <summary>
        /// New licensing system: checks out a licence of the product from the licence server.
        /// </summary>
        private Result CheckOutLicence()
        {
            if (!Hellper.Client.CheckOut(Sp.Agent.SpProduct.Name, Sp.Agent.SpProduct.Version, out var checkOutMessage))
            {
                message = checkOutMessage;
                return Result.Failed;
            }

            ShowMessage(Localization.GetString("messageLicenceWasRetrieved"));
            return Result.Succeeded;
        }

        private static void ShowMessage(string text)
        {
            MessageBox.Show(text, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }
    }
}
