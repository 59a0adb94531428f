/*
 * Stores and reads string settings as named data slots on the current AppDomain, so every
 * component loaded into the same domain shares them without passing references. GetValue and
 * SetValue do all slot access; most other methods only fix a key name and a default. InitAppDomain
 * writes the product and subproduct keys that ApplicationData reads when it builds folder paths.
 * Those values therefore take effect only for paths resolved after it runs; before that, the
 * Resources defaults apply. Read and write errors are swallowed, and a failed read falls back to
 * the caller's default.
 */
using Ac.Gui.Controls;
using Ac.ProgressBar;
using Ac.Products;
using RalnoDor.Utilities.Properties;
using System;
using System.Data;
using System.Windows;
using System.Windows.Forms;

namespace RalnoDor.Utilities.AppDomainUtils
{
    public class ConfigAppDomain
    {
        /// <summary>
        /// Public static fields rather than constants, so reassigning a key name redirects every
        /// later read and write that uses it.
        /// </summary>
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";
        public static string SmartDockVendorPanelNameDomainKey = "SmartDockVendorPanelName";
        public static string SmartDockVendorDomainKey = "SmartDockVendorDomainValue";
        /// <summary>
        /// Reads the LibraryPathFull key, which is a different key from the one
        /// SetComponentLibaryPath writes; returns an empty string when it is unset.
        /// </summary>
        public static string GetComponentLibaryPathToMetricOrImperial()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.LibraryPathFull", "").ToString(); ;
        }

