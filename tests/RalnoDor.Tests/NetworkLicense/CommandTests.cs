/*
 * Runs each network-licence command through the base class's Run, the way the host calls it, and
 * checks its Result, the dialogs DialogCloser captured, and what the command stored: the user
 * licence's path, the release settings and the server address. DialogCloser either closes each
 * dialog it sees and records its text, or passes forms to a callback that fills controls and
 * clicks OK. SetLicenceFolder must run first wherever a command needs a user licence pointing at
 * LicenceFolder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using RalnoDor.Revit.NetworkLicense.Classes;
using RalnoDor.Revit.NetworkLicense.Commands;
using RalnoDor.Revit.NetworkLicense.Forms;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools;
using RalnoDor.Utilities.AppDomainUtils;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.NetworkLicense
{
    /// <summary>
    /// Each command of the add-in, run the way the host runs it; the licence folder is empty, so no licence is found.
    /// </summary>
    public class CommandTests : AddInTestBase
    {
        /// <summary>
        /// A default user licence with its location set to LicenceFolder, so licence commands look
        /// for License.lic there.
        /// </summary>
        private void SetLicenceFolder()
        {
            NetworkLicenseLocationManager.SetNetworkLicenceLocation(UserLicence.CreateDefaultUserLicense(), LicenceFolder);
        }

        /// <summary>
        /// Clicks the form's accept button and returns true, so a DialogCloser callback can end
        /// with it.
        /// </summary>
        private static bool ClickOk(Form form)
        {
            form.AcceptButton.PerformClick();
            return true;
        }

        [Fact]
        public void CheckForFreeLicenseWithoutUserLicenceAsksForTheLicenceFolder()
        {
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(Result.Succeeded, Run(new CommandCheckForFreeLicense(), out _));
                // With no user licence at all, the check asks for a folder and still reports
                // success.
                Assert.Equal(new[] { "Network License: No licence folder is set. Set it with Licence File Location." }, dialogs.Dialogs);
            }
        }

        [Fact]
        public void LicenseFileLocationKeepsTheChosenFolderInTheUserLicence()
        {
            // Only the location form is answered: its folder box gets LicenceFolder before OK.
            using (new DialogCloser(form => form is LicenseLocationForm && ClickOk(SetText(form, "textBoxFolder", LicenceFolder))))
            {
                Assert.Equal(Result.Succeeded, Run(new CommandLicenseFileLocation(), out _));
            }
            var userLicence = NetworkLicenseManager.OpenUserLicense();
            // The chosen folder is stored with License.lic added, along with this machine's name
            // and no seat taken.
            Assert.Equal(Path.Combine(LicenceFolder, "License.lic"), userLicence.LicensePath);
            Assert.Equal(Environment.MachineName, userLicence.PCNAME);
            Assert.False(userLicence.Taken);

            // Closing the dialog keeps the folder.
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(Result.Cancelled, Run(new CommandLicenseFileLocation(), out _));
                // Closing the form cancels the command; the one captured dialog is the folder
                // prompt.
                Assert.StartsWith("Licence File Location: Folder of the licence file:", dialogs.Dialogs.Single());
            }
            Assert.Equal(Path.Combine(LicenceFolder, "License.lic"), NetworkLicenseManager.OpenUserLicense().LicensePath);
        }

        [Fact]
        public void GetLicenseFromAnEmptyLicenceFolderReportsThatNoneIsAvailable()
        {
            SetLicenceFolder();
            using (var dialogs = new DialogCloser())
            {
                // Getting a licence fails, and the user licence stays untaken.
                Assert.Equal(Result.Failed, Run(new CommandGetLicense(), out _));
                Assert.Equal(new[] { $"Network License: The licence was not retrieved: There is no licence file License.lic in the folder {LicenceFolder}." }, dialogs.Dialogs);
            }
            Assert.False(NetworkLicenseManager.OpenUserLicense().Taken);
        }

        [Fact]
        public void CheckForFreeLicenseInAnEmptyLicenceFolderSaysTheFileIsMissing()
        {
            SetLicenceFolder();
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(Result.Succeeded, Run(new CommandCheckForFreeLicense(), out _));
                Assert.Equal(new[] { $"Network License: There is no licence file License.lic in the folder {LicenceFolder}." }, dialogs.Dialogs);
            }
        }

        [Fact]
        public void AFileThatIsNoLicenceIsReportedAsNotOpened()
        {
            SetLicenceFolder();
            // These three bytes are not a licence, so the file is found but cannot be opened.
            File.WriteAllBytes(Path.Combine(LicenceFolder, "License.lic"), new byte[] { 1, 2, 3 });
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(Result.Succeeded, Run(new CommandCheckForFreeLicense(), out _));
                Assert.Equal(Result.Failed, Run(new CommandGetLicense(), out _));
                // Both commands report in the order they ran, the get command wrapping the same
                // reason.
                Assert.Equal(new[] { "Network License: The licence file License.lic could not be opened.", "Network License: The licence was not retrieved: The licence file License.lic could not be opened." }, dialogs.Dialogs);
            }
            Assert.False(NetworkLicenseManager.OpenUserLicense().Taken);
        }

        [Fact]
        public void ReleaseLicenseWithoutASeatSaysThereIsNone()
        {
            SetLicenceFolder();
            using (var dialogs = new DialogCloser())
            {
                // Releasing with no seat is not an error: the command succeeds and only says so.
                Assert.Equal(Result.Succeeded, Run(new CommandReleaseLicense(), out _));
                Assert.Equal(new[] { "Network License: You do not have a licence." }, dialogs.Dialogs);
            }
        }

        [Fact]
        public void LicenseReleaseTimeSavesTheAnsweredSettings()
        {
            using (new DialogCloser(form =>
            {
                ((NumericUpDown)form.Controls["numericUpDownMinutes"]).Value = 30;
                ((CheckBox)form.Controls["checkBoxReleaseOnShutdown"]).Checked = false;
                return ClickOk(form);
            }))
            {
                Assert.Equal(Result.Succeeded, Run(new CommandLicenseReleaseTime(), out _));
            }
            Assert.Equal(TimeSpan.FromMinutes(30), LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity);
            Assert.False(LicenceReleaseSettingsManager.GetSettings().ReleaseOnShutdown);

            // Closing the dialog keeps the saved settings.
            using (new DialogCloser())
            {
                Assert.Equal(Result.Cancelled, Run(new CommandLicenseReleaseTime(), out _));
            }
            Assert.Equal(TimeSpan.FromMinutes(30), LicenceReleaseSettingsManager.GetSettings().ReleaseAfterInactivity);
        }

        [Fact]
        public void SetNetworkLicenceServerKeepsTheAnsweredAddress()
        {
            using (new DialogCloser(form =>
            {
                // The server form holds exactly one text box, which takes the address.
                form.Controls.OfType<TextBox>().Single().Text = "licence-host";
                return ClickOk(form);
            }))
            {
                Assert.Equal(Result.Succeeded, Run(new SetNetworkLicenceServer(), out _));
            }
            // The answered address is kept on Hellper.Client.
            Assert.Equal("licence-host", Hellper.Client.ServerAddress);
        }

        [Fact]
        public void CheckOutLicenceIsRefusedByTheLicenceServer()
        {
            // The command fails and returns its refusal through the message, naming the product's
            // name and version.
            Hellper.Client.ServerAddress = "localhost";
            Assert.Equal(Result.Failed, Run(new cCheckOutLicence(), out var message));
            Assert.Equal($"The licence server 'localhost' refused to check out a licence of {Sp.Agent.SpProduct.Name} {Sp.Agent.SpProduct.Version}.", message);
        }

        [Fact]
        public void AboutShowsTheVersionAndSetsTheHelpAddress()
        {
            using (var dialogs = new DialogCloser())
            {
                Assert.Equal(Result.Succeeded, Run(new About(), out _));
                // The About text opens with the product's name and version.
                Assert.StartsWith($"Network License: {Sp.Agent.SpProduct.Name} {Sp.Agent.SpProduct.Version}\n\nNetwork licence tools:", dialogs.Dialogs.Single());
            }
            // Running About also sets the help address the app domain reports.
            Assert.Equal("http://www.help-portal.example/network-licence/e-help-1101-100824/", ConfigAppDomain.GetHelpUrl());
        }

        /// <summary>
        /// Returns the form so filling a control can be chained into ClickOk.
        /// </summary>
        private static Form SetText(Form form, string controlName, string text)
        {
            form.Controls[controlName].Text = text;
            return form;
        }
    }
}
