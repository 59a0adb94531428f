/*
 * Turns a Revit Category into its Name, and anything else into an empty string.
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class CategoryAsNameValueConverter : IValueConverter<object, object>
    {
        #region Methods

        public object Convert(object val)
        {
            try
            {
                if (val != null)
                {
                    // The as cast yields null for non-Category input, so such values end at the
                    // empty-string return, as does any exception while reading Name.
                    Category category = val as Category;
                    if (category != null)
                    {
                        return category.Name;
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        #endregion Methods
    }
}
