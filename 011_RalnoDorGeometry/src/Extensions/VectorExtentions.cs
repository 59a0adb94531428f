using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Helpers for XYZ values used as directions.
    /// </summary>
    public static class VectorExtentions
    {
        /// <summary>
        /// Whether the vectors point along one line, the same way or opposite.
        /// </summary>
        public static bool IsParallel(this XYZ vector, XYZ other)
        {
            return vector.Normalize().CrossProduct(other.Normalize()).IsZeroLength();
        }

        /// <summary>
        /// Whether the unit vectors are equal, or opposite.
        /// </summary>
        public static bool AreEqualInAnyDirection(this XYZ vector, XYZ other, double tolerance = CurveUtils.Tolerance)
        {
            var v1 = vector.Normalize();
            var v2 = other.Normalize();
            return v1.IsAlmostEqualTo(v2, tolerance) || v1.IsAlmostEqualTo(v2.Negate(), tolerance);
        }

        /// <summary>
        /// Whether the vector runs along the plane's normal, either way.
        /// </summary>
        public static bool AreEqualInAnyDirection(this XYZ vector, Plane plane)
        {
            return vector.AreEqualInAnyDirection(plane.Normal);
        }

        /// <summary>
        /// Whether the vectors are equal, within the tolerance.
        /// </summary>
        public static bool AreEqual(this XYZ vector, XYZ other, double tolerance = CurveUtils.Tolerance)
        {
            return vector.IsAlmostEqualTo(other, tolerance);
        }

        /// <summary>
        /// Whether the vectors are equal or opposite, coordinate by coordinate within the tolerance.
        /// </summary>
        public static bool IsVectorsEqualAnySideByPointCompare(this XYZ vector, XYZ other, double tolerance)
        {
            return vector.IsTwoPointsEqualByDoubleComparison(other, tolerance) || vector.IsTwoPointsEqualByDoubleComparison(other.Negate(), tolerance);
        }

        /// <summary>
        /// The angle from this vector to the other on the plane of the normal: see AngleUtils.GetAngleOnPlane.
        /// </summary>
        public static double GetAngleOnPlane(this XYZ vector, XYZ to, XYZ planeNormal, bool returnMinAngle = false, bool lessZero = false, bool revert = false)
        {
            return AngleUtils.GetAngleOnPlane(vector, to, planeNormal, returnMinAngle, lessZero, revert);
        }

        /// <summary>
        /// The angle from this vector to the other on the plane: see AngleUtils.GetAngleOnPlane.
        /// </summary>
        public static double GetAngleOnPlane(this XYZ vector, XYZ to, Plane plane, bool returnMinAngle = false, bool lessZero = false, bool revert = false)
        {
            return AngleUtils.GetAngleOnPlane(vector, to, plane.Normal, returnMinAngle, lessZero, revert);
        }
    }
}
