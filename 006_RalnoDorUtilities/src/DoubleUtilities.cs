using System;
using System.Collections.Generic;
using System.Linq;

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

        public static bool IsDoublesEqual(this double value1, double value2)
        {
            return IsDoublesEqual(value1, value2, Tolerance);
        }

        public static bool IsDoublesEqual(this double value1, double value2, double tolerance)
        {
            return Math.Abs(value1 - value2) < tolerance;
        }

        /// <summary>
        /// The value rounded to the number of decimals.
        /// </summary>
        public static double RoundOff(this double value, int decimals)
        {
            return Math.Round(value, decimals);
        }

        public static double GetMin(IEnumerable<double> values)
        {
            return values.Min();
        }

        /// <summary>
        /// Less than, or equal within the tolerance.
        /// </summary>
        public static bool IsLessOrEqual(this double value1, double value2)
        {
            return value1 < value2 || IsDoublesEqual(value1, value2);
        }

        /// <summary>
        /// More than, or equal within the tolerance.
        /// </summary>
        public static bool IsMoreOrEqual(this double value1, double value2) => value1 > value2 || IsDoublesEqual(value1, value2);

        /// <summary>
        /// More than, and not equal within the tolerance.
        /// </summary>
        public static bool IsMoreAndNotEqual(this double value1, double value2) => value1 > value2 && !IsDoublesEqual(value1, value2);
    }
}
