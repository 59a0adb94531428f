/*
 * Maps an integer-like value to a bool, where only 1 counts as true.
 */
using RalnoDor.Common.ValueConverter.Interfaces;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class IntAsBoolValueConverter : IValueConverter<object, object>
    {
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
                        // For example "1" or 1 give true, and 0, 2 or -1 give false here; "yes",
                        // blank text and null give false through the fallback return.
                        if (newVal == 1)
                            return true;
                        else
                            return false;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        #endregion Methods
    }
}
