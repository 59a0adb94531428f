/*
 * Runs StartUp.OnStartup against a new UIControlledApplication and checks the ribbon it builds. It
 * also checks the other menu built when CreateMenu.UseNewNetworkLicencingSystem is set, and the
 * licence release tied to idling and shutdown. A release is seen through dialogs: with an
 * unreadable user licence, each licence access reports an error, and DialogCloser collects those
 * messages. Counting dialogs therefore counts licence accesses.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using RalnoDor.Revit.NetworkLicense.Applications;
using RalnoDor.Revit.NetworkLicense.Classes;
using RalnoDor.Revit.NetworkLicense.Commands;
using RalnoDor.Revit.NetworkLicense.Menu;
using RalnoDor.Revit.NetworkLicense.SerializableObjects;
using RalnoDor.Revit.NetworkLicense.SoftwarePotentialTools;
using RalnoDor.Utilities.AppDomainUtils;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.NetworkLicense
{
    /// <summary>
    /// The add-in's start and shutdown in the host, and the licence release the host's idle time drives.
    /// </summary>
    public class StartUpTests : AddInTestBase
    {
        private static string[] GetMenuIds()
        {
            // The product's tab holds one panel with one drop-down. Each id is cut to its last
            // dot-separated part, so the separators read as Separator.
            var dropDown = (RibbonListButton)ComponentManager.Ribbon.FindTab(Sp.Agent.SpProduct.Name).Panels.Single().Source.Items.Single();
            return dropDown.Items.Select(x => x.Id.Split('.').Last()).ToArray();
        }

        /// <summary>
        /// A user licence the add-in cannot read: each time the add-in opens it, it says so in a dialog.
        /// </summary>
        private static void WriteUnreadableUserLicence()
        {
            File.WriteAllText(ApplicationData.GetFilePath(NetworkLicenseManager.FileName_UserLicence), "not a licence");
        }

        [Fact]
        public void StartBuildsTheRibbonThatCreateMenuLists()
        {
            var application = new UIControlledApplication();
            Assert.Equal(Result.Succeeded, new StartUp().OnStartup(application));

            var panel = application.GetRibbonPanels(Sp.Agent.SpProduct.Name).Single();
            Assert.Equal("Network License", panel.Name);
            var dropDown = (PulldownButton)panel.GetItems().Single();
            Assert.Equal("Network License", dropDown.ItemText);
            // There are nine ids but only six buttons, because the three separators are in the
            // ribbon list but not among the pull-down's items.
            Assert.Equal(new[] { "CommandLicenseFileLocation", "Separator", "CommandLicenseReleaseTime", "Separator", "CommandGetLicense", "CommandReleaseLicense", "CommandCheckForFreeLicense", "Separator", "About" }, GetMenuIds());

            var buttons = dropDown.GetItems();
            Assert.Equal(new[] { "Licence File Location", "Licence Release Settings", "Get a Licence", "Release the Licence", "Check for a Free Licence", "About" }, buttons.Select(x => x.ItemText));
            // Get a Licence, the third button, runs CommandGetLicense from the add-in's own
            // assembly.
            Assert.Equal(typeof(CommandGetLicense).FullName, buttons[2].ClassName);
            Assert.Equal(typeof(StartUp).Assembly.Location, buttons[2].AssemblyName);
            // The drop-down and every button share one contextual help path.
            Assert.All(buttons.Cast<Autodesk.Revit.UI.RibbonItem>().Concat(new[] { dropDown }), x => Assert.Equal(EHelpWeb.GetHelpURL(), x.GetContextualHelp().HelpPath));
        }

        [Fact]
        public void StartOnTheNewLicensingSystemOffersItsCommandsAndPointsItAtThisMachine()
        {
            // The flag is static, so the finally block resets it and later tests get the default
            // menu even when an assert fails.
            CreateMenu.UseNewNetworkLicencingSystem = true;
            try
            {
                Assert.Equal(Result.Succeeded, new StartUp().OnStartup(new UIControlledApplication()));
                Assert.Equal(new[] { "SetNetworkLicenceServer", "cCheckOutLicence", "Separator", "About" }, GetMenuIds());
                Assert.Equal("localhost", Hellper.Client.ServerAddress);
            }
            finally
            {
                CreateMenu.UseNewNetworkLicencingSystem = false;
            }
        }

        [Fact]
        public void IdleTimeReleasesTheLicenceOnceTheInactivityTimeHasPassed()
        {
            var application = new UIControlledApplication();
            new StartUp().OnStartup(application);
            WriteUnreadableUserLicence();
            using (var dialogs = new DialogCloser())
            {
                // Just after startup the inactivity time has not run out, so idling shows nothing.
                application.RaiseIdling();
                Assert.Empty(dialogs.Dialogs);

                LicenceReleaseSettingsManager.SaveSettings(new LicenceReleaseSettings() { ReleaseAfterInactivity = TimeSpan.Zero });
                // After a zero inactivity time is saved and the runner's timer is restarted, the
                // next idle event releases the licence. Reading the unreadable licence then shows
                // the error.
                NetworkLicenseManager_Runner.NetworkLicenseManager.ResetTimer();
                application.RaiseIdling();
                Assert.StartsWith("Network License: The user licence file could not be read:", dialogs.Dialogs.Single());
            }
        }

        /// <summary>
        /// With release on shutdown, shutdown shows two dialogs, and without it one. A later idle
        /// event adds none even though the inactivity time is zero, so shutdown has stopped the
        /// idle release.
        /// </summary>
        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void ShutdownReleasesTheLicenceWhenTheSettingsSaySoAndStopsTheIdleRelease(bool releaseOnShutdown, int dialogCount)
        {
            LicenceReleaseSettingsManager.SaveSettings(new LicenceReleaseSettings() { ReleaseAfterInactivity = TimeSpan.Zero, ReleaseOnShutdown = releaseOnShutdown });
            var application = new UIControlledApplication();
            new StartUp().OnStartup(application);
            WriteUnreadableUserLicence();
            using (var dialogs = new DialogCloser())
            {
                // Once to ask whether the licence is unlimited, once more to release it.
                Assert.Equal(Result.Succeeded, new StartUp().OnShutdown(application));
                Assert.Equal(dialogCount, dialogs.Dialogs.Count);

                application.RaiseIdling();
                Assert.Equal(dialogCount, dialogs.Dialogs.Count);
            }
        }
    }
}
