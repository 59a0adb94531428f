using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Helpers for XYZ values used as points.
    /// </summary>
    public static class PointExtensions
    {
        public static Line NewLine(this XYZ start, XYZ end)
        {
            return LineUtils.NewLine(start, end);
        }

        /// <summary>
        /// With bound, the line from this point to the other; else the endless line through this point along the
        /// other, a direction: see LineUtils.NewLine.
        /// </summary>
        public static Line NewLine(this XYZ start, XYZ endOrDirection, bool bound)
        {
            return LineUtils.NewLine(start, endOrDirection, bound);
        }

        public static Plane NewPlane(this XYZ origin, XYZ normal)
        {
            return PlaneUtils.NewPlane(normal, origin);
        }

        public static Plane GetPlane(this XYZ origin, XYZ normal)
        {
            return origin.NewPlane(normal);
        }

        public static bool IsOnFace(this XYZ point, Face face, double treshold = CurveUtils.Tolerance)
        {
            return PointUtils.IsPointOnFaceByPointDoubleCompare(face, point, treshold);
        }

        /// <summary>
        /// Whether the point is on the side of the plane its normal points to; with includeOnPlane a point on the plane
        /// counts too.
        /// </summary>
        public static bool IsPointInFrontOfPlane(this XYZ point, Plane plane, bool includeOnPlane = false)
        {
            var side = PlaneUtils.PointSideOfPlane(plane, point);
            return side > 0 || (includeOnPlane && side == 0);
        }

        /// <summary>
        /// The closest point of the curve.
        /// </summary>
        public static XYZ GetOnCurve(this XYZ point, Curve curve)
        {
            return curve.Project(point).XYZPoint;
        }

        public static XYZ GetOnPlane(this XYZ point, Plane plane)
        {
            return ProjectionUtils.PointProjectionOnPlane(plane, point);
        }

        /// <summary>
        /// The distance from the plane: see PlaneUtils.GetDistanceToPlaneWithRegardOfPlaneNormal; with absolute, without
        /// its sign.
        /// </summary>
        public static double DistanceTo(this XYZ point, Plane plane, bool absolute = true, int signInBack = 1, int signIfInFront = -1)
        {
            var distance = PlaneUtils.GetDistanceToPlaneWithRegardOfPlaneNormal(point, plane, signInBack, signIfInFront);
            return absolute ? System.Math.Abs(distance) : distance;
        }

        /// <summary>
        /// How far the point is from the plane going along the direction; without sign.
        /// </summary>
        public static double DistanceTo(this XYZ point, Plane plane, XYZ direction)
        {
            return point.DistanceTo(point.NewLine(direction, false).CurvePlaneIntersection(plane, true));
        }

        /// <summary>
        /// The unit vector from this point to the other.
        /// </summary>
        public static XYZ GetVector(this XYZ from, XYZ to)
        {
            return (to - from).Normalize();
        }

        /// <summary>
        /// The point moved the distance along the direction.
        /// </summary>
        public static XYZ OffsetPoint(this XYZ point, XYZ direction, double distance)
        {
            return point + direction.Normalize() * distance;
        }

        public static XYZ FindNearestPoint(this XYZ point, List<XYZ> points)
        {
            return points.OrderBy(x => x.DistanceTo(point)).FirstOrDefault();
        }

        /// <summary>
        /// The unit vector from the point to the nearest point of the curve's endless line; null on the line.
        /// </summary>
        public static XYZ DirectionToLine(this XYZ point, Curve curve)
        {
            var onLine = curve is Line line ? line.MakeLineUnbound().GetPointProjected(point) : curve.GetPointProjected(point);
            return onLine.IsAlmostEqualTo(point, CurveUtils.Tolerance) ? null : (onLine - point).Normalize();
        }
    }
}
