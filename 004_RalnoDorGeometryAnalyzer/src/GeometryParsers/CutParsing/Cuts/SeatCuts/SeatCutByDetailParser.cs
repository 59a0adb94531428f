/*
 * Builds at most one SeatCut from a cutting family instance whose detail command name is "lap" and
 * that carries CNC Depth, Length and Width parameters. Calculate first checks the cut type and
 * IsLapElement. It then maps the detail's connector location and its length, width and Z
 * directions through element.PV.AppliedTransform. Next it asks element.BP for the side plane
 * nearest the detail's Z axis and for the two planes that flank it. Depth, dimensions, distances
 * and angles are then filled in from those planes, and any exception yields an empty list instead
 * of propagating.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts
{
    /// <summary>
    /// Has no fields, so one instance can serve any number of Calculate calls.
    /// </summary>
    public class SeatCutByDetailParser : ICutParser
    {
        /// <summary>
        /// Returns an empty list when the gate fails, when any geometric check fails or when
        /// something throws; otherwise the list holds exactly one SeatCut.
        /// </summary>
        public List<ICut> Calculate(BeamParsers.Interfaces.IParsedElement element, CutInfo cutInfo)
        {
            try
            {
                // A null cutInfo, or a cutting element that is not a FamilyInstance, leaves this
                // null and fails the gate below.
                var cutting = cutInfo?.CuttingElement as FamilyInstance;

                if (cutInfo?.Type == CutType.LapByDetail
                    && cutting is not null
                    && IsLapElement(cutting))
                {
                    var result = new List<ICut>();

                    // Every point and vector read from the family below passes through this
                    // transform before it is compared with element.BP's planes.
                    var transform = Transform.Identity;
                    if (element.PV.AppliedTransform != Transform.Identity)
                    {
                        transform = element.PV.AppliedTransform;
                    }

                    var insertionPoint = transform.OfPoint(CutsByDetailsHelperUtils.GetLocationPointByConnector(cutting));

                    // The point may lie inside or on a face within PlaneUtils.TRESHOLD; anywhere
                    // else, the empty result list is returned.
                    if (insertionPoint is not null && element.BP.IsPointInside(insertionPoint, detectOnPlanes: true, tolerance: PlaneUtils.TRESHOLD))//sheck if have right coordinates
                    {
                        var dirLength = transform.OfVector(CutsByDetailsHelperUtils.GetDetailLenghtDirection(cutting));
                        var dirWidth = transform.OfVector(CutsByDetailsHelperUtils.GetDetailWidthDirection(cutting));

                        var tprms = cutting.GetTransform();
                        var centerNormal = transform.OfVector(tprms.BasisZ);
                        // Missing parameters still read as a double; a zero or negative length,
                        // width or depth is rejected at the positivity check further down.
                        var cncLenght = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(cutInfo?.CuttingElement, "CNC Length"));
                        var cncWidth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(cutInfo?.CuttingElement, "CNC Width"));

                        // Picks the side plane whose normal makes the smallest angle with the
                        // detail's transformed Z axis; this plane decides the cut position and the
                        // left and right planes.
                        var topOrBottomSidePlane = element.BP.FindSidePlaneBySmallestAngleToDir(centerNormal, element.BP.Right.Normal);

                        if (topOrBottomSidePlane is not null)
                        {
                            var position = element.BP.FindPositionByNormal(topOrBottomSidePlane.Normal);

                            if (position is not CutPosition.None)
                            {
                                element.BP.FindLeftRightSidePlanesForCutPossition(topOrBottomSidePlane, out var leftSidePlane, out var rightSidePlane);

                                if (leftSidePlane is not null && rightSidePlane is not null)
                                {
                                    // If the insertion point lies on the chosen face (distance 0),
                                    // the depth comes from CNC Depth, and the depth point moves
                                    // along the detail's Z axis. For example, a depth of 0.5
                                    // shifts it 0.5 units along centerNormal. Otherwise the
                                    // measured distance is the depth, and the insertion point
                                    // doubles as the depth point.
                                    var depthPoint = insertionPoint;

                                    var dpth = insertionPoint.DistanceTo(topOrBottomSidePlane);
                                    if (dpth.IsDoublesEqual(0))
                                    {
                                        dpth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(ParameterUtilsAc.GetParameter_InstanceOrType(cutInfo?.CuttingElement, "CNC Depth"));
                                        depthPoint = insertionPoint + centerNormal * dpth;
                                    }

                                    // All three values must be positive; a zero value drops the
                                    // cut silently and leaves the list empty.
                                    if (dpth > 0 && cncWidth > 0 && cncLenght > 0)
                                    {
                                        // DistanceFromReferenceSide is the perpendicular distance
                                        // from the insertion point to rightSidePlane, measured
                                        // through its projection. Bevel is always zero for this
                                        // cut type.
                                        var seatCut = new SeatCut(cutInfo)
                                        {
                                            Type = CutType.LapByDetail,
                                            Position = position,

                                            CutPositionPlane = topOrBottomSidePlane,

                                            LeftSidePlane = leftSidePlane,

                                            RightSidePlane = rightSidePlane,

                                            DepthPoint = depthPoint,

                                            CutWidth = cncWidth,
                                            CutLenght = cncLenght,
                                            CutDepth = dpth,

                                            InsertionPoint = insertionPoint,

                                            DistanceFromStart1 = insertionPoint.DistanceFromStart(element.BP.StartPlaneForDistance),
                                            
                                            DistanceFromReferenceSide = insertionPoint.DistanceTo(rightSidePlane.PointProjectionOnPlane(insertionPoint)),

                                            Angle = AngleUtils.GetAngleOnPlane(dirLength, leftSidePlane.Normal, topOrBottomSidePlane.Normal, false, false, true),

                                            Bevel = 0,

                                            AngleDir = dirLength
                                        };

                                        // Rotation is measured on the left side plane, from
                                        // the beam's Right normal to the detail's length
                                        // direction. Results above a quarter turn are shifted down
                                        // by a full turn, so for example 3π/4 becomes -5π/4.
                                        var ang = AngleUtils.GetAngleOnPlane(element.BP.Right.Normal, dirLength, leftSidePlane.Normal, false, true, false);

                                        if (ang > Math.PI / 2)
                                        {
                                            ang -= (2 * Math.PI);
                                        }

                                        seatCut.RotationAngle = ang;

                                        seatCut.CenterFaceNormal = centerNormal;

                                        // A failure here only leaves CenterFaceCenterWidthCurve
                                        // unset; the seat cut is still added.
                                        try
                                        {
                                            // A line from the insertion point along the width
                                            // direction is intersected with both side planes. If
                                            // neither plane is hit, the length direction is tried
                                            // instead.
                                            Curve curve = insertionPoint.NewLine(dirWidth, false);

                                            var ip3D = curve.CurvePlaneIntersection(leftSidePlane, true);
                                            var ip3D1 = curve.CurvePlaneIntersection(rightSidePlane, true);

                                            if (ip3D is null && ip3D1 is null)
                                            {
                                                curve = insertionPoint.NewLine(dirLength, false);

                                                ip3D = curve.CurvePlaneIntersection(leftSidePlane, true);
                                                ip3D1 = curve.CurvePlaneIntersection(rightSidePlane, true);
                                            }

                                            // The curve is stored only when both planes are hit,
                                            // giving a segment between the two side planes on the
                                            // line through the insertion point.
                                            if (ip3D is not null && ip3D1 is not null)
                                            {
                                                seatCut.CenterFaceCenterWidthCurve = ip3D.NewLine(ip3D1, true);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }

                                        result.Add(seatCut);
                                    }
                                }
                            }
                        }
                    }

                    // Reached with an empty list whenever a geometric check fails, which matches
                    // the outer fallback.
                    return result;
                }
            }
            catch
            {
            }
            // Exceptions from parameter reads, transforms or plane searches all end here as an
            // empty list.
            return [];
        }

        /// <summary>
        /// Show if current family is Lap details
        /// </summary>
        public static bool IsLapElement(Element e)
        {
            // The command name comparison ignores case through ToLower, and a null name throws and
            // falls through to false. All three CNC parameters must exist on the instance or its
            // type, but their values are not checked here.
            try
            {
                if (e is not null)
                {
                    return CutsByDetailsHelperUtils.GetDetailCommandName(e, true).ToLower() == "lap"
                    && ParameterUtilsAc.GetParameter_InstanceOrType(e, "CNC Depth") is not null
                    && ParameterUtilsAc.GetParameter_InstanceOrType(e, "CNC Length") is not null
                    && ParameterUtilsAc.GetParameter_InstanceOrType(e, "CNC Width") is not null;
                }
            }
            catch
            {
            }

            return false;
        }
    }
}
