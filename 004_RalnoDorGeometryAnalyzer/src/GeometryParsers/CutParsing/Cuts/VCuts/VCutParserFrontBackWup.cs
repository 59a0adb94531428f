/*
 * Builds one VCutOperation for a two-face planar V cut, filling both reference sides, two start
 * distances, cross measures, center distances, angles and bevels, or returns an empty list. It
 * applies the same planar-face, straight-edge and side-parallel checks as the BTLX parser. It then
 * folds the detected side onto FenceSide or TopSide, takes the planes left and right of that
 * reference plane, and orders the faces into front and back. Intersections of the face planes with
 * the reference and side planes give the bevel and start-distance points. The unbounded edge,
 * crossing the reference and opposite planes, gives the angles.
 */
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.VCuts
{
    public class VCutParserFrontBackWup : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // Exactly two planar faces are required, because the front and back faces are read
                // as faces[0] and faces[1].
                if (cut.CutFaces.All(f => f.F is PlanarFace) && cut.CutFaces.Count == 2)
                {
                    var line = FaceInfo.GetConnectionEdge(cut.CutFaces[0], cut.CutFaces[1]);
                    if (line != null && line.AsCurve() is Line)
                    {
                        var projected = ProjectionUtils.CurveProjectionOnPlane(line.AsCurve(), beamM.BP.Left);

                        if (projected != null && beamM.BP.SidePlanes.Any(x => x.Normal.IsVectorsEqualAnySide(projected.GetVectorOfCurve())))
                        {
                            var vector = projected.GetVectorOfCurve();
                            var pos = CutPosition.None;

                            #region Refplane

                            #region Reference Plane

                            // pos comes back as the bounding side whose normal matches the edge
                            // direction; None rejects the cut.
                            var referencePlane = beamM.BP.FindPlaneByNormal(vector, ref pos);
                            if (referencePlane != null && pos != CutPosition.None)
                            {
                                // FenceOpSide is folded onto FenceSide and TableSide onto TopSide,
                                // and referencePlane is fetched again for the folded side. A cut
                                // found on either of those opposite sides is therefore measured
                                // from FenceSide or TopSide.
                                if (pos == CutPosition.FenceOpSide)
                                {
                                    pos = CutPosition.FenceSide;
                                }
                                else if (pos == CutPosition.TableSide)
                                {
                                    pos = CutPosition.TopSide;
                                }

                                referencePlane = beamM.BP.GetBoundingPlaneByPosition(pos);

                                Plane leftPlane = null;
                                Plane rightPlane = null;
                                // The planes left and right of the reference plane bound the cut
                                // across the beam; if either is missing, the cut is rejected.
                                beamM.BP.FindLeftRightSidePlanesForCutPossition(referencePlane, out leftPlane, out rightPlane);

                                if (leftPlane != null && rightPlane != null)
                                {
                                    // The positions of these two planes become ReferenceSide1 and
                                    // ReferenceSide2.
                                    var sideOfCutRef1 = beamM.BP.FindPositionByNormal(leftPlane.Normal);
                                    var sideOfCutRef2 = beamM.BP.FindPositionByNormal(rightPlane.Normal);

                                    // Orders the faces by center along rightPlane's normal,
                                    // starting at leftPlane's origin; the first is used as the
                                    // front face and the second as the back face.
                                    var faces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect
                                    (cut.CutFaces,
                                    leftPlane.Origin,
                                    rightPlane.Normal);
                                    var frontFacePlaneInfo = faces[0];
                                    var backFacePlaneInfo = faces[1];

                                    //===================================================================
                                    // CutCenterDistanceFromLeftSide

                                    var cutCorner = line.AsCurve().GetMiddlePointOfCurve();

                                    // Perpendicular distances from the edge midpoint to the left
                                    // and right planes; with parallel planes 0.3 apart and the
                                    // midpoint 0.1 from the left, these are 0.1 and 0.2.
                                    var CutCenterDistanceFromLeftSide = cutCorner.DistanceTo(ProjectionUtils.PointProjectionOnPlane(leftPlane, cutCorner));
                                    var CutCenterDistanceFromRightSide = cutCorner.DistanceTo(ProjectionUtils.PointProjectionOnPlane(rightPlane, cutCorner));

                                    //===================================================================
                                    // CrossMeas1 and 2

                                    var CrossMeas1 = 0.0;
                                    // CrossMeas1 stays zero and CrossMeas2 is the measured gap
                                    // between the left and right planes.
                                    var CrossMeas2 = leftPlane.GetDistanceBetweenPlanes(rightPlane);

                                    //===================================================================
                                    // DistanceFromStart

                                    var leftFaceLine = IntersectionUtils.PlanePlaneIntersection(leftPlane, frontFacePlaneInfo.P);
                                    // The front face is crossed with leftPlane and the back face
                                    // with rightPlane, and each face is also crossed with the
                                    // reference plane. Each pair of lines meets at the corner used
                                    // for that face's start distance.
                                    var rightFaceLine = IntersectionUtils.PlanePlaneIntersection(rightPlane, backFacePlaneInfo.P);

                                    var refLeftLine = IntersectionUtils.PlanePlaneIntersection(referencePlane, frontFacePlaneInfo.P);
                                    var refrRightLine = IntersectionUtils.PlanePlaneIntersection(referencePlane, backFacePlaneInfo.P);

                                    // Crossing the front face's reference line with both side
                                    // planes gives two points that span that face across the beam;
                                    // the back face gives a second pair the same way.
                                    var intsPoint1 = refLeftLine.CurvePlaneIntersection(rightPlane, true);
                                    var intsPoint2 = refLeftLine.CurvePlaneIntersection(leftPlane, true);

                                    var intsPoint3 = refrRightLine.CurvePlaneIntersection(leftPlane, true);
                                    var intsPoint4 = refrRightLine.CurvePlaneIntersection(rightPlane, true);

                                    //===================================================================
                                    // Bevel1 and 2

                                    var BevelPlane = beamM.BP.FindPlaneByNormal(referencePlane.Normal.Negate(), false);

                                    // BevelPlane is the side opposite the reference plane, found
                                    // by the negated normal. Each bevel is measured on it between
                                    // a face's span vector and a side-plane normal: the front face
                                    // against leftPlane and the back face against rightPlane.
                                    var bevel1 = AngleUtils.GetAngleOnPlane(intsPoint1.GetVector(intsPoint2), leftPlane.Normal, BevelPlane.Normal);
                                    var bevel2 = AngleUtils.GetAngleOnPlane(rightPlane.Normal, intsPoint3.GetVector(intsPoint4), BevelPlane.Normal);

                                    //===================================================================
                                    // Angle1 and Angle2

                                    var distanceFromStart1 = CutParsingHelperUtils.DistanceFromStart
                                    (IntersectionUtils.GetLinesIntersectionPoint(leftFaceLine, refLeftLine),
                                    beamM.BP.StartPlaneForDistance);

                                    // The second start distance comes from the back face's corner
                                    // on rightPlane, so the two distances can differ.
                                    var distanceFromStart2 = CutParsingHelperUtils.DistanceFromStart
                                    (IntersectionUtils.GetLinesIntersectionPoint(rightFaceLine, refrRightLine),
                                    beamM.BP.StartPlaneForDistance);

                                    var cutLine = (line.AsCurve() as Line);
                                    // Unbounding the edge lets it reach the reference plane and
                                    // BevelPlane even where the face edge stops short of them.
                                    cutLine.MakeUnbound();

                                    var int1 = cutLine.CurvePlaneIntersection(referencePlane, true);
                                    var int2 = cutLine.CurvePlaneIntersection(BevelPlane, true);

                                    // topCutVector runs along the cut from the reference plane to
                                    // the opposite plane.
                                    var topCutVector = int1.GetVector(int2);

                                    // angleX1 is measured on rightPlane from the beam's left
                                    // normal to the cut vector; Angle1 is its supplement and
                                    // Angle2 the angle itself, so 1.0 rad gives Angle1 ≈ 2.14 and
                                    // Angle2 = 1.0.
                                    var angleX1 = AngleUtils.GetAngleOnPlane(beamM.BP.Left.Normal, topCutVector, rightPlane.Normal);
                                    var angle1 = Math.PI - angleX1;
                                    var angle2 = angleX1;

                                    var res = new VCutOperation(cut)
                                    {
                                        DistanceFromStart1 = distanceFromStart1,
                                        DistanceFromStart2 = distanceFromStart2,
                                        Angle1 = angle1,
                                        Angle2 = angle2,
                                        Bevel1 = bevel1,
                                        Bevel2 = bevel2,
                                        CrossMeas1 = CrossMeas1,
                                        CrossMeas2 = CrossMeas2,
                                        CutCenterDistanceFromLeftSide = CutCenterDistanceFromLeftSide,
                                        CutCenterDistanceFromRightSide = CutCenterDistanceFromRightSide,
                                        ReferenceSide1 = sideOfCutRef1,
                                        ReferenceSide2 = sideOfCutRef2,
                                        Type = CutType.VCut
                                    };
                                    return new List<ICut>() { res };
                                }
                            }

                            #endregion Reference Plane

                            #endregion Refplane
                        }
                    }
                }
            }
            catch
            { }
            // Reached when any check fails or when an exception was caught above.
            return new List<ICut>();
        }
    }
}
