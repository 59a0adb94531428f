/*
 * Checks ConfigAppDomain, whose values live as named data slots on the current AppDomain and so
 * persist across tests in the process. Each test therefore starts and ends by clearing a fixed
 * list of keys. The tests then set values and read them back, check defaults for unset or blank
 * values, and look up a component's help address by its AppGuid parameter.
 */
using System;
using Ac.Products;
using RalnoDor.Utilities.AppDomainUtils;
using Xunit;

namespace RalnoDor.Tests.Utilities
{
    /// <summary>
    /// Settings that add-ins in one process share through the AppDomain (part 006).
    /// </summary>
    public class ConfigAppDomainTests : IDisposable
    {
        /// <summary>
        /// Every slot a test may write, so the reset can null each one; keys missing from this list
        /// must be cleared inside the test that sets them.
        /// </summary>
        private static readonly string[] Keys =
        {
            "PelreLiaRevitBidExtentionsD81.LibraryPath", "RalnoDor.Domain.LibraryPath", "PelreLiaRevitBidExtentionsD81.ComponentName",
            "PelreLiaRevitBidExtentionsD81.ComponentDisplayName", "PelreLiaRevitBidExtentionsD81.ActiveFunction", "PelreLiaRevitBidExtentionsD81.HelpURL",
            "PelreLiaRevitBidExtentionsD81.LocalizationLanguage", ConfigAppDomain.DesiredLanguageDomainKey, ConfigAppDomain.SmartDockVendorPanelNameDomainKey,
            "Ac.RevitTRME.Extentions.LibraryUnitType", "AppGuid-1HelpUrl"
        };

        /// <summary>
        /// xUnit makes a new instance per test and calls Dispose after it, so clearing in the
        /// constructor as well guards against values left by other code in the process.
        /// </summary>
        public ConfigAppDomainTests() => Dispose();

        public void Dispose()
        {
            foreach (var key in Keys)
                AppDomain.CurrentDomain.SetData(key, null);
        }

        [Fact]
        public void EachValueIsReadBackOrGivesItsDefault()
        {
            // Unset values fall back to defaults: an empty library path and "en" as the language.
            Assert.Equal("", ConfigAppDomain.GetComponentLibaryPath());
            Assert.Equal("en", ConfigAppDomain.GetDesiredLanguage());

            ConfigAppDomain.SetComponentLibaryPath("/lib");
            ConfigAppDomain.SetComponentLibaryPathDomain("/domain-lib");
            ConfigAppDomain.SetComponentName("walls");
            ConfigAppDomain.SetComponentLibraryUnitType("Metric");
            // A whitespace-only language is treated as unset and reads back as "en", as the tuple
            // below shows.
            ConfigAppDomain.SetDesiredLanguage(" ");
            Assert.Equal(("/lib", "/domain-lib", "walls", "Metric", "en"),
                (ConfigAppDomain.GetComponentLibaryPath(), ConfigAppDomain.GetComponentLibaryPathDomain(), ConfigAppDomain.GetComponentName(), ConfigAppDomain.GetComponentLibraryUnitType(), ConfigAppDomain.GetDesiredLanguage()));
            ConfigAppDomain.SetDesiredLanguage("de");
            Assert.Equal("de", ConfigAppDomain.GetDesiredLanguage());
        }

        [Fact]
        public void InitAppDomainSetsTheSharedValuesAndClearsTheActiveFunction()
        {
            ConfigAppDomain.SetActiveFunction("Sort");
            ConfigAppDomain.InitAppDomain("cs", "Product", "Sub", "http://help", "Walls");

            Assert.Equal(("cs", "http://help", "Walls", ""),
                (ConfigAppDomain.GetValue("PelreLiaRevitBidExtentionsD81.LocalizationLanguage", null), ConfigAppDomain.GetHelpUrl(), ConfigAppDomain.GetComponentDisplayName(), ConfigAppDomain.GetActiveFunction()));
            Assert.Equal("Product", ConfigAppDomain.GetValue("ApplicationData_ProductD81", null));
            // InitAppDomain also hides the progress bar's cancel button.
            Assert.False(Ac.ProgressBar.Progress.CancelButtonVisible);
            // The product slots are not in Keys, so this test clears them itself.
            AppDomain.CurrentDomain.SetData("ApplicationData_ProductD81", null);
            AppDomain.CurrentDomain.SetData("ApplicationData_SubProductD81", null);
        }

        [Fact]
        public void AComponentsHelpAddressIsKeptUnderItsAppGuid()
        {
            // The help address is stored under the AppGuid value plus "HelpUrl", here
            // "AppGuid-1HelpUrl", and reads as "" until that slot is set.
            var component = new Component() { Parameters = new Parameters() { new Parameter() { Key = "AppGuid", Value = "AppGuid-1" } } };
            Assert.Equal("", ConfigAppDomain.GetHelpAdress(component));
            ConfigAppDomain.SetValue("AppGuid-1HelpUrl", "http://help/walls");
            Assert.Equal("http://help/walls", ConfigAppDomain.GetHelpAdress(component));
            // A component without an AppGuid parameter gives "" rather than failing.
            Assert.Equal("", ConfigAppDomain.GetHelpAdress(new Component()));
        }
    }
}
