using Ac.Products;

namespace RalnoDor.Revit.NetworkLicense
{
    /// <summary>
    /// The package this add-in belongs to, as defined and as installed; the ribbon tab is named after it.
    /// </summary>
    public static class CurrentPackage
    {
        public static Package Package { get; } = new Package()
        {
            Definition = new PackageDefinition() { Id = Sp.Agent.Permutation205Cf.Identifiers.ShortCode, Owner = Sp.Agent.SpProduct.Vendor, Solution = Sp.Agent.SpProduct.Name },
            Components = { CurrentComponent.Component },
            Parameters = new Parameters()
            {
                new Parameter() { Key = "RibbonTabName", Value = Sp.Agent.SpProduct.Name }
            }
        };

        public static InstalledPackage InstalledPackage { get; } = new InstalledPackage() { Version = Sp.Agent.SpProduct.Version };
    }
}
