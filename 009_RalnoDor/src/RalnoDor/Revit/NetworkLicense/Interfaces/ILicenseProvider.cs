/*
 * A contract for acquiring, releasing and checking a licence for a package and component; by
 * default, release shows both of its messages.
 */
namespace RalnoDor.Revit.NetworkLicense.Interfaces
{
    public interface ILicenseProvider
    {
        bool GetLicense(Ac.Products.Package package, Ac.Products.Component component);

        void ReleaseLicense(bool fromIdle, Ac.Products.Package package, Ac.Products.Component component, bool showReleasingMessage = true, bool showMessage = true);

        bool CheckLicense(Ac.Products.Package package, Ac.Products.Component component, out string message);
    }
}
