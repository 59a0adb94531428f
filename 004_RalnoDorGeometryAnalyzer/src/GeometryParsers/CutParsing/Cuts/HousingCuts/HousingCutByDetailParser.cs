/*
 * Builds at most one housing cut from a detail family instance placed on the element, rather than
 * from the element's solid faces. IsHousingElement gates the work. Calculate then reads the
 * detail's connector point and its length, width and normal directions, and maps them through the
 * element's applied transform. It also reads the CNC Length, Depth and Width parameters. Two
 * branches follow, chosen by whether the detail normal is parallel to element.BP.Right, and each
 * builds one HousingCut against planes found on element.BP. A failed check, or any exception, ends
 * with an empty list.
 */
using System;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities.GenericUtils;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts
{
    public class HousingCutByDetailParser : ICutParser
    {
        /// <summary>
        /// Returns zero or one HousingCut. A null cutInfo, a type other than HousingByDetail, a
        /// cutting element that is not a FamilyInstance, or one that fails IsHousingElement falls
        /// through to the final empty list. Any exception is swallowed there as well.
        /// </summary>
        public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
        {
            try
            {
                FamilyInstance detail = cutInfo?.CuttingElement as FamilyInstance;

                // Once this guard passes, every later failed check returns the still-empty cuts
                // list, so callers see the same empty result either way.
                if (cutInfo != null && cutInfo.Type == CutType.HousingByDetail && detail != null && IsHousingElement(detail))
                {
                    int elementID = detail.Id.IntegerValue;

                    List<ICut> cuts = new List<ICut>();

                    // Identity is kept unless the element carries a different applied transform.
                    // The detail's point and vectors below are mapped by that same transform, so
                    // they can be measured against the element's planes.
                    Transform transform = Transform.Identity;
                    if (element.PV.AppliedTransform != Transform.Identity)
                    {
                        transform = element.PV.AppliedTransform;
                    }

                    XYZ point = transform.OfPoint(CutsByDetailsHelperUtils.GetLocationPointByConnector(detail));
                    if (point != null)
                    {
                        XYZ lenghtDir = transform.OfVector(CutsByDetailsHelperUtils.GetDetailLenghtDirection(detail));
                        XYZ widthDir = transform.OfVector(CutsByDetailsHelperUtils.GetDetailWidthDirection(detail));
                        XYZ normal = transform.OfVector(CutsByDetailsHelperUtils.GetDetailNormal(detail));

                        // A zero normal cannot select a face plane, so no cut is built. The test
                        // compares the vector with XYZ.Zero by double comparison.
                        if (normal != null && !PointUtils.IsTwoPointsEqualByDoubleComparison(normal, XYZ.Zero))
                        {
                            // The three sizes are read once and shared by both branches. Only the
                            // second branch also requires each of them to be positive.
                            double cutLenght = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Length"));
                            double cutDepth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Depth"));
                            double cutWidth = ParameterUtilsAc.GetParameterValueAsDoubleNotNullable(cutInfo?.CuttingElement.GetParameter_InstanceOrType("CNC Width"));

                            // First branch: the detail normal is parallel, in either sign, to
                            // element.BP.Right. The cut sits on the plane whose normal is opposite
                            // the length direction. The plane the normal points to is used only
                            // for the angle sign and the bevel.
                            if (normal.AreEqualInAnyDirection(element.BP.Right))
                            {
                                CutPosition topPos = CutPosition.None;
                                Plane topPlane = element.BP.FindPlaneByNormal(lenghtDir.Negate(), out topPos);

                                CutPosition refPos = CutPosition.None;
                                Plane refPlane = element.BP.FindPlaneByNormal(normal, out refPos);

                                if (topPlane != null && topPos != CutPosition.None)
                                {
                                    Plane leftPlane = null;
                                    Plane rightPlane = null;
                                    element.BP.FindLeftRightSidePlanesForCutPossition(topPlane, out leftPlane, out rightPlane);
                                    if (leftPlane != null && rightPlane != null)
                                    {
                                        // The connector point is pushed CNC Depth back along the
                                        // reversed normal. CutDepth and DistanceFromStart1 are
                                        // both measured from this shifted point, while
                                        // InsertionPoint keeps the unshifted one.
                                        XYZ insPointBasePoint = point + normal.Negate() * cutDepth;

                                        HousingCut cut = new HousingCut(cutInfo)
                                        {
                                            Type = CutType.HousingByDetail,
                                            Position = topPos,
                                            CutPositionPlane = topPlane,
                                            LeftSidePlane = leftPlane,
                                            RightSidePlane = rightPlane,
                                            CutWidth = cutWidth,
                                            CutLenght = cutLenght,
                                            CutDepth = insPointBasePoint.DistanceTo(topPlane),
                                            InsertionPoint = point,

                                            DistanceFromStart1 = insPointBasePoint.DistanceTo(element.BP.StartPlaneForDistance),
                                            DistanceFromReferenceSide = point.DistanceTo(rightPlane),

                                            AngleDir = lenghtDir,
                                            Angle = Math.PI / 2,
                                        };
                                        // Angle starts at π/2 and becomes −π/2 when the plane the
                                        // normal points to is Left, so the sign records which way
                                        // the detail faces.
                                        if (refPos == CutPosition.Left) cut.Angle *= -1;

                                        // Bevel is the angle, measured on refPlane, from the
                                        // inward normal of the cut plane to the length direction.
                                        cut.Bevel = topPlane.Normal.Negate().GetAngleOnPlane(lenghtDir, refPlane, true);

                                        // The angle from the Right normal to the length direction
                                        // is measured on leftPlane. Anything above π/2 is shifted
                                        // down by a full turn, so 3π/4 becomes −5π/4, while π/2
                                        // itself is kept.
                                        double rotationAngle = element.BP.Right.Normal.GetAngleOnPlane(lenghtDir, leftPlane.Normal);
                                        if (rotationAngle > Math.PI / 2)
                                        {
                                            rotationAngle -= Math.PI * 2;
                                        }
                                        cut.RotationAngle = rotationAngle;

                                        cuts.Add(cut);
                                    }
                                }
                            }
                            else
                            {
                                // Second branch: the reference side is the side plane found by
                                // smallest angle to the detail normal, with element.BP.Right's
                                // normal as the extra argument.
                                Plane refPlane = element.BP.FindSidePlaneBySmallestAngleToDir(normal, element.BP.Right.Normal);
                                if (normal.AreEqualInAnyDirection(element.BP.Right))
                                {
                                    refPlane = element.BP.FindSidePlaneBySmallestAngleToDir(transform.OfVector(detail.FacingOrientation), element.BP.Right.Normal);
                                    point += transform.OfVector(detail.FacingOrientation) * (cutLenght / 2);
                                    cutLenght.Swap(ref cutDepth);

                                    lenghtDir = normal;
                                }
                                if (refPlane != null)
                                {
                                    // The cut position comes from the reference plane's normal. A
                                    // normal that maps to no position skips the cut.
                                    CutPosition refPos = element.BP.FindPositionByNormal(refPlane.Normal);
                                    if (refPos != CutPosition.None)
                                    {
                                        Plane leftPlane = null;
                                        Plane rightPlane = null;

                                        element.BP.FindLeftRightSidePlanesForCutPossition(refPlane, out leftPlane, out rightPlane);
                                        // Besides both side planes, all three CNC sizes must be
                                        // positive, so a zero Depth, Width or Length yields no
                                        // cut.
                                        if (leftPlane != null && rightPlane != null && cutDepth > 0 && cutWidth > 0 && cutLenght > 0)
                                        {
                                            // CutDepth adds CNC Depth to the distance from the
                                            // point to refPlane, measured along the normal. For
                                            // example, a depth of 0.1 and a measured 0.02 give
                                            // 0.12. DistanceFromReferenceSide is the gap between
                                            // the point and its own projection on rightPlane.
                                            HousingCut cut = new HousingCut(cutInfo)
                                            {
                                                Type = CutType.HousingByDetail,
                                                Position = refPos,
                                                CutWidth = cutWidth,
                                                CutLenght = cutLenght,
                                                CutDepth = cutDepth + point.DistanceTo(refPlane, normal),
                                                CutPositionPlane = refPlane,
                                                LeftSidePlane = leftPlane,
                                                RightSidePlane = rightPlane,
                                                InsertionPoint = point,

                                                DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(point, element.BP.StartPlaneForDistance),
                                                DistanceFromReferenceSide = point.DistanceTo(rightPlane.PointProjectionOnPlane(point)),
                                                Angle = lenghtDir.GetAngleOnPlane(leftPlane.Normal, refPlane.Normal),
                                                Bevel = 0
                                            };

                                            // Same wrap as the first branch: values above π/2 lose
                                            // 2π.
                                            double rotationAngle = element.BP.Right.Normal.GetAngleOnPlane(lenghtDir, leftPlane.Normal);
                                            if (rotationAngle > Math.PI / 2)
                                            {
                                                rotationAngle -= Math.PI * 2;
                                            }
                                            cut.RotationAngle = rotationAngle;

                                            cuts.Add(cut);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return cuts;
                }
            }
            catch { }

            return new List<ICut>();
        }

        /// <summary>
        /// True only when the detail's command name equals "housing" in any letter case and all
        /// three CNC parameters are found on the instance or its type. A null element gives false,
        /// as does a null name, since ToLower then throws inside the try.
        /// </summary>
        public static bool IsHousingElement(Element e)
        {
            try
            {
                return e != null && CutsByDetailsHelperUtils.GetDetailCommandName(e, true).ToLower() == "housing" &&
                    e.GetParameter_InstanceOrType("CNC Depth") != null &&
                    e.GetParameter_InstanceOrType("CNC Length") != null &&
                    e.GetParameter_InstanceOrType("CNC Width") != null;
            }
            catch { }

            return false;
        }
    }
}
