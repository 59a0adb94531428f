using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A possible cut on a parsed element: the faces it is made of, before a cut parser
    /// recognises it.
    /// </summary>
    public class CutInfo
    {
        /// <summary>
        /// The element the cut is on; the cuts parser sets it before any parser runs.
        /// </summary>
        public IParsedElement HostSolidData { get; set; }

        /// <summary>
        /// The kind of cut the faces or the detail stand for, as far as known before parsing.
        /// </summary>
        public CutType Type { get; set; }

        /// <summary>
        /// The side or end of the element the cut is on.
        /// </summary>
        public CutPosition Position { get; set; }

        /// <summary>
        /// The cutting detail (a family instance hosted on the element) a detail-driven cut comes
        /// from; null for a cut recognised from faces.
        /// </summary>
        public Element CuttingElement { get; set; }

        /// <summary>
        /// The face the cut is measured from: its own face, or the bounding face a pocket opens onto.
        /// </summary>
        public FaceInfo MainFace { get; set; }

        /// <summary>
        /// The faces that make the cut.
        /// </summary>
        public List<FaceInfo> CutFaces { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// Faces on the same planes as the cut faces.
        /// </summary>
        public List<FaceInfo> CutFacesOnSamePlanes { get; set; } = new List<FaceInfo>();

        /// <summary>
        /// The cut faces and those on their planes, each once.
        /// </summary>
        public List<FaceInfo> AllFaces => CutFaces.Union(CutFacesOnSamePlanes).ToList();

        /// <summary>
        /// Faces a parser adds to the cut while it makes it (the base face a tenon's seat cuts stand on).
        /// </summary>
        public List<FaceInfo> AddedFacesDuringParse { get; set; } = new List<FaceInfo>();

        #region Static methods

        /// <summary>
        /// The side across the element from the position; None for a position with no single opposite.
        /// </summary>
        public static CutPosition GetOpositePosition(CutPosition position)
        {
            switch (position)
            {
                case CutPosition.Left: return CutPosition.Right;
                case CutPosition.Right: return CutPosition.Left;
                case CutPosition.TopSide: return CutPosition.TableSide;
                case CutPosition.TableSide: return CutPosition.TopSide;
                case CutPosition.FenceSide: return CutPosition.FenceOpSide;
                case CutPosition.FenceOpSide: return CutPosition.FenceSide;
                default: return CutPosition.None;
            }
        }

        /// <summary>
        /// Whether the cut runs through the element: its faces open onto its position side and the opposite side.
        /// </summary>
        public static bool CheckIfCutGoesThrough(CutInfo cut)
        {
            var position = cut.Position;
            return CheckIfCutGoesThrough(cut, cut.HostSolidData.BF.FindCutPositions(cut.CutFaces), ref position, false);
        }

        /// <summary>
        /// Whether the cut runs through from the position to the opposite side; where it does, the position becomes
        /// the side the cut is made from: see the form with the positions.
        /// </summary>
        public static bool CheckIfCutGoesThrough(CutInfo cut, ref CutPosition position)
        {
            return CheckIfCutGoesThrough(cut, cut.HostSolidData.BF.FindCutPositions(cut.CutFaces), ref position, true);
        }

        /// <summary>
        /// Whether the positions (the sides the cut's faces open onto) hold the position and its opposite: the cut
        /// runs through between them. Where it does and correctPosition is set, the position becomes the other side
        /// (not an end) the faces open onto, the side the cut is made from; it stays where there is none.
        /// </summary>
        public static bool CheckIfCutGoesThrough(CutInfo cut, List<CutPosition> positions, ref CutPosition position, bool correctPosition)
        {
            var through = new[] { position, GetOpositePosition(position) };
            var goesThrough = through.All(positions.Contains);
            var madeFrom = positions.FirstOrDefault(x => !through.Contains(x) && x != CutPosition.Left && x != CutPosition.Right);
            if (goesThrough && correctPosition && madeFrom != CutPosition.None)
                position = madeFrom;
            return goesThrough;
        }

        /// <summary>
        /// Whether the face's plane cuts the element cleanly: no point of the faces lies in front of it, so the
        /// element is wholly behind the plane (a cut through the whole section, not a pocket's wall).
        /// </summary>
        public static bool CheckIfFacePlaneCutIsClean(FaceInfo face, List<FaceInfo> faces)
        {
            var plane = face.PlaneByCenter;
            return FaceInfo.CollectAllCutFacesPoints(faces).All(x => !PlaneUtils.IsPointInFrontOfPlaneByNormal(x, plane, true, 0.001));
        }

        /// <summary>
        /// A planar face, on no bounding plane (BoundingPlanes.FaceIsOnSidePlane), whose plane cuts the element cleanly.
        /// </summary>
        public static bool IsCleanCutFace(FaceInfo face, BoundingPlanes bp, List<FaceInfo> faces)
        {
            return face.F is PlanarFace && !bp.FaceIsOnSidePlane(face) && CheckIfFacePlaneCutIsClean(face, faces);
        }

        /// <summary>
        /// The faces that are clean cut faces of the element of allFaces (see IsCleanCutFace).
        /// </summary>
        public static List<FaceInfo> FindCleanCutFaces(List<FaceInfo> faces, List<FaceInfo> allFaces, BoundingPlanes bp)
        {
            return faces.FindAll(x => IsCleanCutFace(x, bp, allFaces));
        }

        /// <summary>
        /// A clean cut face whose plane crosses the element's centre line within its length, or beyond an end by no more
        /// than half the section's diagonal (a V whose tip is off the centre line): a cut across an end.
        /// </summary>
        public static bool IsCutFaceIsEndCut(FaceInfo face, BoundingPlanes bp, List<FaceInfo> faces)
        {
            return IsCleanCutFace(face, bp, faces) && IntersectionUtils.CurvePlaneIntersection(bp.CenterL, face.PlaneByCenter, true) is XYZ crossing
                && bp.CenterL.Distance(crossing) <= bp.CenterL.GetEndPoint(0).DistanceTo(bp.TableFenceL.GetEndPoint(0));
        }

        /// <summary>
        /// What opening the faces make through the position side: faces at right angles to it with, at most, bottoms
        /// parallel to it. Planar walls make a RectangularOpening, cylindrical ones a RoundOpening (the parsers tell a
        /// hole with a bottom by its depth); other faces None.
        /// </summary>
        public static CutType DefinePosibleOpeningCutTypeByFaces(CutInfo cut)
        {
            var plane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cut.Position);
            if (plane == null)
                return CutType.None;
            var walls = cut.CutFaces.FindAll(x => !(x.F is PlanarFace && x.N.IsVectorsEqualAnySide(plane.Normal)));
            if (walls.Count == 0 || !walls.CheckIfFacesArePerpendicularToPositionPlane(plane))
                return CutType.None;
            if (walls.All(x => x.F is PlanarFace) && walls.Count >= 3)
                return CutType.RectangularOpening;
            return walls.All(x => x.F is CylindricalFace) ? CutType.RoundOpening : CutType.None;
        }

        #endregion
    }
}
