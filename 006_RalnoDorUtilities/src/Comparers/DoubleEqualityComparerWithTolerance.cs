using System;
using System.Collections.Generic;

namespace RalnoDor.Utilities.Comparers
{
    /// <summary>
    /// Doubles are equal when they differ by less than the tolerance.
    /// </summary>
    public class DoubleEqualityComparerWithTolerance : IEqualityComparer<double>
    {
        private readonly double _tolerance;

        public DoubleEqualityComparerWithTolerance(double tolerance = 0.0001)
        {
            _tolerance = tolerance;
        }

        public bool Equals(double x, double y)
        {
            return DoubleUtilities.IsDoublesEqual(x, y, _tolerance);
        }

        /// <summary>
        /// The value rounded to the tolerance: equal values mostly share it, but two close values on either side of a
        /// rounding step do not.
        /// </summary>
        public int GetHashCode(double obj)
        {
            return Math.Round(obj / _tolerance).GetHashCode();
        }
    }
}
