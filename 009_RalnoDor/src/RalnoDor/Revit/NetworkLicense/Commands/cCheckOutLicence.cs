/*
 * A ribbon command for the new licensing system that delegates licence checkout to Core. Execute
 * passes the Revit application, message and elements to a new Core and sets the action to
 * "cCheckOutLicence" with no parameter. It then calls Start and copies back Core's message and
 * result.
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
    public class cCheckOutLicence : IExternalCommand, IExternalCommandAvailability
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

            core.action = "cCheckOutLicence";
            core.actionParam = "";
            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// This returns true unconditionally, so the button never greys out.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
