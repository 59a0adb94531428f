using System;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// Angles the parsers compare with, by their names.
    /// </summary>
    public static class UtilConstants
    {
        public const double PI = Math.PI;

        public const double HALF_PI = Math.PI / 2;
    }
}
