// Stand-in of the maker's product framework (Ac.Products): the package and component definitions an add-in declares,
// their parameters, and the about box.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ac.Products
{
    public class PackageDefinition
    {
        public string Id { get; set; }

        public string Owner { get; set; }

        public string Solution { get; set; }
    }

    public class ComponentDefinition
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    public class Parameter
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class Parameters : List<Parameter>
    {
        /// <summary>
        /// The value of the first parameter with this key, or null.
        /// </summary>
        public string GetValue(string key)
        {
            return Find(x => x.Key == key)?.Value;
        }
    }

    public class Component
    {
        public ComponentDefinition Definition { get; set; }

        public string DisplayName { get; set; }

        public Parameters Parameters { get; set; } = new Parameters();
    }

    public class Package
    {
        public PackageDefinition Definition { get; set; }

        public List<Component> Components { get; set; } = new List<Component>();

        public Parameters Parameters { get; set; } = new Parameters();
    }

    /// <summary>
    /// A package as installed on this machine.
    /// </summary>
    public class InstalledPackage
    {
        public string Version { get; set; }
    }
}

namespace Ac.Products.Licence
{
    public static class Manager
    {
        /// <summary>
        /// Shows the about box of a component: the solution, the installed version and the about text (HTML, shown as
        /// plain text).
        /// </summary>
        public static void ShowAboutInfo(InstalledPackage installedPackage, Package package, string componentId, string htmlText, bool showLicenceInfo)
        {
            var component = package.Components.Find(x => x.Definition.Id == componentId);
            var text = $"{package.Definition.Solution} {installedPackage.Version}\n\n{Regex.Replace(htmlText ?? "", "<[^>]+>", "")}";
            MessageBox.Show(text, component?.DisplayName ?? package.Definition.Solution, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
