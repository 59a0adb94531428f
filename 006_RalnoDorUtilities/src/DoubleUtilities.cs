using System;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// Comparing doubles with a tolerance.
    /// </summary>
    public static class DoubleUtilities
    {
        /// <summary>
        /// The difference under which two doubles count as equal.
        /// </summary>
        public const double Tolerance = 0.0001;

        public static bool IsDoublesEqual(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < Tolerance;
        }

        /// <summary>
        /// Less than, or equal within the tolerance.
        /// </summary>
        public static bool IsLessOrEqual(double value1, double value2)
        {
            return value1 < value2 || IsDoublesEqual(value1, value2);
        }
    }
}
