using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Curves and points of edges.
    /// </summary>
    public static class EdgeUtils
    {
        public static List<Curve> GetEdgesAsCurves(this List<Edge> edges)
        {
            return edges.Select(x => x.AsCurve()).ToList();
        }

        /// <summary>
        /// The edges' curves: see GetEdgesAsCurves.
        /// </summary>
        public static List<Curve> AsCurves(this List<Edge> edges) => GetEdgesAsCurves(edges);

        /// <summary>
        /// The ends of the edges, each point once.
        /// </summary>
        public static List<XYZ> GetPoints(this List<Edge> edges)
        {
            return GetEdgesAsCurves(edges).GetPointsOfCurves(false, true);
        }

        /// <summary>
        /// The loop of the edges longest in all.
        /// </summary>
        public static EdgeArray GetLongestEdgeLoop(this EdgeArrayArray loops)
        {
            return loops.Cast<EdgeArray>().OrderByDescending(x => x.Cast<Edge>().Sum(e => e.AsCurve().ApproximateLength)).First();
        }
    }
}
