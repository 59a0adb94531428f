using System.Collections.Generic;
using System.Linq;
using RalnoDor.GeometryAnalyzer.Enums;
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

        /// <summary>
        /// Whether the face is one of the end faces, or, with sides, of any side face.
        /// </summary>
        public bool Contains(FaceInfo face, bool sides) => Contains(face, sides, sides, sides, sides);

        /// <summary>
        /// Faces taken for bounding faces whose side is not known.
        /// </summary>
        public List<FaceInfo> UndefinedSideBoundingFaces { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// The faces of all the lists.
        /// </summary>
        public List<FaceInfo> AllBoundingFaces => BySide().SelectMany(x => x.Value).Concat(UndefinedSideBoundingFaces).ToList();

        /// <summary>
        /// Whether the face is one of the bounding faces.
        /// </summary>
        public bool Contains(FaceInfo face)
        {
            return AllBoundingFaces.Any(x => x.GUID == face.GUID);
        }

        /// <summary>
        /// The sides whose bounding faces share an edge with any of the faces: the sides the faces open onto.
        /// </summary>
        public List<CutPosition> FindCutPositions(List<FaceInfo> faces)
        {
            var edges = faces.SelectMany(x => x.EdgesAllAsCurves).ToList();
            return BySide().Where(x => x.Value.Any(f => edges.Any(f.IsOnAyEdgeCurve))).Select(x => x.Key).ToList();
        }

        /// <summary>
        /// The lists by the side they stand for: Back is the table side, Front the top side, Top the fence side and
        /// Bottom the side opposite the fence.
        /// </summary>
        internal Dictionary<CutPosition, List<FaceInfo>> BySide()
        {
            return new Dictionary<CutPosition, List<FaceInfo>>()
            {
                { CutPosition.Left, LeftFaces }, { CutPosition.Right, RightFaces }, { CutPosition.TableSide, BackFaces },
                { CutPosition.TopSide, FrontFaces }, { CutPosition.FenceSide, TopFaces }, { CutPosition.FenceOpSide, BottomFaces }
            };
        }
    }
}
