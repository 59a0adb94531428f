#region References

using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

#endregion

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    /// <summary>
    /// Measures the cut parsers share.
    /// </summary>
    public static class CutParsingHelperUtils
    {
        /// <summary>
        /// The distance of a cut's point from the plane distances along the element start at
        /// (its BP.StartPlaneForDistance).
        /// </summary>
        public static double DistanceFromStart(this XYZ point, Plane startPlane)
        {
            return startPlane.DistanceTo(point);
        }
    }
}
