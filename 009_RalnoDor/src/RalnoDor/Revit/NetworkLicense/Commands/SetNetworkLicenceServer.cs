/*
 * A ribbon command for the new licensing system that forwards server setup to Core. Execute fills
 * a new Core with the Revit application, message and elements and sets the action to the class
 * name with an empty parameter. It then runs Start and returns Core's message and result.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Revit.NetworkLicense.Core;

namespace RalnoDor.Revit.NetworkLicense.Commands
{
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class SetNetworkLicenceServer : IExternalCommand, IExternalCommandAvailability
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            Core.Core core = new Core.Core();
            core.uiApp = commandData.Application;
            core.message = message;
            core.elements = elements;

            core.action = "SetNetworkLicenceServer";
            core.actionParam = "";
            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// This is always true, so the button is enabled in every context.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
