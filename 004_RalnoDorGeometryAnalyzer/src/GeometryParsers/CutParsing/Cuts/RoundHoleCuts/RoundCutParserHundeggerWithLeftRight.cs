/*
 * Recognises cylindrical openings in a beam, including ones entered from the Left or Right
 * positions, and returns one DrillCut per group of cylindrical faces sharing origin and size. It
 * follows the same route as the general round-cut parser: type check, perpendicular check, center
 * on the entry plane, cross measurements and depth probe. Unlike that parser, it loops over face
 * groups and adds a second depth estimate for blind holes, taken from how far the cylinder faces
 * reach. Left and Right entries measure from the FenceOpSide and TopSide planes and get a fixed
 * angle of plus or minus π/2. Any exception stops the loop and returns the cuts already collected.
 */
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;

using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using RalnoDor.Geometry;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts
{
    public class RoundCutParserHundeggerWithLeftRight : ICutParser
    {
        /// <summary>
        /// Because drillCuts is created before the try, cuts added before an exception are still
        /// returned.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beamData, CutInfo cut)
        {
            List<ICut> drillCuts = new List<ICut>();
            try
            {
                // Accepts all six listed positions; any other position returns an empty list.
                if (cut.Position == CutPosition.FenceOpSide ||
                   cut.Position == CutPosition.FenceSide ||
                   cut.Position == CutPosition.TableSide ||
                   cut.Position == CutPosition.TopSide ||
                   cut.Position == CutPosition.Left ||
                   cut.Position == CutPosition.Right
                   )
                {
                    Document doc = beamData.E.Document;

                    // A type settled from the faces is used as is, with the broader round-opening
                    // check only as a fallback. Only RoundOpening continues.
                    CutType rctype = CutInfo.DefinePosibleOpeningCutTypeByFaces(cut);
                    if (rctype == CutType.None)
                    {
                        if (CutsRecognizeUtils.IsPosibleRoundOpening(beamData, cut))
                        {
                            rctype = CutType.RoundOpening;
                        }
                    }
                    if (rctype == CutType.RoundOpening)
                    {

                        //// CutPosition position
                        Plane cutPositionPlane = beamData.BP.GetBoundingPlaneByPosition(cut.Position);
                        // When the cut faces are not perpendicular to the entry plane, no cut is
                        // produced.
                        if (cut.CutFaces.CheckIfFacesArePerpendicularToPositionPlane(cutPositionPlane))
                        {
                            CutPosition oppositeSidePlposition = CutPosition.None;
                            //// Get side plane opposite to position
                            Plane oppositeSidePlane = CutParsingHelperUtils.GetOpositePlane(beamData, cut.Position, ref oppositeSidePlposition);

                            if (oppositeSidePlane != null)
                            {
                                //// Plane to get the distance from the center of the opening trough the axes
                                Plane otherFaceHalfDistancePlane = null;
                                Plane sideAgeHalfDistancePlane = CutParsingHelperUtils.GetPlaneForOpeningCenterDistanceFromSide(beamData, cut.Position, ref otherFaceHalfDistancePlane);
                                // For Left and Right, the helper's planes are replaced by the
                                // FenceOpSide and TopSide bounding planes, so CrossMeas1 and
                                // CrossMeas2 measure from those faces.
                                if (cut.Position == CutPosition.Left || cut.Position == CutPosition.Right)
                                {
                                    sideAgeHalfDistancePlane = beamData.BP.GetBoundingPlaneByPosition(CutPosition.FenceOpSide);
                                    otherFaceHalfDistancePlane = beamData.BP.GetBoundingPlaneByPosition(CutPosition.TopSide);
                                }


                                if (sideAgeHalfDistancePlane != null)
                                {
                                    // Cylindrical faces with the same origin and size are grouped,
                                    // so a hole split into several faces gives one cut. Each
                                    // group's first face supplies the axis and radius.
                                    List<List<FaceInfo>> cfList = FaceInfo.GroupCylindricalFacesByOriginAndSize(cut.CutFaces);
                                    foreach (List<FaceInfo> cf in cfList)
                                    {
                                        CylindricalFace cylindricalFace = cf[0].F as CylindricalFace;
                                        XYZ conterLinePosition = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineUnbound(cylindricalFace.Origin, cylindricalFace.Axis), cutPositionPlane, true);

                                        // A group whose axis yields no point on the entry plane is
                                        // skipped, and the loop continues with the next group.
                                        if (conterLinePosition != null)

                                        {

                                            conterLinePosition = ProjectionUtils.PointProjectionOnPlane(cutPositionPlane, conterLinePosition);


                                            XYZ xSideAPosition = ProjectionUtils.PointProjectionOnPlane(sideAgeHalfDistancePlane, conterLinePosition);
                                            XYZ xSideBPosition = ProjectionUtils.PointProjectionOnPlane(otherFaceHalfDistancePlane,
                                                                                                         conterLinePosition);
                                            if (xSideAPosition != null)
                                            {

                                                // insertionPoint2 is the center dropped
                                                // perpendicularly onto the unbound beam location
                                                // line. A null result skips this group.
                                                XYZ insertionPoint2 =
                                                        ProjectionUtils.GetPointProjectedWith90Deg(LineUtils.MakeLineUnbound(beamData.LC_by_Solids as Line), conterLinePosition);
                                                if (insertionPoint2 != null)
                                                {
                                                    // A 1000-unit segment from the center along the
                                                    // inward normal probes for a bottom. Depth starts as
                                                    // the distance to the opposite side plane.
                                                    XYZ conterLinePositionOfOpositePlane = conterLinePosition + (cutPositionPlane.Normal.Negate()) * 1000;
                                                    Line lineToOppositePlane = LineUtils.NewLine(conterLinePosition, conterLinePositionOfOpositePlane, true);
                                                    XYZ depthPoint = ProjectionUtils.PointProjectionOnPlane(oppositeSidePlane, conterLinePosition);
                                                    double depth = conterLinePosition.DistanceTo(depthPoint);
                                                    bool isDepthValid = true;
                                                    // Only faces in the current group are probed, so
                                                    // another hole's faces cannot shorten this hole's
                                                    // depth. The first single-point hit sets depth and
                                                    // turns isDepthValid false.
                                                    foreach (FaceInfo cyllFace in cf)
                                                    {
                                                        try
                                                        {
                                                            List<XYZ> IntersectionSideA = IntersectionUtils.FindIntersectionMethod(lineToOppositePlane, cyllFace.F);
                                                            if (!IntersectionSideA.IsNullOrEmptyIList()
                                                               && IntersectionSideA.Count == 1)
                                                            {
                                                                depthPoint = IntersectionSideA[0];
                                                                depth = conterLinePosition.DistanceTo(IntersectionSideA[0]);
                                                                isDepthValid = false;
                                                                break;
                                                            }
                                                        }
                                                        catch { }

                                                    }

                                                    // A blind hole has no wall across its axis, so its
                                                    // depth is taken from how far the cylinder reaches.
                                                    if (isDepthValid)
                                                    {
                                                        try
                                                        {
                                                            XYZ inward = cutPositionPlane.Normal.Negate();
                                                            double reach = 0;
                                                            foreach (FaceInfo cyllFace in cf)
                                                            {
                                                                // The four corners of each face's UV bounding box
                                                                // are evaluated, and the largest offset from the
                                                                // center along the inward normal becomes reach.
                                                                // Because reach starts at zero, points lying only on
                                                                // the entry side leave it zero.
                                                                BoundingBoxUV uvBox = cyllFace.F.GetBoundingBox();
                                                                foreach (UV uv in new[] { uvBox.Min, uvBox.Max, new UV(uvBox.Min.U, uvBox.Max.V), new UV(uvBox.Max.U, uvBox.Min.V) })
                                                                {
                                                                    reach = Math.Max(reach, (cyllFace.F.Evaluate(uv) - conterLinePosition).DotProduct(inward));
                                                                }
                                                            }
                                                            // Example: with a distance of 0.8 to the opposite
                                                            // side and a reach of 0.3, depth becomes 0.3 and the
                                                            // point moves 0.3 inward, making a RoundHole. A
                                                            // reach within ShortCurveTolerance of 0.8 keeps the
                                                            // cut a through opening.
                                                            if (reach > 0 && reach < depth - doc.Application.ShortCurveTolerance)
                                                            {
                                                                depth = reach;
                                                                depthPoint = conterLinePosition + inward * reach;
                                                                isDepthValid = false;
                                                            }
                                                        }
                                                        catch { }
                                                    }

                                                    DrillCut drillCut = new DrillCut() { CutData = cut };
                                                   
                                                    // Left entries get an Angle of π/2 and Right entries
                                                    // −π/2; other positions leave Angle unassigned here.
                                                    if (cut.Position == CutPosition.Left)
                                                    {
                                                        drillCut.Angle = Math.PI / 2;  
                                                    }
                                                    if (cut.Position == CutPosition.Right)
                                                    {
                                                        drillCut.Angle = -Math.PI / 2;
                                                    }
                                                    drillCut.Type = rctype;
                                                    drillCut.InsertionPoint = insertionPoint2;
                                                    // Computed from insertionPoint2 on the location line
                                                    // before InsertionPoint is replaced by the center on
                                                    // the entry plane.
                                                    drillCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(drillCut.InsertionPoint, beamData.BP.StartPlaneForDistance);
                                                    drillCut.CutPositionPlane = cutPositionPlane;
                                                    drillCut.crossMeasPlane1 = sideAgeHalfDistancePlane;
                                                    drillCut.crossMeasPlane2 = otherFaceHalfDistancePlane;
                                                    drillCut.CrossMeas1 = conterLinePosition.DistanceTo(xSideAPosition);
                                                    // CrossMeas2 is measured only for Left and Right,
                                                    // against the TopSide plane; other positions store
                                                    // zero.
                                                    drillCut.CrossMeas2 = cut.Position == CutPosition.Left || cut.Position == CutPosition.Right ? conterLinePosition.DistanceTo(xSideBPosition) : 0; ;
                                                    drillCut.Depth = depth;
                                                    drillCut.InsertionPoint = conterLinePosition;
                                                    drillCut.DepthPoint = depthPoint;
                                                    if (!isDepthValid)
                                                    {
                                                        drillCut.Type = CutType.RoundHole;
                                                    }
                                                    // The radius vector's length is the cylinder radius.
                                                    // For example, a length of 0.05 gives Radius 0.05
                                                    // and Diameter 0.1.
                                                    XYZ radius = (cf[0].F as CylindricalFace).get_Radius(0);
                                                    drillCut.Radius = conterLinePosition.DistanceTo(conterLinePosition + radius);
                                                    drillCut.Diameter = drillCut.Radius * 2;

                                                    // Each group that passes every check adds one cut. A
                                                    // group that fails a check is skipped without
                                                    // stopping the others.
                                                    drillCuts.Add(drillCut);
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch { }
            // Holds every cut collected before the loop finished or an exception stopped it, and
            // is empty when none qualified.
            return drillCuts;
        }
    }
}
