using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Direction vectors.
    /// </summary>
    public static class VectorUtils
    {
        /// <summary>
        /// The unit vector from the curve's start to its end.
        /// </summary>
        public static XYZ GetVectorOfCurve(Curve curve)
        {
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }
    }
}
