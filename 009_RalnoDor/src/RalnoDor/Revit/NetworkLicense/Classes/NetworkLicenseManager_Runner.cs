/*
 * Drives periodic license checks from Revit's Idling event and pauses them while modeless forms
 * are open. Start subscribes the idle handler and Shutdown removes it, so the two should be called
 * in pairs with the same application. Forms register a code through AddModlessForm and unregister
 * it through RemoveModlessForm. While the shared static list holds any entry, the idle handler
 * skips CheckTimer on the lazily created manager. That manager object also serves as the lock for
 * list access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Revit.NetworkLicense.Classes;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    public static class NetworkLicenseManager_Runner
    {
        public static NetworkLicenseManager _networkLicenseManager;
        private static bool _modlessToolIsRunning = false;
        /// <summary>
        /// Holds one entry per form code; AddModlessForm always stores true as the flag, and a
        /// non-empty list is what pauses the idle check.
        /// </summary>
        private static List<Tuple<string, bool>> _modlessFormsRunning = new List<Tuple<string, bool>>();

        /// <summary>
        /// Registers a form code once; a second call with the same code leaves the list unchanged,
        /// and any exception is swallowed.
        /// </summary>
        public static void AddModlessForm(string code)
        {
            try
            {
                lock (NetworkLicenseManager)
                    if (!_modlessFormsRunning.Any(x => x.Item1 == code))
                    {
                        _modlessFormsRunning.Add(new Tuple<string, bool>(code, true));
                    }
            }
            catch { }
        }

        /// <summary>
        /// Drops every entry with this code; an unknown code is a no-op, and exceptions are
        /// swallowed.
        /// </summary>
        public static void RemoveModlessForm(string code)
        {
            try
            {
                lock (NetworkLicenseManager)
                    if (_modlessFormsRunning.Any(x => x.Item1 == code))
                    {
                        _modlessFormsRunning.RemoveAll(x => x.Item1 == code);
                    }
            }
            catch { }
        }

        public static List<Tuple<string, bool>> ModlessFormsRunning
        {
            get
            {
                return _modlessFormsRunning;
            }
            set
            {
                _modlessFormsRunning = value;
            }
        }

        public static bool ModlessToolIsRunning
        {
            get
            {
                // True whenever at least one form code is registered, e.g. after
                // AddModlessForm("x") this stays true until RemoveModlessForm("x").
                bool retVal = false;
                try
                {
                    lock (NetworkLicenseManager)
                        if (_modlessFormsRunning.Count > 0)
                        {
                            retVal = true;
                        }
                }
                catch { }
                return retVal;
            }
            set
            {
                lock (NetworkLicenseManager)
                    _modlessToolIsRunning = value;
            }
        }

        public static NetworkLicenseManager NetworkLicenseManager
        {
            get
            {
                // Created on first access, so the locks above always have an object to lock on.
                if (_networkLicenseManager == null)
                {
                    _networkLicenseManager = new NetworkLicenseManager();
                }
                return _networkLicenseManager;
            }
        }

        public static void Start(UIControlledApplication application)
        {
            application.Idling += revitApp_Idling;
        }
        public static void Shutdown(UIControlledApplication application)
        {
            application.Idling -= revitApp_Idling;
        }
        private static void revitApp_Idling(object sender, IdlingEventArgs e)
        {
            // Runs on every Revit idle cycle; the license check is skipped entirely while any
            // modeless form is registered.
            if (NetworkLicenseManager != null && !ModlessToolIsRunning)
            {
                NetworkLicenseManager.CheckTimer();
            }
        }
    }
}
