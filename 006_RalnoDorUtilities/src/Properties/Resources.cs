namespace RalnoDor.Utilities.Properties
{
    /// <summary>
    /// Default names of the per-user application data folders: the product and, below it, the subproduct.
    /// </summary>
    public static class Resources
    {
        public static string ApplicationData_ProductD81 => Sp.Agent.SpProduct.Name;

        public static string ApplicationData_SubProductD81 => Sp.Agent.SpProduct.Version;
    }
}
