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
        /// Whether the points are equal coordinate by coordinate, within the treshold.
        /// </summary>
        public static bool IsTwoPointsEqualByDoubleComparison(this XYZ point1, XYZ point2, double treshold = CurveUtils.Tolerance)
        {
            return Math.Abs(point1.X - point2.X) <= treshold && Math.Abs(point1.Y - point2.Y) <= treshold && Math.Abs(point1.Z - point2.Z) <= treshold;
        }

        /// <summary>
        /// The mean of the points.
        /// </summary>
        public static XYZ GetMeanPoint(this IEnumerable<XYZ> points)
        {
            var list = points.ToList();
            return list.Aggregate(XYZ.Zero, (sum, x) => sum + x) / list.Count;
        }

        /// <summary>
        /// The points' mean point: see GetMeanPoint.
        /// </summary>
        public static XYZ GetMiddlePoint(this List<XYZ> points) => GetMeanPoint(points);

        /// <summary>
        /// The point halfway between the two.
        /// </summary>
        public static XYZ GetMiddlePoint(XYZ point1, XYZ point2) => GetMeanPoint(new[] { point1, point2 });

        /// <summary>
        /// The point furthest from the curve (the first of those level with it).
        /// </summary>
        public static XYZ GetMostDistantPoint(this List<XYZ> points, Curve curve)
        {
            return points.OrderByDescending(x => curve.Distance(x)).FirstOrDefault();
        }

        /// <summary>
        /// The two points furthest apart, in the order they are given.
        /// </summary>
        public static List<XYZ> GetMostDistantTwoPoints(this List<XYZ> points)
        {
            var pairs = points.SelectMany((p, i) => points.Skip(i + 1).Select(q => new List<XYZ>() { p, q }));
            return pairs.OrderByDescending(x => x[0].DistanceTo(x[1])).First();
        }

        /// <summary>
        /// The point furthest back along the direction; of points level with it, the one furthest back along the
        /// second direction, then the third, where they are given.
        /// </summary>
        public static XYZ FindPoint(List<XYZ> points, XYZ direction, XYZ secondDirection = null, XYZ thirdDirection = null)
        {
            foreach (var d in new[] { direction, secondDirection, thirdDirection }.Where(x => x != null))
            {
                var min = points.Min(x => x.DotProduct(d));
                points = points.Where(x => x.DotProduct(d) - min < CurveUtils.Tolerance).ToList();
            }
            return points.FirstOrDefault();
        }

        /// <summary>
        /// The points in the order they come along the direction.
        /// </summary>
        public static List<XYZ> SortPointsInDirection(this List<XYZ> points, XYZ direction)
        {
            return points.OrderBy(x => x.DotProduct(direction)).ToList();
        }

        /// <summary>
        /// Points equal within the tolerance: see IsTwoPointsEqualByDoubleComparison.
        /// </summary>
        public static bool ArePointsEqual(this XYZ point1, XYZ point2) => IsTwoPointsEqualByDoubleComparison(point1, point2);

        /// <summary>
        /// The points in the order they come along the direction: see SortPointsInDirection.
        /// </summary>
        public static List<XYZ> OrderPoints(this IEnumerable<XYZ> points, XYZ direction) => SortPointsInDirection(points.ToList(), direction);

        /// <summary>
        /// The points in the order they come along the first direction; points level along it in the order they come
        /// along the next, and so on.
        /// </summary>
        public static List<XYZ> SortPointsByMultipleDirections(this List<XYZ> points, params XYZ[] directions)
        {
            var comparers = directions.Select(x => new Comparers.XYZ_ByDirectionComparer(x)).ToList();
            var sorted = points.ToList();
            sorted.Sort((x, y) => comparers.Select(c => c.Compare(x, y)).FirstOrDefault(r => r != 0));
            return sorted;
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
