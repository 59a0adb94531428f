using System.Collections.Generic;
using System.Linq;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// An element's faces that lie on its bounding planes, a list for each plane.
    /// </summary>
    public class BoundingFaces
    {
        public List<FaceInfo> LeftFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> RightFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> TopFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> BottomFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> FrontFaces { get; set; } = new List<FaceInfo>();
        public List<FaceInfo> BackFaces { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// Whether the face is one of the end faces (left, right) or of the side faces asked for.
        /// </summary>
        public bool Contains(FaceInfo face, bool top, bool bottom, bool front, bool back)
        {
            var lists = new[] { LeftFaces, RightFaces, top ? TopFaces : null, bottom ? BottomFaces : null, front ? FrontFaces : null, back ? BackFaces : null };
            return lists.Any(x => x != null && x.Any(f => f.GUID == face.GUID));
        }
    }
}
