using Autodesk.Revit.DB;

namespace RalnoDor.Revit.UnitUtilities
{
    /// <summary>
    /// Values in a given unit or in the document's display units converted to the host's internal units (feet).
    /// </summary>
    public static class UnitsToApiConversionExtensionMethods
    {
        public static double DUT_MILLIMETERS_ToApi(this double value)
        {
            return UnitUtils.ConvertToInternalUnits(value, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// A length given in the document's display unit of lengths.
        /// </summary>
        public static double Document_Length_DUT_ToApi(this double value, Document document)
        {
            return UnitUtils.ConvertToInternalUnits(value, document.GetUnits().GetFormatOptions(SpecTypeId.Length).GetUnitTypeId());
        }
    }
}
