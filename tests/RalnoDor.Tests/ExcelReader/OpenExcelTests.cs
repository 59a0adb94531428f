/*
 * Checks that opening a workbook without Excel shows one error dialog and returns no workbook. It
 * also checks that a copy left earlier in the per-user application folder is removed and that the
 * source file is left as written. Each test points the config home at its own temporary folder,
 * and Dispose restores the variable and deletes the folder.
 */
using System;
using System.IO;
using OfficeOpenXml;
using RalnoDor.Revit.ExcelReader;
using RalnoDor.Revit.ExcelReader.Properties;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.ExcelReader
{
    /// <summary>
    /// Opening a workbook through Excel, which starts over COM: Mono has no COM, so no Excel starts here.
    /// </summary>
    public class OpenExcelTests : IDisposable
    {
        /// <summary>
        /// A new GUID-named folder per test instance keeps runs from sharing files.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;
        /// <summary>
        /// The old value is saved so Dispose can put it back. If it was null, setting it back
        /// removes the variable.
        /// </summary>
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public OpenExcelTests()
        {
            // The per-user application data folder (Mono: XDG_CONFIG_HOME) is the test's own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        [Fact]
        public void WithoutExcelItSaysSoAndGivesNoWorkbookNotEvenAStaleCopy()
        {
            var source = Path.Combine(_folder, "plan.xlsx");
            File.WriteAllText(source, "plan");
            // This is where the workbook copy is kept: under the product and sub-product folders
            // of the config home, with the .xlsm extension.
            var copy = Path.Combine(_folder, Resources.ApplicationData_ProductD81, Resources.ApplicationData_SubProductD81, "plan.xlsm");
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            // A real workbook is saved there first, so the call has an earlier copy it could
            // wrongly return.
            using (var stale = new ExcelPackage(new FileInfo(copy)))
            {
                stale.Workbook.Worksheets.Add("Old");
                stale.Save();
            }

            // The dialogs shown during the call are expected to be exactly one message, beginning
            // with the error text.
            using (var dialogs = new DialogCloser())
            {
                Assert.Null(Commands.OpenExcel(source));
                Assert.StartsWith("Excel2R: Unexpected error occurred.\n", Assert.Single(dialogs.Dialogs));
            }
            // The earlier copy must be gone rather than reused.
            Assert.False(File.Exists(copy));
            // The source keeps the content it was written with.
            Assert.Equal("plan", File.ReadAllText(source));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            Directory.Delete(_folder, true);
        }
    }
}
