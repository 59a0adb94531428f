using System.Globalization;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// The region the user works in.
    /// </summary>
    public static class RegionUtils
    {
        /// <summary>
        /// The two-letter name of the current region; the given name where the culture names no region.
        /// </summary>
        public static string GetRegionName(string defaultRegionName)
        {
            var culture = CultureInfo.CurrentCulture;
            if (culture.IsNeutralCulture || culture.Equals(CultureInfo.InvariantCulture))
                return defaultRegionName;
            return new RegionInfo(culture.Name).TwoLetterISORegionName;
        }
    }
}
