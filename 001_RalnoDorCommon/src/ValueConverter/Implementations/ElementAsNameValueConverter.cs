/*
 * Turns a Revit Element into its Name; null, non-Element input and any exception while reading the
 * name give an empty string.
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class ElementAsNameValueConverter : IValueConverter<object, object>
    {
        #region Methods

        public object Convert(object val)
        {
            try
            {
                if (val != null)
                {
                    // Any Element subtype passes this cast, so element types and views also return
                    // their own Name.
                    Element element = val as Element;
                    if (element != null)
                    {
                        return element.Name;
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
