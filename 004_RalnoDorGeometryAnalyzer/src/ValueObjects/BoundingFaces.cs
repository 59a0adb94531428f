using System.Collections.Generic;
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
    }
}
