/*
 * Each test calls one static licence helper with fixed inputs: expiry from the creation, last-run
 * and valid-until dates, the longest checkout time, the licence path check and its messages,
 * package matching, the host part of a share path, and the settings used when the saved ones
 * cannot be read. LicenceFolder has to exist and hold no License.lic, or the path messages come
 * out differently.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ac.Products;
using RalnoDor.Revit.NetworkLicense.Classes;
using RalnoDor.Revit.NetworkLicense.Classes.Util;
using RalnoDor.Utilities.AppDomainUtils;
using Xunit;

namespace RalnoDor.Tests.NetworkLicense
{
    /// <summary>
    /// The rules the licence commands rest on.
    /// </summary>
    public class LicenceRulesTests : AddInTestBase
    {
        /// <summary>
        /// Offsets are days from now. Created -10, last run -1 and valid until 0 is still valid
        /// today. Valid until -1 means the last valid day was yesterday. A creation date or last
        /// run one day ahead lies in the future. That counts as a turned-back clock and expires the
        /// licence, even though it is valid for ten more days.
        /// </summary>
        [Theory]
        [InlineData(-10, -1, 0, false)]  // valid through today
        [InlineData(-10, -1, -1, true)]  // the last valid day has passed
        [InlineData(1, -1, 10, true)]    // the clock stands before the licence was created
        [InlineData(-10, 1, 10, true)]   // the clock stands before the last run
        public void ALicenceExpiresAfterItsLastValidDayOrWhenTheClockWasTurnedBack(int createdDays, int lastRunDays, int validUntilDays, bool expired)
        {
            // All three dates come from one clock reading, so their order relative to each other
            // is exact.
            var now = DateTime.Now;
            Assert.Equal(expired, NetworkLicenseExpirationManager.IsExpired(now.AddDays(createdDays), now.AddDays(lastRunDays), now.AddDays(validUntilDays)));
        }

        [Fact]
        public void ASeatMayBeHeldForTheLongestCheckoutTimeOnly()
        {
            // The longest checkout time lies between 29 and 31 days, so one side of it passes and
            // the other fails.
            Assert.False(NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(DateTime.Now.AddDays(-29), NetworkLicenseManager.UserLicenseExpireTimeSpan));
            Assert.True(NetworkLicenseExpirationManager.IsMaxLicenseCheckoutTimePassed(DateTime.Now.AddDays(-31), NetworkLicenseManager.UserLicenseExpireTimeSpan));
        }

        /// <summary>
        /// The cases go from no path set, to a folder that cannot be reached, to an existing folder
        /// without the file, and each message names what is missing.
        /// </summary>
        [Fact]
        public void TheLicencePathCheckSaysWhatIsMissing()
        {
            Assert.False(NetworkLicenseLocationManager.CheckLicensePath("", out var message));
            Assert.Equal("No licence folder is set. Set it with Licence File Location.", message);

            var missingFolder = Path.Combine(LicenceFolder, "missing");
            Assert.False(NetworkLicenseLocationManager.CheckLicensePath(Path.Combine(missingFolder, "License.lic"), out message));
            Assert.Equal($"The licence folder {missingFolder} cannot be reached.", message);

            Assert.False(NetworkLicenseLocationManager.CheckLicensePath(Path.Combine(LicenceFolder, "License.lic"), out message));
            Assert.Equal($"There is no licence file License.lic in the folder {LicenceFolder}.", message);
        }

        /// <summary>
        /// Every definition field except Solution is fixed, so two packages differ only in their
        /// solution or their component ids.
        /// </summary>
        private static Package CreatePackage(string solution, params string[] componentIds)
        {
            var package = new Package() { Definition = new PackageDefinition() { Id = "p", Owner = "o", Solution = solution } };
            foreach (var id in componentIds)
                package.Components.Add(new Component() { Definition = new ComponentDefinition() { Id = id, Name = "c" + id } });
            return package;
        }

        /// <summary>
        /// Component order does not matter, so (s, 2, 1) matches the licensed (s, 1, 2). Another
        /// solution, a missing or replaced component, or an empty package does not match.
        /// </summary>
        [Fact]
        public void ALicenceIsForAPackageWithTheSameDefinitionAndComponents()
        {
            var licensed = new List<Package>() { CreatePackage("s", "1", "2") };
            Assert.True(PackageComparer.IsEqual(licensed, CreatePackage("s", "2", "1")));
            Assert.False(PackageComparer.IsEqual(licensed, CreatePackage("other", "1", "2")));
            Assert.False(PackageComparer.IsEqual(licensed, CreatePackage("s", "1")));
            Assert.False(PackageComparer.IsEqual(licensed, CreatePackage("s", "1", "3")));
            Assert.False(PackageComparer.IsEqual(licensed, new Package()));
        }

        /// <summary>
        /// Backslash and forward-slash share paths both give the server, and an empty path gives an
        /// empty host name.
        /// </summary>
        [Theory]
        [InlineData(@"\\server\share\NetworkLicense\License.lic", "server")]
        [InlineData("//server/share/License.lic", "server")]
        [InlineData("", "")]
        public void TheLicenceHostIsTheFirstPartOfTheSharePath(string path, string host)
        {
            NewtorkUtilities.GetHostNameFromLanSharePath(path, out var hostName);
            Assert.Equal(host, hostName);
        }

        /// <summary>
        /// Settings text that cannot be parsed falls back to 60 minutes of inactivity and release
        /// on shutdown.
        /// </summary>
        [Fact]
        public void UnreadableReleaseSettingsGiveTheDefaults()
        {
            File.WriteAllText(ApplicationData.GetFilePath(LicenceReleaseSettingsManager.FileName_Settings), "<broken");
            var settings = LicenceReleaseSettingsManager.GetSettings();
            Assert.Equal(TimeSpan.FromMinutes(60), settings.ReleaseAfterInactivity);
            Assert.True(settings.ReleaseOnShutdown);
        }
    }
}
