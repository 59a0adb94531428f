/*
 * Turns a Revit internal number into the display string for a unit spec fixed at construction,
 * using the document's units through MyUnit. Text that is not a double, an invalid spec, a failed
 * conversion and an exception all give "0".
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Revit.UnitUtilities;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class FromApiValueConverter : IValueConverter<object, object>
    {
        #region Fields

        private Document _doc;
        private ForgeTypeId _ut = new ForgeTypeId();

        #endregion Fields

        #region Constructors

        public FromApiValueConverter(Document doc, ForgeTypeId ut)
        {
            _doc = doc;
            _ut = ut;
        }

        #endregion Constructors

        #region Methods

        public object Convert(object val)
        {
            try
            {
                // Parsing the ToString text accepts a boxed double or a numeric string alike; a
                // null value gives null text, which TryParse rejects.
                if (double.TryParse(val?.ToString(), out double val2))
                {
                    if (MyUnit.IsValidUnitType(_ut))
                    {
                        bool check = false;
                        string valStr = MyUnit.ConvertFromApiToVisibleStringValue(val2, _doc, _ut, ref check);
                        if (check)
                        {
                            return valStr;
                        }
                    }
                }
            }
            catch
            {
            }
            // The fallback is the string "0", not a number, matching the string type of the
            // success path.
            return "0";
        }

        #endregion Methods
    }
}