        public static void SetComponentLibaryPath(string path)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsD81.LibraryPath", path);
            }
            catch
            {
            }
        }

        public static string GetComponentLibaryPath()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.LibraryPath", "").ToString(); ;
        }

        public static void SetComponentLibaryPathDomain(string path)
        {
            try
            {
                SetValue("RalnoDor.Domain.LibraryPath", path);
            }
            catch
            {
            }
        }

        public static string GetComponentLibaryPathDomain()
        {
            try
            {
                return GetValue("RalnoDor.Domain.LibraryPath", "").ToString();
            }
            catch
            {
            }
            return "";
        }

        public static string GetComponentDataFolderPathDomain()
        {
            try
            {
                return GetValue("Ac.Domain.DataFolderPath", "").ToString();
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Each key holds one value per AppDomain; a later write under the same key replaces the
        /// earlier one.
        /// </summary>
        public static void SetValue(string code, string value)
        {
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the slot's ToString, or defaulValue when the slot is empty or reading throws.
        /// </summary>
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                var p = AppDomain.CurrentDomain.GetData(code);
                if (p != null)
                    return p.ToString();
                return defaulValue;
            }
            catch
            {
            }
            return defaulValue;
        }

        /// <summary>
        /// Writes the localization, help URL, product and subproduct keys, then resets the active
        /// function to empty. All steps share one catch: if Progress.HideCancelButton throws, the
        /// keys already written stay set but the active-function reset is skipped.
        /// </summary>
        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductD81, string ApplicationData_SubProductD81,string HelpURL)
        {
            try
            {
                SetValue("PelreLiaRevitBidExtentionsD81.LocalizationLanguage", LocalizationLanguage);
                SetValue("PelreLiaRevitBidExtentionsD81.HelpURL", HelpURL);
                SetValue("ApplicationData_ProductD81", ApplicationData_ProductD81);
                SetValue("ApplicationData_SubProductD81", ApplicationData_SubProductD81);
                Progress.HideCancelButton();
                SetValue("PelreLiaRevitBidExtentionsD81.ActiveFunction", @"");
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The base overload swallows its own errors, so the display name is set even when
        /// initialisation partly failed.
        /// </summary>
        public static void InitAppDomain(string LocalizationLanguage, string ApplicationData_ProductD81, string ApplicationData_SubProductD81,string HelpURL, string ComponentDisplayName)
        {
            InitAppDomain(LocalizationLanguage, ApplicationData_ProductD81, ApplicationData_SubProductD81, HelpURL);
            SetComponentDisplayName(ComponentDisplayName);
        }


        public static void SetComponentDisplayName(string ComponentDisplayName)
        {
            SetValue("PelreLiaRevitBidExtentionsD81.ComponentDisplayName", ComponentDisplayName);
        }

        public static void SetComponentName(string componentName)
        {
            SetValue("PelreLiaRevitBidExtentionsD81.ComponentName", componentName);
        }

        public static string GetComponentDisplayName()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.ComponentDisplayName", "").ToString();
        }

        public static void SetActiveFunction(string value)
        {
            SetValue("PelreLiaRevitBidExtentionsD81.ActiveFunction", value);
        }

        public static string GetActiveFunction()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.ActiveFunction", "").ToString();
        }


        /// <summary>
        /// Unlike the other getters here, this falls back to a non-empty fixed name when the key is
        /// unset.
        /// </summary>
        public static string GetComponentName()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.ComponentName", "tools4revit").ToString();
        }

        public static void SetDisplayVersion(string displayVersion)
        {
            SetValue("PelreLiaRevitBidExtentionsD81.DisplayVersion", displayVersion);
        }

        public static string GetDisplayVersion()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.DisplayVersion", "").ToString();
        }

        public static void SetComponentProgramDataForlder(string programDataForlder)
        {
            SetValue("PelreLiaRevitBidExtentionsD81.ProgramDataForlder", programDataForlder);
        }

        public static string GetComponentProgramDataForlder()
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.ProgramDataForlder", "").ToString();
        }

        /// <summary>
        /// Opens the help URL stored by InitAppDomain; any failure while opening it is ignored.
        /// </summary>
        public static void ShowHelp()
        {
            try
            {
                var help = GetHelpUrl();
                if (help != null)
                    HttpLinkLauncher.OpenLink(help);
            }
            catch (Exception e)
            {

            }
        }

        public static string GetHelpUrl(string defaultValue = "")
        {
            return GetValue("PelreLiaRevitBidExtentionsD81.HelpURL", defaultValue);
        }

        public static void SetComponentLibraryUnitType(string unitType)
        {
            try
            {
                SetValue("Ac.RevitTRME.Extentions.LibraryUnitType", unitType);
            }
            catch
            {
            }
        }

        public static string GetComponentLibraryUnitType()
        {
            try
            {
                return GetValue("Ac.RevitTRME.Extentions.LibraryUnitType", "");
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Finds the component parameter keyed AppGuid and reads the AppDomain slot named by its
        /// value plus HelpUrl; for example, the value X gives the key XHelpUrl. Returns an empty
        /// string when the parameter is missing or blank, when the slot is blank, or when anything
        /// throws.
        /// </summary>
        public static string GetHelpAdress(Component component)
        {
            try
            {
                var param = component.Parameters.Find(x => x.Key == "AppGuid");
                if (param != null &&
                    !string.IsNullOrWhiteSpace(param.Value))
                {
                    var value = GetValue(param.Value + "HelpUrl", "");
                    if (!string.IsNullOrWhiteSpace(value))
                        return value;
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Null, empty or whitespace input is stored as en, so this method never leaves the slot
        /// blank.
        /// </summary>
        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
                twoLetterIsoLanguage = "en";
            SetValue(DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }

        public static string GetDesiredLanguage(string defaultValue = "en")
        {
            return GetValue(DesiredLanguageDomainKey, defaultValue);
        }

        public static string GetDockVendorDomainValue(string defaultValue)
        {
            return GetValue(SmartDockVendorDomainKey, defaultValue);
        }

        /// <summary>
        /// Falls back to a fixed panel name when no vendor panel name is set.
        /// </summary>
        public static string GetPanelNameBySmartDock()
        {
            return GetValue(SmartDockVendorPanelNameDomainKey, "TOOLS 4 BIM");
        }
    }
}
