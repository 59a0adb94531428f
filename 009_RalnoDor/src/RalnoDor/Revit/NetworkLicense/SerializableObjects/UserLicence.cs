using System;
using System.Linq;
using System.Net.NetworkInformation;
using RalnoDor.Revit.NetworkLicense.Classes.Util;

namespace RalnoDor.Revit.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// One seat: in the general licence, who holds it; in the local user licence, where the general licence is and
    /// whether this computer holds a seat of it.
    /// </summary>
    public class UserLicence
    {
        /// <summary>
        /// Full path of the general licence file.
        /// </summary>
        public string LicensePath { get; set; }

        public bool Taken { get; set; }

        /// <summary>
        /// Id of the seat; empty while no seat is held.
        /// </summary>
        public Guid GUID { get; set; }

        public string PCMAC { get; set; }

        public string PCNAME { get; set; }

        public string USERNAME { get; set; }

        public DateTime DATETAKEN { get; set; }

        public DateTime LASTRUNDATE { get; set; }

        public DateTime DayValidUntil { get; set; }

        /// <summary>
        /// A user licence of this computer and user that holds no seat and knows no licence path yet.
        /// </summary>
        public static UserLicence CreateDefaultUserLicense()
        {
            return new UserLicence()
            {
                LicensePath = string.Empty,
                Taken = false,
                GUID = Guid.Empty,
                PCMAC = NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Up).Concat(NewtorkUtilities.GetAllLocalMACs(OperationalStatus.Down)).FirstOrDefault() ?? string.Empty,
                PCNAME = Environment.MachineName,
                USERNAME = Environment.UserName,
                LASTRUNDATE = DateTime.Now
            };
        }
    }
}
