using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face joined to another along an edge: the joined face and the edge they share.
    /// </summary>
    public class JoinedFacesInfo
    {
        public FaceInfo JoinedFace { get; set; }

        public Edge JointEdge { get; set; }
    }
}
