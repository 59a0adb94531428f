/*
 * A contract for an object whose timer can be reset on request.
 */
namespace RalnoDor.Revit.NetworkLicense.Interfaces
{
    public interface ILicenseTimer
    {
        void ResetTimer();
    }
}
