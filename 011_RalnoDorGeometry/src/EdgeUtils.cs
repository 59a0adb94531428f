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
        public static List<Curve> GetEdgesAsCurves(List<Edge> edges)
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
        public static List<XYZ> GetPoints(List<Edge> edges)
        {
            return GetEdgesAsCurves(edges).GetPointsOfCurves(false, true);
        }
    }
}
