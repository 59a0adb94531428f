using System;
using System.Collections.Generic;
using Ac.Products;

namespace RalnoDor.Revit.NetworkLicense.SerializableObjects
{
    /// <summary>
    /// The general licence kept in the shared licence folder: the packages it licenses, its seats and how long it is
    /// valid.
    /// </summary>
    public class GeneralLicense
    {
        public List<Package> Packages { get; set; }

        public List<UserLicence> UserLicenses { get; set; }

        public DateTime DATECREATED { get; set; }

        public DateTime LASTRUNDATE { get; set; }

        public DateTime DayValidUntil { get; set; }

        /// <summary>
        /// The licence is for the unlimited version: its seats are not counted.
        /// </summary>
        public bool UnlimitedVersion { get; set; }
    }
}
