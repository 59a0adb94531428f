using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Utilities.AppDomainUtils;
using Xunit;

// The add-in keeps process-wide state (AppDomain settings, the shared licence manager, the host's ribbon).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalnoDor.Tests
{
    /// <summary>
    /// Each test starts with an empty per-user folder under a product name of the test run's own and an empty licence
    /// folder, so no licence is found.
    /// </summary>
    public abstract class AddInTestBase : IDisposable
    {
        private static readonly string ProductName = "RalnoDor.Tests." + System.Diagnostics.Process.GetCurrentProcess().Id;

        protected AddInTestBase()
        {
            ConfigAppDomain.SetValue("ApplicationData_ProductD81", ProductName);
            DeletePerUserFolder();
            LicenceFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;
        }

        protected string LicenceFolder { get; }

        protected static Result Run(IExternalCommand command, out string message)
        {
            message = string.Empty;
            return command.Execute(new ExternalCommandData() { Application = new UIApplication() }, ref message, new ElementSet());
        }

        public void Dispose()
        {
            Directory.Delete(LicenceFolder, true);
            ConfigAppDomain.SetValue("ApplicationData_ProductD81", ProductName);
            DeletePerUserFolder();
        }

        private static void DeletePerUserFolder()
        {
            if (Directory.Exists(ApplicationData.GetApplicationData()))
                Directory.Delete(ApplicationData.GetApplicationData(), true);
        }
    }
}
