using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Projecting points and curves onto planes and faces.
    /// </summary>
    public static class ProjectionUtils
    {
        public static XYZ PointProjectionOnPlane(this Plane plane, XYZ point)
        {
            return point - plane.Normal * (point - plane.Origin).DotProduct(plane.Normal);
        }

        public static List<XYZ> PointsProjectionOnPlane(Plane plane, IEnumerable<XYZ> points)
        {
            return points.Select(x => PointProjectionOnPlane(plane, x)).ToList();
        }

        /// <summary>
        /// Null where the line stands on the plane, so its projection is a point.
        /// </summary>
        public static List<Curve> CurvesProjectionOnPlane(Plane plane, IEnumerable<Curve> curves)
        {
            return Extensions.PlaneExtensions.Project(plane, curves);
        }

        /// <summary>
        /// The foot of the perpendicular from the point to the endless line: see LineUtils.GetPointProjectedPerpendicular.
        /// </summary>
        public static XYZ GetPointProjectedWith90Deg(Line line, XYZ point) => line.GetPointProjectedPerpendicular(point);

        public static Line LineProjectationOnPlane(Plane plane, Line line)
        {
            if (!line.IsBound)
            {
                var direction = line.Direction - plane.Normal * line.Direction.DotProduct(plane.Normal);
                return direction.IsZeroLength() ? null : Line.CreateUnbound(PointProjectionOnPlane(plane, line.Origin), direction);
            }

            var start = PointProjectionOnPlane(plane, line.GetEndPoint(0));
            var end = PointProjectionOnPlane(plane, line.GetEndPoint(1));
            return start.DistanceTo(end) < CurveUtils.Tolerance ? null : Line.CreateBound(start, end);
        }

        /// <summary>
        /// A line is projected end by end. Another curve is moved onto the plane where it lies parallel to it; where it
        /// does not, its projection is no curve of its kind and null is returned.
        /// </summary>
        public static Curve CurveProjectionOnPlane(this Curve curve, Plane plane)
        {
            if (curve is Line line)
                return LineProjectationOnPlane(plane, line);

            var distances = CurveUtils.GetCurvePoints(curve, true, false).Select(x => (x - plane.Origin).DotProduct(plane.Normal)).ToList();
            if (distances.Any(x => System.Math.Abs(x - distances[0]) > CurveUtils.Tolerance))
                return null;
            return curve.CreateTransformed(Transform.CreateTranslation(plane.Normal * -distances[0]));
        }

        /// <summary>
        /// The closest point of the face, or null where the point does not project onto it.
        /// </summary>
        public static XYZ GetPointProjected(Face face, XYZ point)
        {
            return face.Project(point)?.XYZPoint;
        }

        /// <summary>
        /// The closest point of the curve; null where there is no point.
        /// </summary>
        public static XYZ GetPointProjected(this Curve curve, XYZ point)
        {
            return point == null ? null : curve.Project(point)?.XYZPoint;
        }

        /// <summary>
        /// The foot of the perpendicular from the point to the line (see GetPointProjected).
        /// </summary>
        public static XYZ GetPointProjectedPerpendicular(Curve curve, XYZ point)
        {
            return GetPointProjected(curve, point);
        }

        public static List<XYZ> GetPointsProjectedPerpendicular(Line line, List<XYZ> points)
        {
            return points.Select(x => GetPointProjected(line, x)).ToList();
        }
    }
}
