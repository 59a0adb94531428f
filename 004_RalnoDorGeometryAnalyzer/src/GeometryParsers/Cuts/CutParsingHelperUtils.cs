#region References

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;

#endregion

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    /// <summary>
    /// Measures the cut parsers share.
    /// </summary>
    public static class CutParsingHelperUtils
    {
        /// <summary>
        /// The distance of a cut's point from the plane distances along the element start at
        /// (its BP.StartPlaneForDistance).
        /// </summary>
        public static double DistanceFromStart(this XYZ point, Plane startPlane)
        {
            return startPlane.DistanceTo(point);
        }

        /// <summary>
        /// How deep the faces reach below the plane: the distance of their edges' point furthest from it, which is
        /// handed back.
        /// </summary>
        public static double CalculateDepth(List<FaceInfo> faces, Plane plane, out XYZ deepestPoint)
        {
            deepestPoint = FaceInfo.CollectAllCutFacesPoints(faces).OrderByDescending(x => plane.DistanceTo(x)).First();
            return plane.DistanceTo(deepestPoint);
        }

        /// <summary>
        /// The cut's length along the element's location line: how far its faces' points spread along it.
        /// </summary>
        public static double CalculateCutLenghtByLocationLine(IParsedElement element, RectangularCut cut)
        {
            var along = FaceInfo.CollectAllCutFacesPoints(cut.CutData.CutFaces).Select(x => x.DotProduct(element.LoctionLineDirection())).ToList();
            return along.Max() - along.Min();
        }

        /// <summary>
        /// Whether each face stands at right angles to the plane (a planar face across it, a cylinder about an axis
        /// along its normal) or lies parallel to it (a bottom).
        /// </summary>
        public static bool CheckIfFacesArePerpendicularToPositionPlane(this List<FaceInfo> faces, Plane plane)
        {
            return faces.All(x => x.F is CylindricalFace cylinder
                ? cylinder.Axis.IsVectorsEqualAnySide(plane.Normal)
                : x.N.IsVectorsEqualAnySide(plane.Normal) || System.Math.Abs(x.N.DotProduct(plane.Normal)) < CurveUtils.Tolerance);
        }

        /// <summary>
        /// The faces grouped by their normals: equal and opposite normals together (a hole's facing walls), with
        /// sameSideOnly equal ones only.
        /// </summary>
        public static List<List<FaceInfo>> GroupFacesByNormalsList(this List<FaceInfo> faces, bool sameSideOnly)
        {
            var groups = new List<List<FaceInfo>>();
            foreach (var face in faces)
            {
                var group = groups.Find(g => sameSideOnly ? g[0].N.IsAlmostEqualTo(face.N) : g[0].N.IsVectorsEqualAnySide(face.N));
                if (group == null)
                    groups.Add(new List<FaceInfo>() { face });
                else
                    group.Add(face);
            }
            return groups;
        }

        /// <summary>
        /// The faces that hold any of the edges, tested by CheckIfFacesArePerpendicularToPositionPlane.
        /// </summary>
        public static bool CheckIfFacesOfEdgesArePerpendicularToPositionPlane(List<Edge> edges, List<FaceInfo> faces, Plane plane)
        {
            return faces.FindAll(x => edges.Any(e => x.IsOnAyEdgeCurve(e.AsCurve()))).CheckIfFacesArePerpendicularToPositionPlane(plane);
        }

        /// <summary>
        /// The plane across the element from the position, with its position.
        /// </summary>
        public static Plane GetOpositePlane(IParsedElement element, CutPosition position, ref CutPosition opositePosition)
        {
            opositePosition = CutInfo.GetOpositePosition(position);
            return element.BP.GetBoundingPlaneByPosition(opositePosition);
        }

        /// <summary>
        /// The planes an opening's centre is measured from across the position side: the side plane on its right (the
        /// reference side) is returned, the one on its left is handed back in otherPlane.
        /// </summary>
        public static Plane GetPlaneForOpeningCenterDistanceFromSide(IParsedElement element, CutPosition position, ref Plane otherPlane)
        {
            Plane rightPlane = null;
            element.BP.FindLeftRightSidePlanesForCutPossition(position, ref otherPlane, ref rightPlane);
            return rightPlane;
        }

        /// <summary>
        /// The plane a lap cut's distances are measured from across the position side: the side plane on its right,
        /// as for an opening (GetPlaneForOpeningCenterDistanceFromSide), with its position.
        /// </summary>
        public static Plane GetPlaneForLapCutForDistanceCalculation(IParsedElement element, CutPosition position, ref CutPosition lapPosition)
        {
            Plane leftPlane = null;
            var plane = GetPlaneForOpeningCenterDistanceFromSide(element, position, ref leftPlane);
            if (plane != null)
                lapPosition = element.BP.FindPositionByNormal(plane.Normal);
            return plane;
        }

        /// <summary>
        /// The side planes left and right of the position side: see BoundingPlanes.FindLeftRightSidePlanesForCutPossition.
        /// </summary>
        public static void GetCutSidePlanes(CutPosition position, BoundingPlanes bp, ref Plane leftPlane, ref Plane rightPlane)
        {
            bp.FindLeftRightSidePlanesForCutPossition(position, ref leftPlane, ref rightPlane);
        }

        /// <summary>
        /// The edges of the faces that lie on the bounding faces of the position side (where the cut opens onto it).
        /// </summary>
        public static List<Edge> FindEdgesOnBoundigFacesByPosition(BoundingFaces bf, CutPosition position, List<FaceInfo> faces)
        {
            return bf.BySide().TryGetValue(position, out var sideFaces) ? sideFaces.SelectMany(x => x.ExtractEagesOnFace(faces)).ToList() : new List<Edge>();
        }

        /// <summary>
        /// Of the curves meeting at a corner of an outline, the longer is the length curve and the other the width;
        /// where only one meets there, the width is the outline's curve joined to it at its other end.
        /// </summary>
        public static void GetWHCurves(List<Curve> cornerCurves, List<Curve> outline, ref Curve lengthCurve, ref Curve widthCurve)
        {
            var curves = cornerCurves.OrderByDescending(x => x.ApproximateLength).ToList();
            var length = curves.FirstOrDefault();
            lengthCurve = length;
            widthCurve = curves.Count > 1 ? curves[1] : outline.Find(x => length != null && x != length && x.AreConnected(length));
        }

        /// <summary>
        /// Where a cut from the point on its position plane ends going in: the first planar cut face parallel to the
        /// position plane that the line into the element meets (a bottom), else the point on the depth plane, where
        /// throughEnded is set to show the cut goes through.
        /// </summary>
        public static XYZ CalculateDepthPoint(XYZ point, Plane positionPlane, Plane depthPlane, List<FaceInfo> faces, ref bool throughEnded)
        {
            var onDepthPlane = depthPlane.PointProjectionOnPlane(point);
            var line = LineUtils.NewLineBound(point, onDepthPlane);
            foreach (var face in faces.Where(x => x.F is PlanarFace && x.N.IsVectorsEqualAnySide(positionPlane.Normal)))
            {
                var hits = IntersectionUtils.GetIntersections(line, face.F);
                if (hits.Count == 1)
                    return hits[0];
            }
            throughEnded = true;
            return onDepthPlane;
        }
    }
}
