using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Transforms between coordinate systems, and planes moved by them.
    /// </summary>
    public static class TransformUtils
    {
        /// <summary>
        /// The plane moved by the transform: see PlaneExtensions.ApplyTransform.
        /// </summary>
        public static Plane GetPlaneTransformed(Plane plane, Transform transform) => plane.ApplyTransform(transform);

        /// <summary>
        /// The transform that turns the three vectors (a right-handed set at right angles) onto the three others and
        /// places the first set's origin at the given origin.
        /// </summary>
        public static Transform GetTransformToXYZPlane(XYZ x, XYZ y, XYZ z, XYZ toX, XYZ toY, XYZ toZ, XYZ origin)
        {
            var from = new Transform(Transform.Identity) { BasisX = x, BasisY = y, BasisZ = z };
            var to = new Transform(Transform.Identity) { BasisX = toX, BasisY = toY, BasisZ = toZ, Origin = origin };
            return to * from.Inverse;
        }

        /// <summary>
        /// The turn, at the origin given (or zero), that brings the vector onto the X axis; a vector along -X is turned
        /// half a turn about Z.
        /// </summary>
        public static Transform GetTransformToXPlane(XYZ vector, XYZ origin)
        {
            var v = vector.Normalize();
            var axis = v.CrossProduct(XYZ.BasisX);
            if (axis.IsZeroLength())
                axis = XYZ.BasisZ;
            return Transform.CreateRotationAtPoint(axis.Normalize(), v.AngleTo(XYZ.BasisX), origin ?? XYZ.Zero);
        }
    }
}
