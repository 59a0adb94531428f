using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Contours traced through curves that meet end to end.
    /// </summary>
    public static class CurvesAnalyzer
    {
        /// <summary>
        /// The contour from the start curve on: each next curve is the one that has an end where the last ends, turned
        /// round where it runs the other way, until none is left there or the contour is back at its start.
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
            return loop;
        }
    }
}
