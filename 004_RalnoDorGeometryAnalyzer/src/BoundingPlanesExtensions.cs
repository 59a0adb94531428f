/*
 * Lets callers of the BoundingPlanes plane searches use out arguments where the searches take ref
 * ones. The wrappers keep no state and only set starting values before each call.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer
{
    /// <summary>
    /// The BoundingPlanes searches as their callers call them, with out arguments: each hands on to the written ref
    /// method, starting from nothing found.
    /// </summary>
    public static class BoundingPlanesExtensions
    {
        public static void FindLeftRightSidePlanesForCutPossition(this BoundingPlanes boundingPlanes, CutPosition cutPosition, out Plane leftPlane, out Plane rightPlane)
        {
            // Out arguments must be assigned before they can be passed by ref. Null is what the
            // caller gets back for a side the search sets no plane for.
            leftPlane = null;
            rightPlane = null;
            boundingPlanes.FindLeftRightSidePlanesForCutPossition(cutPosition, ref leftPlane, ref rightPlane);
        }

        public static void FindLeftRightSidePlanesForCutPossition(this BoundingPlanes boundingPlanes, Plane cutPositionPlane, out Plane leftPlane, out Plane rightPlane)
        {
            leftPlane = null;
            rightPlane = null;
            boundingPlanes.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref leftPlane, ref rightPlane);
        }

        public static Plane FindPlaneByNormal(this BoundingPlanes boundingPlanes, XYZ normal, out CutPosition position)
        {
            // CutPosition.None is what the caller gets back where the search sets no position.
            position = CutPosition.None;
            return boundingPlanes.FindPlaneByNormal(normal, ref position);
        }

        public static void FindEndSidePlanesForCutPossition(this BoundingPlanes boundingPlanes, Plane cutPositionPlane, Plane anlgeOnPlane, out Plane fronSidePlane, out Plane endSidePlane)
        {
            // The front and end side planes start as null, like the left and right ones above, so
            // an unset side reads as not found.
            fronSidePlane = null;
            endSidePlane = null;
            boundingPlanes.FindEndSidePlanesForCutPossition(cutPositionPlane, anlgeOnPlane, ref fronSidePlane, ref endSidePlane);
        }

        public static bool IsPointInside(this BoundingPlanes boundingPlanes, XYZ p, bool detectOnPlanes, double tolerance)
        {
            return boundingPlanes.IsPointInside(p, detectOnPlanes, tolerance);
        }
    }
}
