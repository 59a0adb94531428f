// Stand-in of the outside network licensing system: the client's local store (which keeps the server address) and the
// licence server. The server is not rebuilt: it refuses every checkout.
using System.IO;

namespace NetworkLicensing
{
    public class LicenceServerClient
    {
        private const string ServerAddressFileName = "server.txt";

        /// <param name="storeFolder">Folder of the client's local store.</param>
        public LicenceServerClient(string storeFolder)
        {
            StoreFolder = storeFolder;
        }

        public string StoreFolder { get; }

        public bool IsStoreInitialized => Directory.Exists(StoreFolder);

        public void InitializeStore()
        {
            Directory.CreateDirectory(StoreFolder);
        }

        /// <summary>
        /// The licence server's address kept in the store; null while none is set.
        /// </summary>
        public string ServerAddress
        {
            get
            {
                var path = Path.Combine(StoreFolder, ServerAddressFileName);
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
            set
            {
                InitializeStore();
                File.WriteAllText(Path.Combine(StoreFolder, ServerAddressFileName), value);
            }
        }

        /// <summary>
        /// Asks the server for a licence of the product; the server refuses.
        /// </summary>
        public bool CheckOut(string product, string version, out string message)
        {
            message = $"The licence server '{ServerAddress}' refused to check out a licence of {product} {version}.";
            return false;
        }
    }
}
