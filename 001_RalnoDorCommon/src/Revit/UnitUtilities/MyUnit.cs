using Autodesk.Revit.DB;

namespace RalnoDor.Revit.UnitUtilities
{
    /// <summary>
    /// Values of a unit spec (length, number, ...) between the host's internal units and the strings shown in the
    /// document's display units.
    /// </summary>
    public static class MyUnit
    {
        /// <summary>
        /// Whether the spec has units to convert, such as length.
        /// </summary>
        public static bool IsValidUnitType(ForgeTypeId spec)
        {
            return spec != null && UnitUtils.IsMeasurableSpec(spec);
        }

        /// <summary>
        /// The internal value of a string typed in the document's units; check tells whether it could be read.
        /// </summary>
        public static double ConvertToApiFromVisibleStringValue(string value, Document doc, ForgeTypeId spec, ref bool check)
        {
            check = UnitFormatUtils.TryParse(doc.GetUnits(), spec, value, out double result);
            return result;
        }

        /// <summary>
        /// The string of an internal value in the document's units, as the host shows it.
        /// </summary>
        public static string ConvertFromApiToVisibleStringValue(double value, Document doc, ForgeTypeId spec, ref bool check)
        {
            var text = UnitFormatUtils.Format(doc.GetUnits(), spec, value, false);
            check = true;
            return text;
        }
    }
}
