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

        /// <summary>
        /// The edges in groups joined end to end, each group and its edges in the order the edges are given.
        /// </summary>
        public static List<List<Edge>> GroupConnectedEdges(List<Edge> edges)
        {
            var groups = new List<List<Edge>>();
            foreach (var edge in edges.Where(x => !groups.Any(g => g.Contains(x))))
            {
                var group = new List<Edge>() { edge };
                for (var i = 0; i < group.Count; i++)
                {
                    group.AddRange(edges.Where(x => !group.Contains(x) && x.AsCurve().AreConnected(group[i].AsCurve())));
                }
                groups.Add(edges.Where(group.Contains).ToList());
            }
            return groups;
        }

        /// <summary>
        /// The edges that lie on the plane all along.
        /// </summary>
        public static List<Edge> FindEdgesOnPlane(List<Edge> edges, Plane plane)
        {
            return edges.FindAll(x => PlaneUtils.IsCurveOnPlane(plane, x.AsCurve(), CurveUtils.Tolerance));
        }
    }
}
