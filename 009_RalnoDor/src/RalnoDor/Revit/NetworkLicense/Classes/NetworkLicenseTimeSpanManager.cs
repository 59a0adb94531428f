using System;

namespace RalnoDor.Revit.NetworkLicense.Classes
{
    public class NetworkLicenseTimeSpanManager
    {
        /// <summary>
        /// timeSpan calculated to second interval
        /// </summary>
        /// <param name="time"></param>
        /// <returns>second interval</returns>
        public static int GetTimeStampInSecondsForDate(DateTime time)
        {
            // The date part is ignored; 01:02:03 gives 3723 seconds since midnight.
            var hour = time.Hour;
            var minute = time.Minute;
            var second = time.Second;

            //number of seconds in hour  
            var hoursecond = hour * 60 * 60;

            //number of seconds in minute  
            var minutesecond = minute * 60;

            //total number of seconds  
            var totalsecond = second + hoursecond + minutesecond;
            // The first minute after midnight gives a result under 60, which is replaced by 3600,
            // so the value is never below 60.
            if (totalsecond < 60)
            {
                totalsecond = 3600;
            }
            return totalsecond;
        }
    }
}
