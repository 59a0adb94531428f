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
    }
}
