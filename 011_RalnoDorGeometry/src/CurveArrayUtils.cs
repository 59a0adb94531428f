using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Sets of curves: joined, split where they meet, cleared of repeats, and loops tested against loops.
    /// </summary>
    public static class CurveArrayUtils
    {
        /// <summary>
        /// The curves with each run of lines that meet end to end on one line joined into a single line.
        /// </summary>
        public static List<Curve> GetContinuosLinesFromCurveList(List<Curve> curves)
        {
            return ConnectecConnectedParallelCurves(curves);
        }

        /// <summary>
        /// The curves with each run of lines that meet end to end on one line joined into a single line; a curve equal
        /// to one of keepApart is not joined.
        /// </summary>
        public static List<Curve> ConnectecConnectedParallelCurves(this List<Curve> curves, List<Curve> keepApart = null)
        {
            var result = curves.ToList();
            Func<Curve, bool> isKept = c => keepApart != null && keepApart.Any(x => x.IsCurvesEqualAnyDirection(c));
            for (var i = 0; i < result.Count; i++)
            {
                for (var j = i + 1; j < result.Count; j++)
                {
                    XYZ commonPoint = null;
                    if (CurveUtils.IsCollinearCurves(result[i], result[j], ref commonPoint) && commonPoint != null && !isKept(result[i]) && !isKept(result[j]))
                    {
                        var ends = new[] { result[i].GetEndPoint(0), result[i].GetEndPoint(1), result[j].GetEndPoint(0), result[j].GetEndPoint(1) }
                            .Where(x => !x.IsAlmostEqualTo(commonPoint, CurveUtils.Tolerance)).ToList();
                        result[i] = LineUtils.NewLineBound(ends[0], ends[1]);
                        result.RemoveAt(j);
                        j = i;
                    }
                }
            }
            return result;
        }

        public static List<Curve> ToList(this CurveArray curves)
        {
            return curves.Cast<Curve>().ToList();
        }

        /// <summary>
        /// The box of the curves' points.
        /// </summary>
        public static Outline GetOutline(this IEnumerable<Curve> curves)
        {
            var points = curves.GetPointsOfCurves(false, false, false, true);
            return new Outline(new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)), new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)));
        }

        public static Outline GetOutline(this CurveArray curves)
        {
            return GetOutline(ToList(curves));
        }

        /// <summary>
        /// The curves, each once (of curves equal either way, the first).
        /// </summary>
        public static List<Curve> RemoveDuplicates(this List<Curve> curves)
        {
            return curves.Where((c, i) => !curves.Take(i).Any(x => x.IsCurvesEqualAnyDirection(c))).ToList();
        }

        public static List<Curve> Distinct(this List<Curve> curves)
        {
            return RemoveDuplicates(curves);
        }

        /// <summary>
        /// The curves that have no equal (either way) among the others: the edges two faces share are dropped.
        /// </summary>
        public static List<Curve> RemoveCurvesWithDuplicates(this List<Curve> curves, double tolerance)
        {
            return curves.Where(c => !curves.Any(x => x != c && x.IsCurvesEqualAnyDirection(c, tolerance))).ToList();
        }

        /// <summary>
        /// The lines split at the points where other curves cross them or end on them, pieces shorter than the
        /// tolerance dropped; other curves are kept whole. The document is not read.
        /// </summary>
        public static List<Curve> DivideCurvesByIntersections(this List<Curve> curves, double shortCurveTolerance, Document doc = null)
        {
            var result = new List<Curve>();
            foreach (var curve in curves)
            {
                if (!(curve is Line line))
                {
                    result.Add(curve);
                    continue;
                }
                var points = curves.Where(x => x != curve).SelectMany(x => x.GetEndPoints().Concat(IntersectionUtils.GetIntersectionsWithCurves(new List<Curve>() { x }, line)))
                    .Where(p => line.Distance(p) < CurveUtils.Tolerance).Concat(new[] { line.GetEndPoint(0), line.GetEndPoint(1) })
                    .OrderBy(p => (p - line.GetEndPoint(0)).DotProduct(line.Direction)).ToList().GetDistinctPoints();
                for (var i = 1; i < points.Count; i++)
                {
                    if (points[i - 1].DistanceTo(points[i]) >= shortCurveTolerance)
                        result.Add(LineUtils.NewLineBound(points[i - 1], points[i]));
                }
            }
            return result;
        }

        public static bool AreEqual(List<Curve> loop, List<Curve> other)
        {
            return loop.AreEqual(other);
        }

        /// <summary>
        /// Where the curves meet the curve, each point with the curve of the list it is on.
        /// </summary>
        public static List<Tuple<XYZ, Curve>> GetIntersectionPointsAndCurvesWithCurve(this List<Curve> curves, Curve curve)
        {
            return curves.SelectMany(x => IntersectionUtils.GetIntersectionsWithCurves(new List<Curve>() { x }, curve).Select(p => Tuple.Create(p, x))).ToList();
        }

        /// <summary>
        /// Whether the curve is inside the closed loop: its middle point inside, its ends inside or on the loop. The
        /// document is not read.
        /// </summary>
        public static bool IsCurveInsideLoopCompletelyOrEndPoint(Curve curve, List<Curve> loop, Document doc = null)
        {
            return IsPointInsideLoop(curve.GetMiddlePointOfCurve(), loop, false)
                && IsPointInsideLoop(curve.GetEndPoint(0), loop, true) && IsPointInsideLoop(curve.GetEndPoint(1), loop, true);
        }

        /// <summary>
        /// Whether every curve of the loop is inside the other loop (see IsCurveInsideLoopCompletelyOrEndPoint).
        /// </summary>
        public static bool IsLoopInsideLoopByCurveInsideCompletelyOrEndPoint(this List<Curve> loop, List<Curve> outerLoop)
        {
            return loop.All(x => IsCurveInsideLoopCompletelyOrEndPoint(x, outerLoop));
        }

        /// <summary>
        /// Whether the point, on the loop's plane, is inside the loop, or on it where onLoopCounts.
        /// </summary>
        private static bool IsPointInsideLoop(XYZ point, List<Curve> loop, bool onLoopCounts)
        {
            if (loop.Any(x => x.Distance(point) < CurveUtils.Tolerance))
                return onLoopCounts;
            var polygon = loop.GetContiguosCurves(true).SelectMany(x => x.Tessellate().Take(x.Tessellate().Count - 1)).ToList();
            var normal = Enumerable.Range(0, polygon.Count).Aggregate(XYZ.Zero, (sum, i) => sum + polygon[i].CrossProduct(polygon[(i + 1) % polygon.Count])).Normalize();
            var xAxis = (polygon[1] - polygon[0]).Normalize();
            var yAxis = normal.CrossProduct(xAxis);
            Func<XYZ, UV> toUV = p => new UV((p - polygon[0]).DotProduct(xAxis), (p - polygon[0]).DotProduct(yAxis));
            var uv = toUV(point);
            var corners = polygon.Select(toUV).ToList();
            var inside = false;
            for (int i = 0, j = corners.Count - 1; i < corners.Count; j = i++)
            {
                if ((corners[i].V > uv.V) != (corners[j].V > uv.V)
                    && uv.U < (corners[j].U - corners[i].U) * (uv.V - corners[i].V) / (corners[j].V - corners[i].V) + corners[i].U)
                    inside = !inside;
            }
            return inside;
        }
    }
}
