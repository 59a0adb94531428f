/*
 * Declares a single status value, NoFree, explicitly numbered one.
 */
namespace RalnoDor.Revit.NetworkLicense.Classes
{
    public enum GeneralLicenseStatus
    { 
        NoFree = 1
    }
}
