using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Utilities.AppDomainUtils;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    /// <summary>
    /// The user's licence release settings, kept in the per-user folder, and whether the licence is for the unlimited
    /// version.
    /// </summary>
    public class LicenceReleaseSettingsManager
    {
        public static string FileName_Settings = "LicenceReleaseSettings.xml";

        /// <summary>
        /// Decided by the general licence the user licence points at; false while there is none.
        /// </summary>
        public static bool IsUnlimitedVersion()
        {
            var userLicense = NetworkLicenseManager.OpenUserLicense();
            if (!NetworkLicenseLocationManager.CheckLicensePath(userLicense, out _))
                return false;

            var generalLicense = NetworkLicenseManager_Runner.NetworkLicenseManager.OpenGeneralLicence(userLicense.LicensePath);
            return generalLicense != null && generalLicense.UnlimitedVersion;
        }

        /// <summary>
        /// The saved settings; the defaults (release after 60 minutes and on shutdown) while none are saved or the
        /// file cannot be read.
        /// </summary>
        public static LicenceReleaseSettings GetSettings()
        {
            return ApplicationData.DeserializeXml(typeof(LicenceReleaseSettings), FileName_Settings, true) as LicenceReleaseSettings
                ?? new LicenceReleaseSettings();
        }

        public static void SaveSettings(LicenceReleaseSettings settings)
        {
            ApplicationData.SerializeXml(settings, FileName_Settings);
        }
    }
}
