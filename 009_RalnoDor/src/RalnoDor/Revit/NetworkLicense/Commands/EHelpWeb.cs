/*
 * Opens the product help page in a browser and supplies that address to other code. GetHelpURL
 * returns the component's EHelpUrl parameter when it is not null, and a fixed fallback address
 * otherwise. About and the ribbon's contextual help use the same method.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Ac.Gui.Controls;

namespace RalnoDor.Revit.NetworkLicense.Commands
{
    /// <summary>
    /// Current Application
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    [Journaling(JournalingMode.NoCommandData)]
    public class EHelpWeb : IExternalCommand
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            HttpLinkLauncher.OpenLink(GetHelpURL());
            return Result.Succeeded;
        }


        public static string GetHelpURL()
        {
            // An empty string is not null, so an empty parameter is returned as the address.
            if (CurrentComponent.Component.Parameters.GetValue("EHelpUrl") != null)
                return CurrentComponent.Component.Parameters.GetValue("EHelpUrl");
            else
                return "http://www.help-portal.example/network-licence/e-help-1101-100824/";
        }

    }
}
