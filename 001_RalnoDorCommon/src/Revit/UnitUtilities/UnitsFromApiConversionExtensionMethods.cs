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
        /// An angle (internal: radians) in decimal degrees; with rounding, rounded to the accuracy the document shows
        /// angles with; with positive, an angle under 0 given as the same turn the other way round (360 more).
        /// </summary>
        public static double ConvertToDecimalDegreesFromApiWithRounding(this double value, Document document, bool rounding, bool positive)
        {
            var degrees = UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Degrees);
            if (positive && degrees < 0)
                degrees += 360;
            var accuracy = document.GetUnits().GetFormatOptions(SpecTypeId.Angle).Accuracy;
            return rounding ? System.Math.Round(degrees / accuracy) * accuracy : degrees;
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
