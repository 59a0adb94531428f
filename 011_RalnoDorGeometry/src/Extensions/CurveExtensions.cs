using System.Collections.Generic;
using System.Linq;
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

        /// <summary>
        /// The end points of the curves, in order.
        /// </summary>
        public static List<XYZ> GetEndPoints(this IEnumerable<Curve> curves)
        {
            return curves.SelectMany(EndPoints).ToList();
        }

        /// <summary>
        /// Where the curve meets the plane, taken as endless with projection: see IntersectionUtils.CurvePlaneIntersection.
        /// </summary>
        public static XYZ Intersect(this Curve curve, Plane plane, bool projection = true)
        {
            return curve.CurvePlaneIntersection(plane, projection);
        }

        /// <summary>
        /// Whether the point lies on the curve, within the tolerance.
        /// </summary>
        public static bool IsOnCurve(this Curve curve, XYZ point, double tolerance)
        {
            return curve.Distance(point) <= tolerance;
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
