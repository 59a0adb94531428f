/*
 * Turns a display string into a Revit internal double for a unit spec fixed at construction, via
 * MyUnit and the document's units. Null input, an invalid spec, a failed conversion and an
 * exception all give 0.0.
 */
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Revit.UnitUtilities;
using Autodesk.Revit.DB;

namespace RalnoDor.Common.ValueConverter.Implementations
{
    public class ToApiValueConverter : IValueConverter<object, object>
    {
        #region Fields

        private Document _doc;
        private ForgeTypeId _ut = new ForgeTypeId();

        #endregion Fields

        #region Constructors

        public ToApiValueConverter(Document doc, ForgeTypeId ut)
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
                if (val != null)
                {
                    string sVal = val.ToString();
                    if (MyUnit.IsValidUnitType(_ut))
                    {
                        bool check = false;
                        // check is set through ref by the conversion; only when it comes back true
                        // is this number returned.
                        double valDoub = MyUnit.ConvertToApiFromVisibleStringValue(sVal, _doc, _ut, ref check);
                        if (check)
                        {
                            return valDoub;
                        }
                    }
                }
            }
            catch
            {
            }
            // Callers cannot tell this fallback from a real zero. ApiValueChecker runs the same
            // conversion and reports whether it succeeded.
            return 0.0;
        }

        #endregion Methods
    }
}
