using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Orders a run of connected curves along a direction.
    /// </summary>
    public static class SortCurvesByVectorEnsureConectability
    {
        /// <summary>
        /// The curves in a chain from the end of the run that comes first along the direction, each starting where the
        /// one before ends; the curves as they are where they make no chain.
        /// </summary>
        public static List<Curve> Sort(List<Curve> curves, XYZ direction)
        {
            if (curves.Count < 2)
                return curves;
            var first = curves.OrderBy(x => new[] { x.GetEndPoint(0), x.GetEndPoint(1) }.Min(p => p.DotProduct(direction))).First();
            if (first.GetEndPoint(1).DotProduct(direction) < first.GetEndPoint(0).DotProduct(direction))
                first = first.ReverseCurve();
            return new[] { first }.Concat(curves.Where(x => !x.IsCurvesEqualAnyDirection(first))).ToList().GetContiguosCurves(false) ?? curves;
        }
    }
}
