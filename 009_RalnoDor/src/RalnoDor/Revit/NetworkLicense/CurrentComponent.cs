using System.Drawing;
using Ac.Products;
using RalnoDor.Revit.MenuBuilder;

namespace RalnoDor.Revit.NetworkLicense
{
    /// <summary>
    /// This add-in's component: the network licence tools, with the ribbon panel name and the application GUID as
    /// parameters.
    /// </summary>
    public static class CurrentComponent
    {
        public static Component Component { get; } = new Component()
        {
            Definition = new ComponentDefinition() { Id = CurrentComponentId.Id, Name = "NetworkLicense" },
            DisplayName = "Network License",
            Parameters = new Parameters()
            {
                new Parameter() { Key = "RibbonTabName", Value = "Network License" },
                new Parameter() { Key = "AppGuid", Value = CurrentComponentId.Id }
            }
        };

        /// <summary>
        /// Gives the component's main button its 32×32 image (a blank placeholder).
        /// </summary>
        public static void SetBitmapForMainButton(DropDownButton mainButton)
        {
            mainButton.LargeImage = new Bitmap(32, 32);
        }
    }
}
