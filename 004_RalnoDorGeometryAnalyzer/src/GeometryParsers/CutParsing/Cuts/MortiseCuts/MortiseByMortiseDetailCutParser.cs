using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts
{
    /// <summary>
    /// Tells mortise details (their CNC command "mortise" or "shoulder mortise", as the tenon parsers read it) and
    /// where a mortise ends on the far side.
    /// </summary>
    public static class MortiseByMortiseDetailCutParser
    {
        /// <summary>
        /// A detail counts as a mortise when its command name, compared case-insensitively, is "mortise" or
        /// "shoulder mortise". Any exception counts as not a mortise.
        /// </summary>
        public static bool IsMortiseElement(FamilyInstance e)
        {
            try
            {
                var name = CutsByDetailsHelperUtils.GetDetailCommandName(e, true)?.ToLower();
                return e != null && (name == "mortise" || name == "shoulder mortise");
            }
            catch { }

            return false;
        }

        /// <summary>
        /// The detail's connector point moved along its normal by its CNC Depth: where the mortise ends. Null where
        /// the depth is zero or the point is missing.
        /// </summary>
        public static XYZ OpositeSideLocationPoint(FamilyInstance element)
        {
            var location = CutsByDetailsHelperUtils.GetLocationPointByConnector(element);
            var depth = element.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable();
            return location == null || depth.IsDoublesEqual(0) ? null : location + CutsByDetailsHelperUtils.GetDetailNormal(element) * depth;
        }
    }
}
