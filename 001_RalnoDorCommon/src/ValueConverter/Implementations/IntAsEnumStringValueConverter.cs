/*
 * Turns an integer-like value into a member of the enum type given at construction. When the value
 * is not an integer or the parse fails, the input comes back unchanged.
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using System;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class IntAsEnumStringValueConverter : IValueConverter<object, object>
    {
        #region Fields

        /// <summary>
        /// Public and writable, so the enum type can be replaced after construction.
        /// </summary>
        public Type _enumType;

        #endregion Fields

        #region Constructors

        public IntAsEnumStringValueConverter(Type enumType)
        {
            _enumType = enumType;
        }

        #endregion Constructors

        #region Methods

        public object Convert(object val)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(val?.ToString()))
                {
                    int newVal = 0;
                    if (int.TryParse(val.ToString(), out newVal))
                    {
                        // Returns a boxed enum value, not a string; "2" maps to the member whose
                        // underlying value is 2. A null or non-enum type throws, and the catch
                        // then returns val.
                        return Enum.Parse(_enumType, val.ToString());
                    }
                }
            }
            catch
            {
            }

            return val;
        }

        #endregion Methods
    }
}
