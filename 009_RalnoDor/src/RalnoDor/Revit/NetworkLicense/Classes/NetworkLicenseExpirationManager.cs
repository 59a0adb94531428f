using System;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    /// <summary>
    /// Rules for when a licence or a checked-out seat is no longer valid.
    /// </summary>
    public class NetworkLicenseExpirationManager
    {
        /// <summary>
        /// A licence has expired once the day after its last valid day has begun, or when the clock stands before the
        /// time it was created or last run (the clock was turned back).
        /// </summary>
        public static bool IsExpired(DateTime created, DateTime lastRun, DateTime validUntil)
        {
            var now = DateTime.Now;
            return now.Date > validUntil.Date || now < created || now < lastRun;
        }

        /// <summary>
        /// True once a seat taken at that time has been held longer than the longest checkout allowed.
        /// </summary>
        public static bool IsMaxLicenseCheckoutTimePassed(DateTime taken, TimeSpan maxCheckoutTime)
        {
            return DateTime.Now - taken > maxCheckoutTime;
        }
    }
}
