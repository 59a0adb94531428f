using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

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
    }
}
