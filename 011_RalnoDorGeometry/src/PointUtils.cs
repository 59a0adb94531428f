using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Points against faces, and distances and copies of points.
    /// </summary>
    public static class PointUtils
    {
        /// <summary>
        /// How far apart the points are along the direction.
        /// </summary>
        public static double GetDistance(this XYZ point1, XYZ point2, XYZ direction)
        {
            return Math.Abs((point2 - point1).DotProduct(direction.Normalize()));
        }

        /// <summary>
        /// The point with another Z.
        /// </summary>
        public static XYZ GetXYZWithZ(this XYZ point, double z)
        {
            return new XYZ(point.X, point.Y, z);
        }

        /// <summary>
        /// Each point once: a point nearer than the tolerance to one before it is left out.
        /// </summary>
        public static List<XYZ> GetDistinctPoints(this List<XYZ> points)
        {
            return points.Where((point, i) => !points.Take(i).Any(x => x.IsAlmostEqualTo(point, CurveUtils.Tolerance))).ToList();
        }

        /// <summary>
        /// Whether the point lies on the face: it projects onto the face, from nearer than the threshold.
        /// </summary>
        public static bool IsPointOnFaceByPointDoubleCompare(Face face, XYZ point, double treshold)
        {
            var projection = face.Project(point);
            return projection != null && projection.Distance < treshold;
        }
    }
}
