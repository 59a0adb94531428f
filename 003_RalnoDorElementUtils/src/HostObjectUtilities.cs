using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// The faces of hosts.
    /// </summary>
    public static class HostObjectUtilities
    {
        /// <summary>
        /// Whether a floor whose shape has been edited is measured on its bottom face; off unless a command sets it.
        /// </summary>
        public static bool Is_BottomFaceAllowedInVectorCalculations = false;

        /// <summary>
        /// The host's planar top faces, or bottom faces, or with Undifiend both.
        /// </summary>
        public static List<PlanarFace> GetPlanarFaces(HostObject host, LayerType layerType)
        {
            var references = new List<Reference>();
            if (layerType != LayerType.Bottom)
                references.AddRange(HostObjectUtils.GetTopFaces(host));
            if (layerType != LayerType.Top)
                references.AddRange(HostObjectUtils.GetBottomFaces(host));
            return references.Select(x => host.GetGeometryObjectFromReference(x)).OfType<PlanarFace>().ToList();
        }

        /// <summary>
        /// The face the host's openings show on: its largest planar face (a wall's side, a floor's or roof's top or
        /// bottom); null where it has none.
        /// </summary>
        public static PlanarFace GetFaceForOpeningAnalysis(this HostObject host)
        {
            return SolidUtilities.GetVisibleSolids(host, Transform.Identity).SelectMany(SolidUtilities.GetSolidFaces).OfType<PlanarFace>()
                .OrderByDescending(x => x.Area).FirstOrDefault();
        }
    }
}
