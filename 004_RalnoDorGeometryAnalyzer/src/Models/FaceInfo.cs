using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face of a parsed element's solid, with the point the bounding tests measure it by.
    /// </summary>
    public class FaceInfo
    {
        private XYZ _n;

        /// <summary>
        /// The face itself.
        /// </summary>
        public Face F { get; set; }

        /// <summary>
        /// The face's centre: the middle of its edge points.
        /// </summary>
        public XYZ C { get; set; }

        /// <summary>
        /// Tells this face from others that look the same.
        /// </summary>
        public string GUID { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// The face's normal: the one set, else a planar face's own.
        /// </summary>
        public XYZ N
        {
            get => _n ?? (F as PlanarFace)?.FaceNormal;
            set => _n = value;
        }

        /// <summary>
        /// The plane a planar face lies on, facing along N; null for other faces.
        /// </summary>
        public Plane P => F is PlanarFace face ? Plane.CreateByNormalAndOrigin(N, face.Origin) : null;

        /// <summary>
        /// The edge two faces meet at (of the first face), or null where they don't meet.
        /// </summary>
        public static Edge GetConnectionEdge(FaceInfo face, FaceInfo connectedFace)
        {
            return face.F.GetConnectionEdge(connectedFace.F)?.FirstOrDefault();
        }
    }
}
