/*
 * Builds a drill (round hole) cut record from a cylindrical cut face on a parsed beam. Calculate
 * first checks the cut type and side. It takes the cylinder's axis and origin and intersects the
 * axis with the bounding plane of that side to get the entry point. Depth, cross measures, angle,
 * bevel and radius are then derived from that point. If exactly one arc-edged beam face is joined
 * to every cut face, that face's normal, centre and nearest side plane replace the axis data and
 * may change cut.Position. A failed check or a thrown exception yields an empty list, and success
 * yields a one-element list.
 */
using RalnoDor.Geometry;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using System;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.Utilities;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of calls.
    /// </summary>
    public class DrillCutByCylindricalFacesInfoParser : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // Only RoundHole cuts on one of the six listed sides are handled; other types, or
                // positions such as None, fall through to the empty list.
                if (cut.Type == CutType.RoundHole)
                {
                    if (cut.Position == CutPosition.FenceOpSide || cut.Position == CutPosition.FenceSide ||
                        cut.Position == CutPosition.TableSide || cut.Position == CutPosition.TopSide ||
                        cut.Position == CutPosition.Left || cut.Position == CutPosition.Right)
                    {
                        Plane cutPositionPlane = beamM.BP.GetBoundingPlaneByPosition(cut.Position);
                        // On the end sides (Left/Right), a hole whose faces are not perpendicular
                        // to the end plane is rejected at once; on the long sides this check does
                        // not stop the parse.
                        if (!cut.CutFaces.CheckIfFacesArePerpendicularToPositionPlane(cutPositionPlane))
                        {
                            if (cut.Position == CutPosition.Left || cut.Position == CutPosition.Right)
                            {
                                return new List<ICut>();
                            }
                        }

                        Plane crossMeasurePlane1 = null;
                        // Returns the plane for the first cross measure and fills
                        // crossMeasurePlane1 through the ref argument; for end sides both are
                        // replaced just below by the FenceOpSide and TopSide planes.
                        Plane planeForDistanceFromPositionPlane = CutParsingHelperUtils.GetPlaneForOpeningCenterDistanceFromSide(beamM, cut.Position, ref crossMeasurePlane1);

                        if (cut.Position == CutPosition.Left || cut.Position == CutPosition.Right)
                        {
                            planeForDistanceFromPositionPlane = beamM.BP.GetBoundingPlaneByPosition(CutPosition.FenceOpSide);
                            crossMeasurePlane1 = beamM.BP.GetBoundingPlaneByPosition(CutPosition.TopSide);
                        }

                        if (planeForDistanceFromPositionPlane != null)
                        {
                            // The as casts give null for a non-cylindrical first face, which
                            // throws inside the try and ends in the empty list.
                            Autodesk.Revit.DB.XYZ dir = (cut.CutFaces[0].F as CylindricalFace).Axis;
                            Autodesk.Revit.DB.XYZ point = (cut.CutFaces[0].F as CylindricalFace).Origin;

                            // ins is where the unbounded axis line meets the side plane, that is,
                            // the hole's entry point on that side.
                            XYZ ins = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineUnbound(point, dir), cutPositionPlane, true);


                            if (cut.CutFaces.All(fi => fi.F is CylindricalFace))
                            {
                                // Looks for beam faces bounded only by arcs that are joined to
                                // every cut face, such as a circular face closing or entering the
                                // hole.
                                var joinedSideFaces = beamM.Faces.FindAll(f => (f.EdgesAllAsCurves.All(e => e is Arc) && 
                                cut.CutFaces.All(cf => cf.JoinedFaces.Any(jf=>jf.JoinedFace.GUID == f.GUID))));
                                // Only a match of exactly one face is used; zero or several
                                // matches leave the axis-based values unchanged.
                                if (!joinedSideFaces.IsNullOrEmptyIList() && joinedSideFaces.Count == 1)
                                {
                                    Plane sidePlane = beamM.BP.FindSidePlaneBySmallestAngleToDir(joinedSideFaces[0].N, beamM.BP.Right.Normal);
                                    if (sidePlane != null)
                                    {
                                        cutPositionPlane = sidePlane;
                                        // cut.Position is overwritten here, so the Left/Right
                                        // checks below and the CutData stored in the result see
                                        // the side chosen from the joined face.
                                        cut.Position = beamM.BP.FindPositionByNormal(cutPositionPlane.Normal);
                                        dir = joinedSideFaces[0].N;
                                        point = joinedSideFaces[0].C;
                                        ins = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineUnbound(point, dir), cutPositionPlane, true);
                                    }
                                }

                            }



                            if (ins != null)
                            {
                                double depth = ins.DistanceTo(point);
                                // A depth at or below the document's short-curve tolerance is
                                // treated as no hole.
                                if (depth > beamM.E.Document.Application.ShortCurveTolerance)
                                {
                                    Autodesk.Revit.DB.XYZ crossMeasurePoint1 = ProjectionUtils.PointProjectionOnPlane(planeForDistanceFromPositionPlane, ins);
                                    Autodesk.Revit.DB.XYZ crossMeasurePoint2 = ProjectionUtils.PointProjectionOnPlane(crossMeasurePlane1, ins);

                                    if (crossMeasurePoint1 != null)
                                    {
                                        DrillCut cutTypeClass = new DrillCut() { CutData = cut };

                                        // End holes get a fixed angle of +90° for Left and −90°
                                        // for Right; holes on other sides compute angle and bevel
                                        // below.
                                        if(cut.Position == CutPosition.Left)
                                        {
                                            cutTypeClass.Angle = Math.PI / 2;
                                        }
                                        else if(cut.Position == CutPosition.Right)
                                        {
                                            cutTypeClass.Angle = -Math.PI / 2;
                                        }

                                        if(cut.Position != CutPosition.Left && cut.Position != CutPosition.Right)
                                        {
                                            Plane planeSideLeft = null;
                                            Plane planeSideRight = null;
                                            beamM.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, out planeSideLeft, out planeSideRight);
                                            if (planeSideLeft != null && planeSideRight != null)
                                            {
                                                // The axis is projected into the right side plane of
                                                // the cut side and measured around that plane's
                                                // normal, starting from the side normal; a
                                                // zero-length projection leaves Angle at its
                                                // default.
                                                var angleDir = VectorUtils.GetVectorOnPlane(dir, planeSideRight)?.Normalize();
                                                if (angleDir != null && !angleDir.IsTwoPointsEqualByDoubleComparison(XYZ.Zero, 0.0001))
                                                {
                                                    cutTypeClass.Angle = AngleUtils.GetAngleOnPlane(cutPositionPlane.Normal, angleDir, planeSideRight.Normal);
                                                }

                                                // Bevel is found the same way, using the projection
                                                // onto the beam's own Right plane.
                                                var bevelDir = VectorUtils.GetVectorOnPlane(dir, beamM.BP.Right)?.Normalize();
                                                if (bevelDir != null && !bevelDir.IsTwoPointsEqualByDoubleComparison(XYZ.Zero, 0.0001))
                                                {
                                                    cutTypeClass.Bevel = AngleUtils.GetAngleOnPlane(cutPositionPlane.Normal, bevelDir, beamM.BP.Right.Normal);
                                                }
                                            }
                                        }

                                        cutTypeClass.Type = cut.Type;
                                        cutTypeClass.InsertionPoint = ins;
                                        cutTypeClass.DistanceFromStart1 = ins.DistanceFromStart(beamM.BP.StartPlaneForDistance);
                                        cutTypeClass.CutPositionPlane = cutPositionPlane;
                                        cutTypeClass.crossMeasPlane1 = planeForDistanceFromPositionPlane;
                                        cutTypeClass.crossMeasPlane2 = crossMeasurePlane1;
                                        // CrossMeas1 is the distance from the entry point to its
                                        // foot on the first cross-measure plane; for example, a
                                        // point 0.2 from that plane gives 0.2.
                                        cutTypeClass.CrossMeas1 = ins.DistanceTo(crossMeasurePoint1);
                                        // The second cross measure is filled only for end holes;
                                        // long-side holes get 0.
                                        cutTypeClass.CrossMeas2 = (cut.Position == CutPosition.Left || cut.Position == CutPosition.Right) ? ins.DistanceTo(crossMeasurePoint2) : 0;
                                        cutTypeClass.Depth = depth;
                                        cutTypeClass.InsertionPoint = ins;
                                        // DepthPoint is also the entry point, with the depth
                                        // carried separately.
                                        cutTypeClass.DepthPoint = ins;
                                        // Radius comes from the first cut face and Diameter is
                                        // twice it; for example, radius 0.03 gives 0.06.
                                        cutTypeClass.Radius = (cut.CutFaces[0].F as CylindricalFace).GetCylindricalFaceRadius();
                                        cutTypeClass.Diameter = cutTypeClass.Radius * 2;

                                        return new List<ICut>() { cutTypeClass };
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {


            }
            return new List<ICut>();
        }
    }
}
