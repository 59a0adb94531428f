using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Points, comparisons and measures of curves.
    /// </summary>
    public static class CurveUtils
    {
        /// <summary>
        /// The distance under which two points or lengths count as equal.
        /// </summary>
        public const double Tolerance = 0.0001;

        public static XYZ GetEndPoint(Curve curve, int index)
        {
            return curve.GetEndPoint(index);
        }

        /// <summary>
        /// The curve's two ends: see CurveExtensions.EndPoints.
        /// </summary>
        public static List<XYZ> GetEndPoints(this Curve curve) => Extensions.CurveExtensions.EndPoints(curve);

        /// <summary>
        /// The ends of the curves: see GetPointsOfCurves.
        /// </summary>
        public static List<XYZ> GetAllPointsOfCurves(this List<Curve> curves, bool removeDuplicates = false) => GetPointsOfCurves(curves, false, removeDuplicates);

        /// <summary>
        /// The curves with an end at the point.
        /// </summary>
        public static List<Curve> GetCurvesWithEndPoint(this List<Curve> curves, XYZ point)
        {
            return curves.FindAll(x => x.GetEndPoints().Any(p => p.IsAlmostEqualTo(point, Tolerance)));
        }

        /// <summary>
        /// Whether the curves share an end.
        /// </summary>
        public static bool AreConnected(this Curve curve1, Curve curve2)
        {
            return GetConnectionPoint(curve1, curve2) != null;
        }

        /// <summary>
        /// The curves in a chain, each starting where the one before ends (curves turned round where needed), from the
        /// first curve given; null where they don't make one chain. With closed the chain must end where it starts.
        /// </summary>
        public static List<Curve> GetContiguosCurves(this List<Curve> curves, bool closed)
        {
            var chain = new List<Curve>() { curves[0] };
            var rest = curves.Skip(1).ToList();
            while (rest.Count > 0)
            {
                var end = chain.Last().GetEndPoint(1);
                var next = GetCurveByEndPointEqualToPoint(rest, end);
                if (next == null)
                    return null;
                rest.Remove(next);
                chain.Add(next.GetEndPoint(0).IsAlmostEqualTo(end, Tolerance) ? next : next.CreateReversed());
            }
            return !closed || chain.Last().GetEndPoint(1).IsAlmostEqualTo(chain[0].GetEndPoint(0), Tolerance) ? chain : null;
        }

        /// <summary>
        /// Whether the curves are the four lines of a rectangle: each at right angles to the next, the loop closed.
        /// </summary>
        public static bool IsRectangular(List<Curve> curves)
        {
            return curves.Count == 4 && curves.All(x => x is Line) && CheckIfLoopIsClosed(curves)
                && curves.All(x => curves.FindAll(c => c != x && c.AreConnected(x)).All(c => IsLinesPerpendicular(c, x)));
        }

        /// <summary>
        /// Three curves of an open loop with the line between the two free ends added, which closes it; the curves as
        /// they are where there is not one such gap.
        /// </summary>
        public static List<Curve> TryToCloseLoopByOneMissing(List<Curve> curves)
        {
            var ends = GetPointsOfCurves(curves);
            var free = ends.Where(x => ends.Count(p => p.IsAlmostEqualTo(x, Tolerance)) == 1).ToList();
            return free.Count == 2 ? curves.Concat(new[] { LineUtils.NewLineBound(free[0], free[1]) }).ToList() : curves;
        }

        public static XYZ GetMiddlePointOfCurve(this Curve curve)
        {
            return curve.Evaluate(0.5, true);
        }

        public static List<XYZ> GetCurvePoints(Curve curve, bool tessellate, bool removeDuplicates)
        {
            return GetPointsOfCurves(new List<Curve>() { curve }, tessellate, removeDuplicates);
        }

        /// <summary>
        /// The points of the curves, curve after curve: the two ends of each, or with tessellate the points it is drawn
        /// with; with tessellateArcs a curve other than a line is drawn with its points even without tessellate. With
        /// addMiddlePoints each curve's middle point follows its points; with removeDuplicates a point is given once.
        /// </summary>
        public static List<XYZ> GetPointsOfCurves(this IEnumerable<Curve> curves, bool tessellate = false, bool removeDuplicates = false, bool addMiddlePoints = false, bool tessellateArcs = false)
        {
            var points = new List<XYZ>();
            foreach (var curve in curves)
            {
                points.AddRange(tessellate || (tessellateArcs && !(curve is Line))
                    ? curve.Tessellate()
                    : new List<XYZ>() { curve.GetEndPoint(0), curve.GetEndPoint(1) });
                if (addMiddlePoints)
                {
                    points.Add(GetMiddlePointOfCurve(curve));
                }
            }

            return removeDuplicates ? points.GetDistinctPoints() : points;
        }

        /// <summary>
        /// Whether both curves are lines on one infinite line; commonPoint is then an end they share, or null where they
        /// share none.
        /// </summary>
        public static bool IsCollinearCurves(Curve curve1, Curve curve2, ref XYZ commonPoint)
        {
            commonPoint = null;
            if (!(curve1 is Line line1) || !(curve2 is Line line2))
                return false;

            var unbound = LineUtils.NewLineUnbound(line1.Origin, line1.Direction);
            if (unbound.Distance(line2.GetEndPoint(0)) > Tolerance || unbound.Distance(line2.GetEndPoint(1)) > Tolerance)
                return false;

            commonPoint = GetConnectionPoint(line1, line2);
            return true;
        }

        /// <summary>
        /// Curves are equal when they are of one kind and their ends and middle points are, in the same order.
        /// </summary>
        public static bool IsCurvesEqual(this Curve curve1, Curve curve2, double tolerance = Tolerance)
        {
            return curve1.GetType() == curve2.GetType()
                && curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(0), tolerance)
                && curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(1), tolerance)
                && GetMiddlePointOfCurve(curve1).IsAlmostEqualTo(GetMiddlePointOfCurve(curve2), tolerance);
        }

        /// <summary>
        /// Curves equal in either direction: of one kind, with the same ends in any order and the same middle point.
        /// </summary>
        public static bool IsCurvesEqualAnyDirection(this Curve curve1, Curve curve2, double tolerance = Tolerance)
        {
            return IsCurvesEqual(curve1, curve2, tolerance)
                || (curve1.GetType() == curve2.GetType()
                    && curve1.GetEndPoint(0).IsAlmostEqualTo(curve2.GetEndPoint(1), tolerance)
                    && curve1.GetEndPoint(1).IsAlmostEqualTo(curve2.GetEndPoint(0), tolerance)
                    && GetMiddlePointOfCurve(curve1).IsAlmostEqualTo(GetMiddlePointOfCurve(curve2), tolerance));
        }

        /// <summary>
        /// The other curves with an end on an end of the curve.
        /// </summary>
        public static List<Curve> GetConnectedCurvesOnEndsOfCurve(this List<Curve> curves, Curve curve, double tolerance = Tolerance)
        {
            return curves.Where(x => x != curve && GetConnectionPoint(x, curve, tolerance) != null).ToList();
        }

        /// <summary>
        /// The unit tangent at an end of the arc, pointing the way the arc runs.
        /// </summary>
        public static XYZ GetArcTangetVectorAtEnd(Arc arc, int index)
        {
            return arc.ComputeDerivatives(index, true).BasisX.Normalize();
        }

        /// <summary>
        /// The points the curve is drawn with.
        /// </summary>
        public static List<XYZ> GetCurvePointsAll(this Curve curve)
        {
            return GetCurvePoints(curve, true, false);
        }

        /// <summary>
        /// A line made longer at its start and end by the lengths (shorter where they are negative); other curves are
        /// given back as they are.
        /// </summary>
        public static Curve LenthenCurve(Curve curve, double atStart, double atEnd)
        {
            if (!(curve is Line line))
                return curve;
            return LineUtils.NewLineBound(line.GetEndPoint(0) - line.Direction * atStart, line.GetEndPoint(1) + line.Direction * atEnd);
        }

        /// <summary>
        /// The curves in the order their middle points come along the direction.
        /// </summary>
        public static List<Curve> OrderCurvesByDirection(this List<Curve> curves, XYZ direction)
        {
            return curves.OrderBy(x => GetMiddlePointOfCurve(x).DotProduct(direction)).ToList();
        }

        /// <summary>
        /// The same, last to first where ascending is false.
        /// </summary>
        public static List<Curve> OrderCurvesByDirection(this List<Curve> curves, XYZ direction, bool ascending)
        {
            var ordered = OrderCurvesByDirection(curves, direction);
            if (!ascending)
                ordered.Reverse();
            return ordered;
        }

        /// <summary>
        /// Whether the curves' directions (start to end) are at right angles.
        /// </summary>
        public static bool IsLinesPerpendicular(this Curve curve1, Curve curve2)
        {
            return System.Math.Abs(curve1.GetVectorOfCurve().DotProduct(curve2.GetVectorOfCurve())) < Tolerance;
        }

        /// <summary>
        /// Whether the curves' directions (start to end) are parallel, the same way or opposite, within the tolerance.
        /// </summary>
        public static bool AreParallel(this Curve curve1, Curve curve2, double tolerance = Tolerance)
        {
            return AreParallel(curve1, curve2.GetVectorOfCurve(), tolerance);
        }

        /// <summary>
        /// Whether the curve runs along the direction, either way.
        /// </summary>
        public static bool AreParallel(this Curve curve, XYZ direction, double tolerance = Tolerance)
        {
            return curve.GetVectorOfCurve().CrossProduct(direction).GetLength() < tolerance;
        }

        /// <summary>
        /// Two lines on one infinite line joined into one: the line between their ends furthest apart, running the
        /// first's way. Null where they are not such lines.
        /// </summary>
        public static Curve ConnectCurves(Curve curve1, Curve curve2)
        {
            XYZ commonPoint = null;
            if (!IsCollinearCurves(curve1, curve2, ref commonPoint))
                return null;
            var ends = GetEndPoints(curve1).Concat(GetEndPoints(curve2)).OrderBy(x => x.DotProduct(((Line)curve1).Direction)).ToList();
            return LineUtils.NewLineBound(ends.First(), ends.Last());
        }

        /// <summary>
        /// The line, turned round where it runs against the direction.
        /// </summary>
        public static Line MakeCurveGoDirection(this Line line, XYZ direction)
        {
            return line.Direction.DotProduct(direction) < 0 ? LineUtils.NewLineBound(line.GetEndPoint(1), line.GetEndPoint(0)) : line;
        }

        /// <summary>
        /// False where either curve is missing.
        /// </summary>
        public static bool IsLengthOfCurvesEqual(Curve curve1, Curve curve2)
        {
            return curve1 != null && curve2 != null && System.Math.Abs(curve1.Length - curve2.Length) < Tolerance;
        }

        /// <summary>
        /// The points of the curves (see GetPointsOfCurves).
        /// </summary>
        public static List<XYZ> GetAllPoints(this IEnumerable<Curve> curves, bool tessellate = false, bool removeDuplicates = false)
        {
            return GetPointsOfCurves(curves, tessellate, removeDuplicates);
        }

        /// <summary>
        /// The mean of the curves' end points, each point once.
        /// </summary>
        public static XYZ GetCenter(this List<Curve> curves)
        {
            return GetPointsOfCurves(curves, false, true).GetMeanPoint();
        }

        public static List<Curve> GetCurvesTransformed(this List<Curve> curves, Transform transform)
        {
            return curves.Select(x => x.CreateTransformed(transform)).ToList();
        }

        /// <summary>
        /// Whether the curve lies on the other: its ends and middle point within the tolerance of it.
        /// </summary>
        public static bool IsOnCurve(this Curve curve, Curve other, double tolerance)
        {
            return new[] { curve.GetEndPoint(0), curve.GetEndPoint(1), GetMiddlePointOfCurve(curve) }.All(x => other.Distance(x) <= tolerance);
        }

        /// <summary>
        /// Whether the curve is the other or a part of it.
        /// </summary>
        public static bool IsCurvesSubsetOrEqual(this Curve curve, Curve other)
        {
            return IsOnCurve(curve, other, Tolerance);
        }

        /// <summary>
        /// Whether the two loops are of the same curves, in any order and direction.
        /// </summary>
        public static bool AreEqual(this List<Curve> loop, List<Curve> other)
        {
            return loop.Count == other.Count && loop.All(x => other.Any(y => x.IsCurvesEqualAnyDirection(y)));
        }

        /// <summary>
        /// The end the curves share (the first curve's, where within the tolerance of one of the second's); null where
        /// they share none.
        /// </summary>
        public static XYZ GetConnectionPoint(this Curve curve1, Curve curve2, double tolerance = Tolerance)
        {
            var ends2 = new[] { curve2.GetEndPoint(0), curve2.GetEndPoint(1) };
            return new[] { curve1.GetEndPoint(0), curve1.GetEndPoint(1) }.FirstOrDefault(x => ends2.Any(y => y.IsAlmostEqualTo(x, tolerance)));
        }

        /// <summary>
        /// The first curve of the first list sharing an end with a curve of the second, other than itself, and that
        /// curve; both left as they are where there is none.
        /// </summary>
        public static void FindConnectedCurves(this List<Curve> curves1, List<Curve> curves2, ref Curve curve1, ref Curve curve2)
        {
            foreach (var c1 in curves1)
            {
                var c2 = curves2.FirstOrDefault(x => x != c1 && !x.IsCurvesEqualAnyDirection(c1) && AreConnected(c1, x));
                if (c2 != null)
                {
                    curve1 = c1;
                    curve2 = c2;
                    return;
                }
            }
        }

        /// <summary>
        /// The unit vector from the end of the curve at the point to its other end.
        /// </summary>
        public static XYZ GetVectorFromPoint(this Curve curve, XYZ point)
        {
            var other = curve.GetEndPoint(0).IsAlmostEqualTo(point, Tolerance) ? curve.GetEndPoint(1) : curve.GetEndPoint(0);
            return (other - point).Normalize();
        }

        /// <summary>
        /// The first curve with an end at the point; null where there is none.
        /// </summary>
        public static Curve GetCurveByEndPointEqualToPoint(this List<Curve> curves, XYZ point, double tolerance = Tolerance)
        {
            return curves.FirstOrDefault(x => x.GetEndPoint(0).IsAlmostEqualTo(point, tolerance) || x.GetEndPoint(1).IsAlmostEqualTo(point, tolerance));
        }

        /// <summary>
        /// The curve run the other way.
        /// </summary>
        public static Curve ReverseCurve(this Curve curve)
        {
            return curve.CreateReversed();
        }

        /// <summary>
        /// The angle the arc spans.
        /// </summary>
        public static double GetArcAngle(this Arc arc)
        {
            return Math.Abs(arc.GetEndParameter(1) - arc.GetEndParameter(0));
        }

        /// <summary>
        /// Whether the curves make one closed loop, walked end to end from the start curve (or the first): every curve
        /// reached and the walk back at its start. One unbound curve (a whole circle) is a loop.
        /// </summary>
        public static bool CheckIfLoopIsClosed(this List<Curve> curves, Curve startCurve = null, double tolerance = Tolerance)
        {
            if (curves.Count == 1 && !curves[0].IsBound)
                return true;
            if (curves.Count < 2 || curves.Any(x => !x.IsBound))
                return false;
            var remaining = curves.ToList();
            var current = startCurve ?? curves[0];
            var start = current.GetEndPoint(0);
            var end = current.GetEndPoint(1);
            remaining.Remove(current);
            while (remaining.Count > 0)
            {
                current = GetCurveByEndPointEqualToPoint(remaining, end, tolerance);
                if (current == null)
                    return false;
                remaining.Remove(current);
                end = current.GetEndPoint(0).IsAlmostEqualTo(end, tolerance) ? current.GetEndPoint(1) : current.GetEndPoint(0);
            }
            return end.IsAlmostEqualTo(start, tolerance);
        }

        public static bool IsClosedLoop(this List<Curve> curves)
        {
            return CheckIfLoopIsClosed(curves);
        }
    }
}
