/*
 * Shows the product's About dialog from a read-only Revit command. It sets the UI language and
 * initialises the app domain with the product and subproduct resource strings and the help address
 * from EHelpWeb.GetHelpURL. It then resets the culture and passes the localized about text, as
 * HTML, to the licence manager's about dialog. The command returns Succeeded whatever the dialog
 * does.
 */
using System.Text;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Utilities.AppDomainUtils;
using Ac.Products.Licence;
using Ac.Mui.Utils;
using Ac.Mui;

namespace RalnoDor.Revit.NetworkLicense.Commands
{
    /// <summary>
    /// Current Application After Number Installation
    /// </summary>

    [Transaction(TransactionMode.ReadOnly)]
    [Journaling(JournalingMode.NoCommandData)]
    public class About : IExternalCommand
    {
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            Ac.Mui.Localization.Language = ConfigAppDomain.GetDesiredLanguage("en");
            ConfigAppDomain.InitAppDomain(Localization.Language, RalnoDor.Revit.NetworkLicense.Properties.Resources.ApplicationData_ProductD81,
                RalnoDor.Revit.NetworkLicense.Properties.Resources.ApplicationData_SubProductD81, EHelpWeb.GetHelpURL());

            Culture.ResetCurrentCultureToOriginal();
            string htmlString = Localization.GetString("labelAboutText");

            Ac.Products.Licence.Manager.ShowAboutInfo(CurrentPackage.InstalledPackage, CurrentPackage.Package, CurrentComponentId.Id, htmlString, false);

            return Result.Succeeded;
        }
    }
}
