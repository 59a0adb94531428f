namespace Sp.Agent
{
    /// <summary>
    /// Settings to identify the software product.
    /// </summary>
    internal static class SpProduct
    {
        /// <summary>
        /// The software vendor's name.
        /// </summary>
        public const string Vendor = "Example Vendor";

        /// <summary>
        /// The software product name.
        /// </summary>
        public const string Name = "TOOLS 4 BIM";

        /// <summary>
        /// A string to distinguish software product versions.
        /// </summary>
        public const string Version = "2022";
    }
}
