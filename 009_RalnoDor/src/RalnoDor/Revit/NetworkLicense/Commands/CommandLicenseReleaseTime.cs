/*
 * A ribbon command for the licence release time that forwards to Core. Execute loads a new Core
 * with the Revit application, message and elements and sets the action string to the class name
 * with an empty parameter. It then calls Start, copies the message back and returns Core's result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Revit.NetworkLicense.Core;

namespace RalnoDor.Revit.NetworkLicense.Commands
{
    /// <summary>
    /// Current Application
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class CommandLicenseReleaseTime : IExternalCommand, IExternalCommandAvailability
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

            core.action = "CommandLicenseReleaseTime";
            core.actionParam = "";
            core.Start();

            message = core.message;
            return core.Result;
        }

        /// <summary>
        /// This returns true in every case, so the button is always enabled.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }
}
