using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Helpers for curves.
    /// </summary>
    public static class CurveExtensions
    {
        public static List<XYZ> EndPoints(this Curve curve)
        {
            return new List<XYZ>() { curve.GetEndPoint(0), curve.GetEndPoint(1) };
        }

        public static XYZ MiddlePoint(this Curve curve)
        {
            return CurveUtils.GetMiddlePointOfCurve(curve);
        }

        public static XYZ Direction(this Curve curve)
        {
            return VectorUtils.GetVectorOfCurve(curve);
        }

        /// <summary>
        /// The point where the curves cross, or null.
        /// </summary>
        public static XYZ GetIntersectionPoint(this Curve curve, Curve other)
        {
            return curve.Intersect(other, out var results) == SetComparisonResult.Overlap ? results.get_Item(0).XYZPoint : null;
        }

        public static ModelCurve DrawCurve(this Curve curve, Document doc, bool regenerateDoc)
        {
            var modelCurve = DrawUtils.DrawCurve(doc, curve);
            if (regenerateDoc)
            {
                doc.Regenerate();
            }
            return modelCurve;
        }
    }
}
