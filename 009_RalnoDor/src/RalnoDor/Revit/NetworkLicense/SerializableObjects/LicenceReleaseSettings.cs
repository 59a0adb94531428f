using System;
using System.Xml.Serialization;

namespace RalnoDor.Revit.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// When a held licence seat is given back: after a time without use, and when the host shuts down.
    /// </summary>
    public class LicenceReleaseSettings
    {
        [XmlIgnore]
        public TimeSpan ReleaseAfterInactivity { get; set; } = TimeSpan.FromMinutes(60);

        /// <summary>
        /// ReleaseAfterInactivity in minutes, as the settings file keeps it.
        /// </summary>
        [XmlElement("ReleaseAfterInactivity")]
        public double ReleaseAfterInactivityMinutes
        {
            get { return ReleaseAfterInactivity.TotalMinutes; }
            set { ReleaseAfterInactivity = TimeSpan.FromMinutes(value); }
        }

        public bool ReleaseOnShutdown { get; set; } = true;
    }
}
