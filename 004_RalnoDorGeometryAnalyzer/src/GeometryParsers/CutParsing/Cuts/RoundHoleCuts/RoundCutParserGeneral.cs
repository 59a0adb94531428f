/*
 * Recognises a cylindrical opening entered from the FenceOpSide, FenceSide, TableSide or TopSide
 * position and describes it as a single DrillCut. Calculate first settles the opening type from
 * the cut faces, falling back to CutsRecognizeUtils, and then requires the faces to be
 * perpendicular to the entry side's plane. The first cylindrical face's axis meets that plane at
 * the hole center. That center is measured against half-distance planes for the cross positions,
 * against the opposite side or a crossed face for depth, and against the beam location line for
 * distance from start. Any failed step or exception returns an empty list.
 */
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;

using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts
{
    public class RoundCutParserGeneral : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamData, CutInfo cut)
        {
            try
            {
                // Left and Right positions are not handled here and return an empty list.
                if (cut.Position == CutPosition.FenceOpSide ||
                   cut.Position == CutPosition.FenceSide ||
                   cut.Position == CutPosition.TableSide ||
                   cut.Position == CutPosition.TopSide)
                {
                    // A type settled from the faces is used as is; only when it is None does the
                    // broader round-opening check run. Types other than RoundOpening produce no
                    // cut.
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
                                // Returns the plane used for CrossMeas1 and supplies the plane
                                // used for CrossMeas2 through the ref argument.
                                Plane sideAgeHalfDistancePlane = CutParsingHelperUtils.GetPlaneForOpeningCenterDistanceFromSide(beamData, cut.Position, ref otherFaceHalfDistancePlane);

                                if (sideAgeHalfDistancePlane != null)
                                {
                                    // The first cylindrical face among the cut faces supplies both
                                    // axis and radius. Its unbound axis line meets the entry plane
                                    // at the hole center, which is then projected onto that plane
                                    // so it lies exactly on it.
                                    CylindricalFace cylindricalFace = cut.CutFaces.Find(cf => cf.F is CylindricalFace).F as CylindricalFace;
                                    XYZ conterLinePosition = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineUnbound(cylindricalFace.Origin, cylindricalFace.Axis), cutPositionPlane, true);
                                    if (conterLinePosition != null)
                                    {
                                        conterLinePosition = ProjectionUtils.PointProjectionOnPlane(cutPositionPlane, conterLinePosition);

                                        XYZ sideAPosition = ProjectionUtils.PointProjectionOnPlane(sideAgeHalfDistancePlane, conterLinePosition);
                                        XYZ sideBPosition = ProjectionUtils.PointProjectionOnPlane(otherFaceHalfDistancePlane, conterLinePosition);
                                        if (sideAPosition != null)
                                        {

                                            // insertionPoint2 is the center dropped
                                            // perpendicularly onto the unbound beam location line.
                                            // A null result ends the parse.
                                            XYZ insertionPoint2 =
                                                    ProjectionUtils.GetPointProjectedWith90Deg(LineUtils.MakeLineUnbound(beamData.LC_by_Solids as Line), conterLinePosition);
                                            if (insertionPoint2 != null)
                                            {
                                                // A bound segment running 1000 units from the center
                                                // along the inward normal probes for a hole bottom.
                                                // Depth starts as the full distance to the opposite
                                                // side plane, as for a through opening.
                                                XYZ conterLinePositionOfOpositePlane = conterLinePosition + (cutPositionPlane.Normal.Negate()) * 1000;
                                                Line lineToOppositePlane = LineUtils.NewLine(conterLinePosition, conterLinePositionOfOpositePlane, true);
                                                XYZ depthPoint = ProjectionUtils.PointProjectionOnPlane(oppositeSidePlane, conterLinePosition);
                                                double depth = conterLinePosition.DistanceTo(depthPoint);
                                                bool isDepthValid = true;
                                                // The first cut face the probe crosses in exactly
                                                // one point is taken as the bottom: depth shrinks to
                                                // that point and isDepthValid turns false.
                                                // Intersection failures are caught per face, so the
                                                // remaining faces are still tried.
                                                foreach (FaceInfo cyllFace in cut.CutFaces)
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

                                                DrillCut drillCut = new DrillCut() { CutData = cut };
                                                { 

                                                    drillCut.Type = rctype;
                                                    drillCut.InsertionPoint = insertionPoint2;
                                                    // DistanceFromStart1 is computed from
                                                    // insertionPoint2 on the location line before
                                                    // InsertionPoint is replaced by the center on the
                                                    // entry plane. The distance is therefore measured
                                                    // along the axis, while the stored point stays on
                                                    // the face.
                                                    drillCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(drillCut.InsertionPoint, beamData.BP.StartPlaneForDistance);
                                                    drillCut.CutPositionPlane = cutPositionPlane;
                                                    drillCut.crossMeasPlane1 = sideAgeHalfDistancePlane;
                                                    drillCut.crossMeasPlane2 = otherFaceHalfDistancePlane;
                                                    drillCut.CrossMeas1 = conterLinePosition.DistanceTo(sideAPosition);
                                                    drillCut.CrossMeas2 = conterLinePosition.DistanceTo(sideBPosition);
                                                    drillCut.Depth = depth;
                                                    drillCut.InsertionPoint = conterLinePosition;
                                                    drillCut.DepthPoint = depthPoint;
                                                    // isDepthValid being false, meaning a bottom face
                                                    // was crossed, reclassifies the opening as
                                                    // RoundHole.
                                                    if (!isDepthValid)
                                                    {
                                                        drillCut.Type = CutType.RoundHole;
                                                    }
                                                    // get_Radius(0) is a vector whose length is the
                                                    // cylinder radius, so the distance from the center
                                                    // to the center plus that vector yields that length.
                                                    // For example, a vector of length 0.05 gives Radius
                                                    // 0.05 and Diameter 0.1.
                                                    XYZ radius = cylindricalFace.get_Radius(0);
                                                    drillCut.Radius = conterLinePosition.DistanceTo(conterLinePosition + radius);
                                                    drillCut.Diameter = drillCut.Radius * 2;
                                                    // Returns after the first cylindrical face, so one
                                                    // opening is reported even when several cylindrical
                                                    // faces are present.
                                                    return new List<ICut>() { drillCut };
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
            // Any failed check or caught exception ends here with an empty list.
            return new List<ICut>();
        }
    }
}
