using System;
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

        /// <summary>
        /// The string of an internal length in the document's units.
        /// </summary>
        public static string ConvertLengthFromApiToVisibleStringValue(double value, Document doc)
        {
            bool check = false;
            return ConvertFromApiToVisibleStringValue(value, doc, SpecTypeId.Length, ref check);
        }

        /// <summary>
        /// The internal length of a string typed in the document's units; 0 where it cannot be read.
        /// </summary>
        public static double ConvertLengthToApiFromVisibleStringValue(string value, Document doc)
        {
            bool check = false;
            return ConvertToApiFromVisibleStringValue(value, doc, SpecTypeId.Length, ref check);
        }

        /// <summary>
        /// The parameter's value in the document's display unit of its spec; with rounding, rounded to the accuracy
        /// the document shows it with. A value of a spec without units is given as it is.
        /// </summary>
        public static double CovertFromApiWithRounding(Parameter parameter, bool rounding)
        {
            var spec = parameter.Definition.GetDataType();
            if (!IsValidUnitType(spec))
                return parameter.AsDouble();
            var options = parameter.Element.Document.GetUnits().GetFormatOptions(spec);
            var value = UnitUtils.ConvertFromInternalUnits(parameter.AsDouble(), options.GetUnitTypeId());
            return rounding ? Math.Round(value / options.Accuracy) * options.Accuracy : value;
        }
    }
}
