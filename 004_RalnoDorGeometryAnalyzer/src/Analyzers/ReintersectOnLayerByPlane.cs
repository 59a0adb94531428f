using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Cuts a host at the plane of one of its layers, so the layer's outline can be read where the host is cut.
    /// </summary>
    public class ReintersectOnLayerByPlane
    {
        /// <summary>
        /// The face the cut leaves on the plane: the host's solids cut by the plane (what lies behind it kept), and of
        /// the result the planar face lying on the plane; null where there is none.
        /// </summary>
        public Face CutWithPlaneGetTopFace(HostObject host, Plane plane)
        {
            return SolidUtilities.GetVisibleSolids(host, Transform.Identity)
                .Select(x => BooleanOperationsUtils.CutWithHalfSpace(x, plane))
                .Where(x => x != null)
                .SelectMany(SolidUtilities.GetSolidFaces)
                .FirstOrDefault(x => x is PlanarFace && plane.IsOnPlane(x));
        }
    }
}
