using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Traces chains and loops through sets of curves that meet end to end.
    /// </summary>
    public static class CurvesAnalyzer
    {
        /// <summary>
        /// The chain of curves through the start curve: from its end onward, then from its start backward, each step
        /// taking a curve not yet taken with an end where the chain stands; a closed loop comes back to the start. The
        /// document is not read.
        /// </summary>
        public static List<Curve> FindContourLoop(Curve start, List<Curve> curves, double tolerance = CurveUtils.Tolerance, Document doc = null)
        {
            var pool = curves.Where(x => !x.IsCurvesEqualAnyDirection(start, tolerance)).ToList();
            var chain = new List<Curve>() { start };
            Walk(chain, pool, start.GetEndPoint(1), tolerance, x => chain.Add(x));
            Walk(chain, pool, start.GetEndPoint(0), tolerance, x => chain.Insert(0, x));
            return chain;
        }

        /// <summary>
        /// The contour through the start curve: each next curve is the one that has an end where the last ends, turned
        /// round where it runs the other way, until none is left there or the contour is back at its start; where it
        /// stops open, the curves back from the start curve's start are put before it, turned the same way, so the
        /// contour runs on from its first curve's start.
        /// </summary>
        public static List<Curve> FindContourLoopAndReverse(Curve startCurve, List<Curve> curves)
        {
            var loop = new List<Curve>() { startCurve };
            var rest = curves.Where(x => !x.IsCurvesEqualAnyDirection(startCurve, CurveUtils.Tolerance)).ToList();
            while (!loop.Last().GetEndPoint(1).IsAlmostEqualTo(startCurve.GetEndPoint(0), CurveUtils.Tolerance))
            {
                var end = loop.Last().GetEndPoint(1);
                var next = rest.Find(x => x.GetEndPoints().Any(p => p.IsAlmostEqualTo(end, CurveUtils.Tolerance)));
                if (next == null)
                    break;
                rest.Remove(next);
                loop.Add(next.GetEndPoint(0).IsAlmostEqualTo(end, CurveUtils.Tolerance) ? next : next.CreateReversed());
            }
            Walk(loop, rest, startCurve.GetEndPoint(0), CurveUtils.Tolerance, x => loop.Insert(0, x.GetEndPoint(1).IsAlmostEqualTo(loop[0].GetEndPoint(0), CurveUtils.Tolerance) ? x : x.CreateReversed()));
            return loop;
        }

        /// <summary>
        /// The curves of the loops that lie on a curve of onCurves.
        /// </summary>
        public static List<Curve> FindCurvesOnCurves(List<Curve> onCurves, List<List<Curve>> loops)
        {
            return loops.SelectMany(x => FindCurvesOnCurves(onCurves, x)).ToList();
        }

        public static List<Curve> FindCurvesOnCurves(List<Curve> onCurves, List<Curve> curves)
        {
            return curves.Where(x => onCurves.Any(on => x.IsOnCurve(on, CurveUtils.Tolerance))).ToList();
        }

        /// <summary>
        /// Of the curves not parallel to the primary direction (all where it is null), the first by their nearer end
        /// along the first direction, then along the second (see CurveByMultipleDirectionComparerByNearestEndPoint).
        /// </summary>
        public static Curve FindCurveByTwoDirectionsNotParallelToPrimaryDirection(XYZ primaryDirection, List<Curve> curves, XYZ firstDirection, XYZ secondDirection)
        {
            var candidates = curves.Where(x => primaryDirection == null || !x.AreParallel(primaryDirection)).ToList();
            candidates.Sort(new CurveByMultipleDirectionComparerByNearestEndPoint(firstDirection, secondDirection));
            return candidates.FirstOrDefault();
        }

        /// <summary>
        /// The chains of curves that run from one of the side curves to another (each free end of the chain on a side
        /// curve), as the steps of a stepped side.
        /// </summary>
        public static List<Curve> FindCurvesBetween(List<Curve> sideCurves, List<Curve> curves, double tolerance)
        {
            var between = new List<Curve>();
            foreach (var curve in curves.Where(x => sideCurves.Any(s => CurveUtils.AreConnected(s, x))))
            {
                var chain = FindContourLoop(curve, curves, tolerance);
                var ends = chain.GetPointsOfCurves();
                var free = ends.Where(p => ends.Count(x => x.IsAlmostEqualTo(p, tolerance)) == 1).ToList();
                if (free.Count == 2 && free.All(p => sideCurves.Any(s => s.Distance(p) < tolerance)) && !chain.Any(c => between.Contains(c)))
                {
                    between.AddRange(chain);
                }
            }
            return between;
        }

        /// <summary>
        /// Takes curves out of the pool from the point on, each with an end where the one before ends, until none is
        /// found or the chain has closed.
        /// </summary>
        private static void Walk(List<Curve> chain, List<Curve> pool, XYZ point, double tolerance, System.Action<Curve> take)
        {
            var next = Next(chain, pool, point, tolerance);
            while (next != null)
            {
                pool.Remove(next);
                take(next);
                point = next.GetEndPoint(0).IsAlmostEqualTo(point, tolerance) ? next.GetEndPoint(1) : next.GetEndPoint(0);
                next = Next(chain, pool, point, tolerance);
            }
        }

        private static Curve Next(List<Curve> chain, List<Curve> pool, XYZ point, double tolerance)
        {
            return chain.CheckIfLoopIsClosed(null, tolerance) ? null : pool.GetCurveByEndPointEqualToPoint(point, tolerance);
        }
    }
}
