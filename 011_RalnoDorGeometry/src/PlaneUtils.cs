using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Creating planes and placing points and faces against them.
    /// </summary>
    public static class PlaneUtils
    {
        /// <summary>
        /// The distance under which a point counts as on a bounding plane.
        /// </summary>
        public const double TRESHOLD = 0.017;

        public static Plane NewPlane(XYZ normal, XYZ origin)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        /// <summary>
        /// The plane through the origin that holds both vectors, its X axis along the first.
        /// </summary>
        public static Plane NewPlane(XYZ vector1, XYZ vector2, XYZ origin)
        {
            var normal = vector1.CrossProduct(vector2);
            return Plane.CreateByOriginAndBasis(origin, vector1, normal.CrossProduct(vector1));
        }

        /// <summary>
        /// The distance from the plane, positive on the side its normal points to.
        /// </summary>
        private static double GetSignedDistance(Plane plane, XYZ point)
        {
            return (point - plane.Origin).DotProduct(plane.Normal);
        }

        /// <summary>
        /// 1 in front of the plane (the side its normal points to), -1 behind it, 0 on it.
        /// </summary>
        public static int PointSideOfPlane(Plane plane, XYZ point)
        {
            var distance = GetSignedDistance(plane, point);
            return Math.Abs(distance) < CurveUtils.Tolerance ? 0 : Math.Sign(distance);
        }

        /// <summary>
        /// The distance from the plane times signInBack behind it, or times signIfInFront in front of it.
        /// </summary>
        public static double GetDistanceToPlaneWithRegardOfPlaneNormal(XYZ point, Plane plane, int signInBack = 1, int signIfInFront = -1)
        {
            var distance = GetSignedDistance(plane, point);
            return Math.Abs(distance) * (distance < 0 ? signInBack : signIfInFront);
        }

        public static bool IsPointOnPlane(XYZ point, Plane plane, double treshold)
        {
            return Math.Abs(GetSignedDistance(plane, point)) < treshold;
        }

        /// <summary>
        /// Whether the points of the face's edges (the points they are drawn with, with tessellate) are all on the plane.
        /// </summary>
        public static bool IsFaceOnPlane(Face face, Plane plane, bool tessellate, double treshold)
        {
            return CurveUtils.GetPointsOfCurves(face.GetEdgesAsCurves(), tessellate).All(x => IsPointOnPlane(x, plane, treshold));
        }

        /// <summary>
        /// Whether the point is on the side the plane's normal points to. With checkOnPlane a point within the
        /// treshold of the plane counts as on it, not in front.
        /// </summary>
        public static bool IsPointInFrontOfPlaneByNormal(XYZ point, Plane plane, bool checkOnPlane, double treshold = CurveUtils.Tolerance)
        {
            return GetSignedDistance(plane, point) > (checkOnPlane ? treshold : CurveUtils.Tolerance);
        }

        /// <summary>
        /// Whether both ends of the curve are on the plane.
        /// </summary>
        public static bool LineLiesOnThePlane(Plane plane, Curve curve, double treshold)
        {
            return CurveUtils.GetCurvePoints(curve, false, false).All(x => IsPointOnPlane(x, plane, treshold));
        }

        /// <summary>
        /// Whether the curve is on the plane all along: the points it is drawn with are.
        /// </summary>
        public static bool IsCurveOnPlane(Plane plane, Curve curve, double treshold)
        {
            return CurveUtils.GetCurvePoints(curve, true, false).All(x => IsPointOnPlane(x, plane, treshold));
        }

        public static bool IsCurveOnPlaneByAtleasOneEndPoint(Plane plane, Curve curve, double treshold)
        {
            return CurveUtils.GetCurvePoints(curve, false, false).Any(x => IsPointOnPlane(x, plane, treshold));
        }

        /// <summary>
        /// Whether the planes are one: parallel either way round, with the second's origin on the first.
        /// </summary>
        public static bool IsTheSamePlane(Plane plane1, Plane plane2)
        {
            return plane1.Normal.AreEqualInAnyDirection(plane2.Normal) && IsPointOnPlane(plane2.Origin, plane1, CurveUtils.Tolerance);
        }

        /// <summary>
        /// The distance of the second plane's origin from the first plane.
        /// </summary>
        public static double GetDistanceBetweenPlanes(this Plane plane1, Plane plane2)
        {
            return Math.Abs(GetSignedDistance(plane1, plane2.Origin));
        }

        /// <summary>
        /// Whether an end of the curve is in front of the plane (on the side its normal points to), not on it.
        /// </summary>
        public static bool IsCurveInFrontOfPlaneByAnyEndPoint(this Plane plane, Curve curve)
        {
            return IsPointInFrontOfPlaneByNormal(curve.GetEndPoint(0), plane, false, CurveUtils.Tolerance) || IsPointInFrontOfPlaneByNormal(curve.GetEndPoint(1), plane, false, CurveUtils.Tolerance);
        }
    }
}
