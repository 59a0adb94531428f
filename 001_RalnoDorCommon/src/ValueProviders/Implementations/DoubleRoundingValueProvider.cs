/*
 * Converts any object to a double by parsing its string form, then rounds it to a fixed number of
 * decimal places.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using System;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class DoubleRoundingValueProvider : IValueProvider<object, object>
    {
        private int _roundOff = 4;
        public DoubleRoundingValueProvider(int roundOff)
        {
            _roundOff = roundOff;
        }
        public object Provide(object item)
        {
            // A null item becomes "0". Text that fails to parse yields 0, unrounded. For example,
            // "3.14159" with roundOff 2 gives 3.14.
            var x = item?.ToString() ?? "0";

            double a = 0;

            if (double.TryParse(x, out a))
            {
                // Math.Round throws when the digit count is outside 0 to 15.
                a = Math.Round(a, _roundOff);
            }

            return a;
        }
    }
}
