using System;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Direction vectors.
    /// </summary>
    public static class VectorUtils
    {
        /// <summary>
        /// The unit vector from the curve's start to its end; a line's direction, bound or not.
        /// </summary>
        public static XYZ GetVectorOfCurve(this Curve curve)
        {
            return curve is Line line ? line.Direction : (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        /// <summary>
        /// Whether the vector points to the side of the other: their dot product is over the tolerance.
        /// </summary>
        public static bool IsVectorPointingToSide(this XYZ vector, XYZ side, double tolerance)
        {
            return vector.DotProduct(side) > tolerance;
        }

        /// <summary>
        /// Whether the vectors point the same way, the angle between them at most the tolerance (radians).
        /// </summary>
        public static bool IsVectorsEqual(this XYZ vector1, XYZ vector2, double tolerance)
        {
            return vector1.AngleTo(vector2) <= tolerance;
        }

        /// <summary>
        /// The vector seen on the plane of the normal, or null where nothing of it is left there.
        /// </summary>
        public static XYZ VectorProjectionOnPlane(this XYZ vector, XYZ normal)
        {
            var n = normal.Normalize();
            var projection = vector - n * vector.DotProduct(n);
            return projection.IsZeroLength() ? null : projection;
        }

        /// <summary>
        /// The vector seen on the plane: see VectorProjectionOnPlane.
        /// </summary>
        public static XYZ GetVectorOnPlane(XYZ vector, Plane plane) => VectorProjectionOnPlane(vector, plane.Normal);

        /// <summary>
        /// The unit vector from the first point to the second: see PointExtensions.GetVector.
        /// </summary>
        public static XYZ GetVector(XYZ from, XYZ to) => from.GetVector(to);

        /// <summary>
        /// Vectors equal either way round: see VectorExtentions.AreEqualInAnyDirection.
        /// </summary>
        public static bool IsVectorsEqualAnySide(this XYZ vector1, XYZ vector2) => vector1.AreEqualInAnyDirection(vector2);

        public static XYZ GetCrossProduct(this XYZ vector1, XYZ vector2) => vector1.CrossProduct(vector2);

        /// <summary>
        /// Whether the vectors are parallel, either way: see VectorExtentions.IsParallel.
        /// </summary>
        public static bool AreParallel(XYZ vector1, XYZ vector2) => vector1.IsParallel(vector2);
    }
}
