/*
 * Turns an ElementId into its IntegerValue, with -1 for null or any non-ElementId input.
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class ElementIdAsIntValueConverter : IValueConverter<object, object>
    {
        #region Methods

        public object Convert(object val)
        {
            try
            {
                if (val != null)
                {
                    // For a non-ElementId the as cast gives null and reading IntegerValue throws;
                    // the empty catch turns that into -1.
                    return (val as ElementId).IntegerValue;
                }
            }
            catch
            {
            }

            return -1;
        }

        #endregion Methods
    }
}
