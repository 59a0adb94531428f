using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Points against faces.
    /// </summary>
    public static class PointUtils
    {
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
