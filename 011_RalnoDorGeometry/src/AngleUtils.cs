using System;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Angles between vectors.
    /// </summary>
    public static class AngleUtils
    {
        /// <summary>
        /// The angle from one vector to the other, both seen on the plane of the normal, turning counterclockwise about
        /// it: from 0 to 2π. With revert it is measured clockwise; with returnMinAngle the smaller of the two ways round
        /// is given (0 to π); with lessZero an angle over π is given as negative (-π to π).
        /// </summary>
        public static double GetAngleOnPlane(XYZ vector, XYZ to, XYZ planeNormal, bool returnMinAngle = false, bool lessZero = false, bool revert = false)
        {
            var angle = vector.AngleOnPlaneTo(to, planeNormal);
            if (revert && angle > 0)
                angle = 2 * Math.PI - angle;
            if (returnMinAngle)
                angle = Math.Min(angle, 2 * Math.PI - angle);
            if (lessZero && angle > Math.PI)
                angle -= 2 * Math.PI;
            return angle;
        }

        /// <summary>
        /// The angle between the vectors, from 0 to π.
        /// </summary>
        public static double GetSmallestAngle(this XYZ vector, XYZ to)
        {
            return vector.AngleTo(to);
        }

        /// <summary>
        /// The smaller of the two ways round from one vector to the other on the plane of the normal, from 0 to π.
        /// </summary>
        public static double GetSmallestAngleOnPlane(XYZ vector, XYZ to, XYZ planeNormal)
        {
            return GetAngleOnPlane(vector, to, planeNormal, true);
        }

        /// <summary>
        /// An angle of 0 to 2π given as the smaller way round, 0 to π: an angle over π becomes 2π less it.
        /// </summary>
        public static double RecalculateAngle(this double angle)
        {
            return angle > Math.PI ? 2 * Math.PI - angle : angle;
        }

        /// <summary>
        /// Whether the angle is a right angle, within the tolerance.
        /// </summary>
        public static bool IsAngle90(this double angle) => Math.Abs(angle - Math.PI / 2) < CurveUtils.Tolerance;

        /// <summary>
        /// The angle between the vectors, from 0 to π, whatever plane they lie on.
        /// </summary>
        public static double GetRealAngle(XYZ vector, XYZ to) => GetSmallestAngle(vector, to);
    }
}
