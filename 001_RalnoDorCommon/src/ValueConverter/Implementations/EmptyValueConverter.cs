/*
 * A pass-through converter: Convert and ConvertBack both return their argument unchanged.
 */
using RalnoDor.Common.ValueConverter.Interfaces;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class EmptyValueConverter : IValueConverter<object, object>
    {
        #region Methods

        public object Convert(object val)
        {
            return val;
        }

        public object ConvertBack(object val)
        {
            return val;
        }

        #endregion Methods
    }
}
