using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    /// <summary>
    /// Tests that tell what cut a group of faces may be, before a parser measures it.
    /// </summary>
    public static class CutsRecognizeUtils
    {
        /// <summary>
        /// Whether the cut may be a round opening from its position side: its cylindrical faces are of one cylinder,
        /// about an axis across that side.
        /// </summary>
        public static bool IsPosibleRoundOpening(IParsedElement element, CutInfo cut)
        {
            var plane = element.BP.GetBoundingPlaneByPosition(cut.Position);
            var cylinders = FaceInfo.GroupCylindricalFacesByOriginAndSize(cut.CutFaces);
            return plane != null && cylinders.Count == 1 && ((CylindricalFace)cylinders[0][0].F).Axis.IsVectorsEqualAnySide(plane.Normal);
        }

        /// <summary>
        /// Whether two planar faces may be a V cut at an end: they meet along a straight edge that, seen on the left
        /// plane, runs along the normal of a side plane (the test VCutParserFrontBackHundegger makes).
        /// </summary>
        public static bool IsPossibleVEndCut(BoundingPlanes bp, List<FaceInfo> allFaces, List<FaceInfo> faces)
        {
            if (faces.Count != 2 || !faces.All(x => x.F is PlanarFace))
                return false;
            var edge = FaceInfo.GetConnectionEdge(faces[0], faces[1]);
            if (edge == null || !(edge.AsCurve() is Line))
                return false;
            var curve = ProjectionUtils.CurveProjectionOnPlane(edge.AsCurve(), bp.Left);
            return curve != null && bp.SidePlanes.Any(x => x.Normal.IsVectorsEqualAnySide(curve.GetVectorOfCurve()));
        }
    }
}
