using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Helpers for edges.
    /// </summary>
    public static class EdgeExtensions
    {
        /// <summary>
        /// Edges are equal when their curves run between the same ends, either way, through the same middle point: two
        /// faces that meet run their shared edge opposite ways.
        /// </summary>
        public static bool AreEqual(this Edge edge, Edge other)
        {
            var curve = edge.AsCurve();
            var otherCurve = other.AsCurve();
            var start = curve.GetEndPoint(0);
            var end = curve.GetEndPoint(1);
            var otherStart = otherCurve.GetEndPoint(0);
            var otherEnd = otherCurve.GetEndPoint(1);
            return curve.MiddlePoint().IsAlmostEqualTo(otherCurve.MiddlePoint(), CurveUtils.Tolerance)
                && ((start.IsAlmostEqualTo(otherStart, CurveUtils.Tolerance) && end.IsAlmostEqualTo(otherEnd, CurveUtils.Tolerance))
                    || (start.IsAlmostEqualTo(otherEnd, CurveUtils.Tolerance) && end.IsAlmostEqualTo(otherStart, CurveUtils.Tolerance)));
        }
    }
}
