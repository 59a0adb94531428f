using NetworkLicensing;
using RalnoDor.Utilities.AppDomainUtils;

namespace RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools
{
    /// <summary>
    /// Access to the new licensing system, whose client keeps its store in the add-in's per-user folder.
    /// </summary>
    public static class Hellper
    {
        public static string FolderName_NetworkLicenceStore = "NetworkLicenceStore";

        public static LicenceServerClient Client => new LicenceServerClient(ApplicationData.GetFolderInApplicationDataAndToolFolder(FolderName_NetworkLicenceStore, false));

        /// <summary>
        /// Creates the client's store where it does not exist yet.
        /// </summary>
        public static void VerifyStoresInitializedNL()
        {
            var client = Client;
            if (!client.IsStoreInitialized)
            {
                client.InitializeStore();
            }
        }
    }
}
