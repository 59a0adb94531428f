using System.IO;
using Ac.Mui;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools;
using RalnoDor.Utilities.AppDomainUtils;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    /// <summary>
    /// Where the general licence is: its folder kept in the user licence, and the licence server of the new licensing
    /// system.
    /// </summary>
    public class NetworkLicenseLocationManager
    {
        /// <summary>
        /// Folder of the shared library that holds the general licence.
        /// </summary>
        public static string FolderName_NetworkLicense = "NetworkLicense";

        /// <summary>
        /// The licence server used until the user sets another: this machine.
        /// </summary>
        public static string DefaultLicenceServer = "localhost";

        /// <summary>
        /// A user licence that knows no licence path yet is pointed at the NetworkLicense folder of the shared library.
        /// Nothing is done while no shared library path is set.
        /// </summary>
        public void SetDefaultNetworkLicenceLocation()
        {
            var libraryPath = ConfigAppDomain.GetComponentLibaryPathDomain();
            if (string.IsNullOrEmpty(libraryPath))
                return;

            var userLicense = NetworkLicenseManager.OpenUserLicense() ?? UserLicence.CreateDefaultUserLicense();
            if (string.IsNullOrEmpty(userLicense.LicensePath))
            {
                SetNetworkLicenceLocation(userLicense, Path.Combine(libraryPath, FolderName_NetworkLicense));
            }
        }

        /// <summary>
        /// On the new licensing system: the licence server is this machine until the user sets another.
        /// </summary>
        public void SetDefaultNetworkLicenceLocationNEW()
        {
            var client = Hellper.Client;
            if (string.IsNullOrEmpty(client.ServerAddress))
            {
                client.ServerAddress = DefaultLicenceServer;
            }
        }

        public static bool CheckLicensePath(UserLicence userLicense, out string message)
        {
            return CheckLicensePath(userLicense?.LicensePath, out message);
        }

        /// <summary>
        /// True when the general licence file is there, and the message is then what a caller that could not open it
        /// reports; otherwise the message says what is missing: the path, the network, the folder or the file.
        /// </summary>
        public static bool CheckLicensePath(string licensePath, out string message)
        {
            message = string.Empty;
            if (string.IsNullOrEmpty(licensePath))
            {
                message = Localization.GetString("messageConfigureLicencePath");
                return false;
            }

            var folder = Path.GetDirectoryName(licensePath);
            if (!Directory.Exists(folder))
            {
                message = Util.NewtorkUtilities.IsNetworkAvailable()
                    ? string.Format(Localization.GetString("messageLicenceFolderNotFound"), folder)
                    : Localization.GetString("messageNoNetwork");
                return false;
            }

            if (!File.Exists(licensePath))
            {
                message = string.Format(Localization.GetString("messageLicenceFileNotFound"), Path.GetFileName(licensePath), folder);
                return false;
            }

            message = string.Format(Localization.GetString("messageLicenceFileCouldNotBeOpened"), Path.GetFileName(licensePath));
            return true;
        }

        /// <summary>
        /// Points the user licence at the general licence in that folder and saves it.
        /// </summary>
        public static void SetNetworkLicenceLocation(UserLicence userLicense, string folder)
        {
            userLicense.LicensePath = Path.Combine(folder, NetworkLicenseManager.FileName_Licence);
            NetworkLicenseManager.SaveUserLicense(userLicense);
        }
    }
}
