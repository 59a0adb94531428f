using Autodesk.Revit.DB;

namespace RalnoDor.Revit.UnitUtilities
{
    /// <summary>
    /// Values in the host's internal units (feet) converted to a given unit or to the document's display units.
    /// </summary>
    public static class UnitsFromApiConversionExtensionMethods
    {
        public static double DUT_METERS_FromApi(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Meters);
        }

        /// <summary>
        /// An internal area (square feet) in square metres.
        /// </summary>
        public static double DUT_SQUARE_METERS_FromApi(this double value)
        {
            return value.DUT_METERS_FromApi().DUT_METERS_FromApi();
        }

        /// <summary>
        /// A length in the document's display unit of lengths.
        /// </summary>
        public static double Document_Length_DUT_FromApi(this double value, Document document)
        {
            return UnitUtils.ConvertFromInternalUnits(value, document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
        }

        /// <summary>
        /// A value of the parameter in the document's display unit of the parameter's spec, unrounded.
        /// </summary>
        public static double To_Parameter_Dut(this double value, Parameter parameter)
        {
            var spec = parameter.Definition.GetDataType();
            return MyUnit.IsValidUnitType(spec) ? UnitUtils.ConvertFromInternalUnits(value, parameter.Element.Document.GetUnits().GetFormatOptions(spec).GetUnitTypeId()) : value;
        }
    }
}
