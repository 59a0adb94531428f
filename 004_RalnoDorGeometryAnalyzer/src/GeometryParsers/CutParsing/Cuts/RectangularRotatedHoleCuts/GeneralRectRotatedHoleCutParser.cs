/*
 * Recognises a rectangular hole that runs through the beam at a slant and opens onto one of four
 * long sides, and builds one RectHoleCut for it. The cut faces must form two groups, one of which
 * holds a single face. That face decides which beam end the hole leans toward and supplies the
 * slanted wall's plane. The opening outline on the side face gives the width and length curves,
 * and a centre line from that side to the opposite side gives the rotation angle. Every failed
 * test or exception ends in an empty list.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using System;
using System.Linq;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularRotatedHoleCuts
{
    /// <summary>
    /// Parsing rotated rectangular hole cut.
    /// </summary>
    public class GeneralRectRotatedHoleCutParser : ICutParser
    {
        /// <summary>
        /// Set once in the constructor. When true, the faces of the two-face group must pass a
        /// perpendicularity test against the cut position plane, or nothing is returned.
        /// </summary>
        private readonly bool _checkPerpendicularityInRegardsOfPositionPlane;
        /// <param name="checkPerpendicularityInRegardsOfPositionPlane">  If set to true the incoming faces are checkek to confirm that side faces are perpendicular to the position axis. </param>
        public GeneralRectRotatedHoleCutParser(bool checkPerpendicularityInRegardsOfPositionPlane)
        {
            _checkPerpendicularityInRegardsOfPositionPlane = checkPerpendicularityInRegardsOfPositionPlane;
        }
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // Only holes entering through one of these four sides are handled; any other
                // position returns an empty list.
                if (cut.Position == CutPosition.FenceOpSide
                    || cut.Position == CutPosition.FenceSide
                    || cut.Position == CutPosition.TableSide
                    || cut.Position == CutPosition.TopSide)
                {
                    List<List<FaceInfo>> groupedFaces = cut.CutFaces.GroupFacesByNormalsList(false);
                    Plane cutPositionPlane = beamM.BP.GetBoundingPlaneByPosition(cut.Position);
                    // Exactly two face groups are required, and one of them must hold a single
                    // face. If no group has one face, Find returns null and the exception from
                    // .Count is caught below, so the result is empty.
                    if (groupedFaces.Count == 2 &&
                        groupedFaces.Find(x => x.Count == 1).Count == 1)
                    {
                        if (_checkPerpendicularityInRegardsOfPositionPlane)
                        {
                            if (!CutParsingHelperUtils.CheckIfFacesArePerpendicularToPositionPlane(
                                    groupedFaces.Find(x => x.Count == 2), cutPositionPlane))
                                return new List<ICut>();
                        }
                        // The opposite face is found by the reversed normal. The far end of the
                        // hole is measured against it, so if it is missing no cut is built.
                        Plane oponentCutPositionPlane = beamM.BP.FindPlaneByNormal(cutPositionPlane.Normal.Negate(), false);
                        if (oponentCutPositionPlane != null)
                        {
                            // These are the edges of the main face that touch the cut faces, as
                            // curves on the cut position plane. They form the opening outline
                            // later stored as OpeningLoopOnPositionPlane.
                            List<Curve> edgesAsCurvesOnCutPlane
                                = RectangularHoleCuts.GeneralRectHoleCutParser.GetEdgesAsCurvesOnCutPositionPlane(
                                    cut.MainFace.ExtractEagesOnFace(cut.CutFaces).AsCurves(), cutPositionPlane);
                            if (!edgesAsCurvesOnCutPlane.IsNullOrEmptyIList())
                            {
                                Plane leftSide = null, rightSide = null;
                                // Both side planes are filled by reference, and if either stays
                                // null the hole is not parsed.
                                beamM.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref leftSide, ref rightSide);
                                if (leftSide != null && rightSide != null)
                                {
                                    List<XYZ> allPoints = edgesAsCurvesOnCutPlane.GetAllPointsOfCurves();
                                    // Sorting the outline points by the Right plane's normal and
                                    // then the left side normal picks a corner regardless of curve
                                    // order. The curves meeting at that corner are then split into
                                    // length and width by GetWHCurves.
                                    allPoints = allPoints.SortPointsByMultipleDirections(beamM.BP.Right.Normal, leftSide.Normal);  
                                    List<Curve> curvesWithEndPoint = edgesAsCurvesOnCutPlane.GetCurvesWithEndPoint(allPoints.FirstOrDefault());
                                    Curve lengthLine = null, widthLine = null;
                                    CutParsingHelperUtils.GetWHCurves(curvesWithEndPoint, edgesAsCurvesOnCutPlane, ref lengthLine, ref widthLine);
                                    if (lengthLine != null && widthLine != null)
                                    {
                                        List<XYZ> endPoint = lengthLine.GetEndPoints();
                                        // The length line is rebuilt from its end points re-sorted
                                        // with the left side normal first, which fixes its
                                        // direction before it is stored as LengthCurve.
                                        endPoint = endPoint.SortPointsByMultipleDirections(leftSide.Normal, beamM.BP.Right.Normal);
                                        lengthLine = LineUtils.NewLineBound(endPoint[0], endPoint[1]);
                                        FaceInfo faceInfo = groupedFaces.Find(x => x.Count == 1)[0];
                                        // A ray 100000 units long is cast from the single face's
                                        // centre along its normal and tested against the Right end
                                        // plane. If it meets that plane the position is Right,
                                        // otherwise Left, and the matching end plane is kept as
                                        // secondPositionPlane.
                                        var cutPos = IntersectionUtils.CurvePlaneIntersection(
                                            LineUtils.NewLineBound(faceInfo.C, faceInfo.C + faceInfo.N * 100000d), beamM.BP.Right, false) != null
                                            ? CutPosition.Right
                                            : CutPosition.Left;
                                        Plane secondPositionPlane = cutPos == CutPosition.Left ? beamM.BP.Left : beamM.BP.Right;
                                        Plane facePlane = faceInfo.P;
                                        XYZ widthCurveMiddlePoint = widthLine.GetMiddlePointOfCurve();
                                        // These lines are where the slanted face meets the cut
                                        // position plane and the opposite plane. Dropping the
                                        // width curve's midpoint perpendicularly onto both gives
                                        // the two ends of a centre line across the beam.
                                        Line firstCutLine = IntersectionUtils.PlanePlaneIntersection(facePlane, cutPositionPlane);
                                        Line secondCutLine = IntersectionUtils.PlanePlaneIntersection(facePlane, oponentCutPositionPlane);
                                        XYZ firstPointOnLine = firstCutLine.GetPointProjectedPerpendicular(widthCurveMiddlePoint);
                                        XYZ secondPointOnLine = secondCutLine.GetPointProjectedPerpendicular(widthCurveMiddlePoint);
                                        Line line = LineUtils.NewLineBound(firstPointOnLine, secondPointOnLine);
                                        XYZ normal = line.Direction;
                                        // The angle of the centre line is taken from the opposite
                                        // plane's normal, measured about the right side normal.
                                        // Values above π are shifted down by 2π: for example, 3π/2
                                        // (about 4.71) becomes -π/2 (about -1.57), and its sign
                                        // picks the branch below.
                                        double angle = AngleUtils.GetAngleOnPlane(line.Direction, oponentCutPositionPlane.Normal,
                                                rightSide.Normal, false, false, false);
                                        if (angle > System.Math.PI)
                                            angle -= System.Math.PI * 2;
                                        XYZ projectionFirst = secondPositionPlane.PointProjectionOnPlane(firstPointOnLine);
                                        XYZ projectionSecond = secondPositionPlane.PointProjectionOnPlane(secondPointOnLine);
                                        // Of the two centre-line ends, the one farther from the
                                        // matching end plane is chosen. Its projection on that end
                                        // plane is moved onto the cut position plane, and a copy
                                        // is dropped onto the opposite plane.
                                        XYZ pointForBeamPlanePositioning = projectionFirst.DistanceTo(firstPointOnLine) >
                                                                       projectionSecond.DistanceTo(secondPointOnLine)
                                           ? projectionFirst
                                           : projectionSecond;
                                        pointForBeamPlanePositioning = cutPositionPlane.PointProjectionOnPlane(pointForBeamPlanePositioning);
                                        XYZ pointOponentPositionPlane = oponentCutPositionPlane.PointProjectionOnPlane(pointForBeamPlanePositioning);
                                        Plane beamPlane = null, beamRotationPlane = null;
                                        // Left with an angle at or above zero mirrors Right with
                                        // an angle below zero. There, the beam plane, parallel to
                                        // the slanted face, passes through the cut-position-plane
                                        // point, and the rotation plane, normal to the centre
                                        // line, passes through a foot on the beam plane's line in
                                        // the opposite plane. In the other cases the beam plane
                                        // passes through the opposite-plane point and the rotation
                                        // plane through the centre line's far end.
                                        if (cutPos == CutPosition.Left)
                                        {
                                            if (DoubleUtilities.IsMoreOrEqual(angle, 0))
                                            {
                                                beamPlane = PlaneUtils.NewPlane(facePlane.Normal, pointForBeamPlanePositioning);
                                                Line lineInP = IntersectionUtils.PlanePlaneIntersection(oponentCutPositionPlane, beamPlane);
                                                beamRotationPlane = PlaneUtils.NewPlane(normal, lineInP.GetPointProjectedPerpendicular(pointOponentPositionPlane));
                                            }
                                            else if (angle < 0)
                                            {
                                                beamPlane = PlaneUtils.NewPlane(facePlane.Normal, pointOponentPositionPlane);
                                                beamRotationPlane = PlaneUtils.NewPlane(normal, secondPointOnLine);
                                            }
                                        }
                                        else if (cutPos == CutPosition.Right)
                                        {
                                            if (DoubleUtilities.IsMoreOrEqual(angle, 0))
                                            {
                                                beamPlane = PlaneUtils.NewPlane(facePlane.Normal, pointOponentPositionPlane);
                                                beamRotationPlane = PlaneUtils.NewPlane(normal, secondPointOnLine);
                                            }
                                            else if (angle < 0)
                                            {
                                                beamPlane = PlaneUtils.NewPlane(facePlane.Normal, pointForBeamPlanePositioning);
                                                Line lineInP = IntersectionUtils.PlanePlaneIntersection(oponentCutPositionPlane, beamPlane);
                                                beamRotationPlane = PlaneUtils.NewPlane(normal, lineInP.GetPointProjectedPerpendicular(pointOponentPositionPlane));
                                            }
                                        }
                                        // Both planes stay null only when the angle passes neither
                                        // comparison, and then no cut is returned.
                                        if (beamPlane != null && beamRotationPlane != null)
                                        {
                                            // The slanted face and the beam plane each meet the
                                            // rotation plane in a line. The segment between the
                                            // width midpoint's feet on those two lines is the cut
                                            // border: its length becomes CutLenght and its
                                            // midpoint gives the insertion and depth points.
                                            Line beamPlaneAC = IntersectionUtils.PlanePlaneIntersection(facePlane, beamRotationPlane);
                                            Line beamRotationPlaneA = IntersectionUtils.PlanePlaneIntersection(beamPlane, beamRotationPlane);
                                            XYZ beamPlaneACOnWidthCurveMiddle = beamPlaneAC.GetPointProjectedPerpendicular(widthCurveMiddlePoint);
                                            XYZ beamRotationPlaneAOnWidthCurveMiddle = beamRotationPlaneA.GetPointProjectedPerpendicular(widthCurveMiddlePoint);
                                            Line cutBorderLine = LineUtils.NewLineBound(beamPlaneACOnWidthCurveMiddle, beamRotationPlaneAOnWidthCurveMiddle);
                                            XYZ edgeA = cutBorderLine.GetMiddlePointOfCurve();
                                            if (edgeA != null)
                                            {
                                                // The insertion point is the border midpoint pressed
                                                // onto the cut position plane. CutDepth is therefore
                                                // the distance to the unprojected midpoint, and
                                                // DistanceFromReferenceSide is the distance to the
                                                // right side plane.
                                                edgeA = cutPositionPlane.PointProjectionOnPlane(edgeA);
                                                XYZ cutPoint = rightSide.PointProjectionOnPlane(edgeA);
                                                XYZ cutDepthPoint = cutBorderLine.GetMiddlePointOfCurve();
                                                RectHoleCut wup_cut = new RectHoleCut(cut);
                                                wup_cut.OpeningLoopOnPositionPlane = edgesAsCurvesOnCutPlane;
                                                wup_cut.Type = CutType.RectangularHole;
                                                wup_cut.InsertionPoint = edgeA;
                                                wup_cut.DistanceFromStart1 = edgeA.DistanceFromStart(beamM.BP.StartPlaneForDistance);
                                                wup_cut.CutPositionPlane = cutPositionPlane;
                                                wup_cut.LeftSidePlane = leftSide;
                                                wup_cut.RightSidePlane = rightSide;
                                                wup_cut.DistanceFromReferenceSide = edgeA.DistanceTo(cutPoint);
                                                wup_cut.CutDepth = edgeA.DistanceTo(cutDepthPoint);
                                                wup_cut.DepthPoint = cutDepthPoint;
                                                wup_cut.InsertionPoint = edgeA;
                                                wup_cut.CutWidth = widthLine.ApproximateLength;
                                                wup_cut.CutLenght = cutBorderLine.ApproximateLength;
                                                wup_cut.WidthCurve = widthLine;
                                                wup_cut.LengthCurve = lengthLine;
                                                // Rotation keeps the signed angle. EndCutPosition
                                                // and the centre line set next are what the end
                                                // cutout parser uses to extend the length.
                                                wup_cut.Rotation = angle;
                                                wup_cut.EndCutPosition = cutPos;
                                                wup_cut.CenterFaceCenterLineFromCutPosToOposit = line;
                                                return new List<ICut>() { wup_cut };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }
            return new List<ICut>();
        }
    }
}
