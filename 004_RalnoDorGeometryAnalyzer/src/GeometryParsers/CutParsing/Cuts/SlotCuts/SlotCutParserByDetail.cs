/*
 * Turns a slot detail family instance that cuts a beam into a rectangular-hole cut record.
 * Calculate reads the slot width, depth and length from the detail's parameters. It moves the
 * detail's location point into the beam's frame with the element's applied transform and checks
 * that the point lies inside the beam's bounding planes. The cross product of the detail's facing
 * and hand orientations picks the side plane the slot enters from, and the neighbouring side and
 * end planes of that plane supply the reference planes and the angle. IsSlotCutElement is a static
 * test for whether an element is such a slot detail.
 */
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Geometry;
using RalnoDor.ElementUtils;
using RalnoDor.Utilities;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities.Extensions;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SlotCuts
{
    public class SlotCutParserByDetail : ICutParser
    {
        DocumentContainer _docH;
        /// <summary>
        /// When true, the insertion point is shifted back along the facing direction by half the
        /// slot length, moving it from the detail's point to the slot's middle.
        /// </summary>
        bool _moveLpToCenter;
        public SlotCutParserByDetail(DocumentContainer docH, bool moveLpToCenter)
        {
            _docH = docH;
            _moveLpToCenter = moveLpToCenter;
        }
        public List<ICut> Calculate(IParsedElement element, CutInfo cut)
        {
            try
            {
                FamilyInstance detail = cut?.CuttingElement as FamilyInstance;
                if (cut != null && cut.Type == CutType.SlotByDetail && detail != null)
                {
                    // Width, depth and length are read from instance or type parameters;
                    // "##Elevation" is tried first, and "CNC Length" is used instead when it reads
                    // zero.
                    double width = detail.GetParameter_InstanceOrType("Cut Width").GetParameterValueAsDoubleNotNullable();
                    double depth = detail.GetParameter_InstanceOrType("Cut Depth").GetParameterValueAsDoubleNotNullable();
                    double cncLen = detail.GetParameter_InstanceOrType("##Elevation").GetParameterValueAsDoubleNotNullable();
                    if (DoubleUtilities.IsDoublesEqual(cncLen, 0))
                    {
                        cncLen = detail.GetParameter_InstanceOrType("CNC Length").GetParameterValueAsDoubleNotNullable();
                    }

                    // If any of the three values equals zero, no cut is produced.
                    if (!width.IsDoubleEqual(0) && !depth.IsDoubleEqual(0) && !cncLen.IsDoubleEqual(0))
                    {
                        // Without an applied transform the identity is used, so points and vectors
                        // stay as they are.
                        Transform transform = Transform.Identity;
                        if (element.PV.AppliedTransform != Transform.Identity)
                        {
                            transform = element.PV.AppliedTransform;
                        }

                        XYZ cutLocal = transform.OfPoint(detail.GetLocationPointPoint());

                        if (cutLocal != null && element.BP.IsPointInside(cutLocal, true, PlaneUtils.TRESHOLD))
                        {
                            // This is the normal of the plane spanned by the facing and hand
                            // orientations; a zero result, from parallel orientations, ends the
                            // parse.
                            XYZ cncDirection = VectorUtils.GetCrossProduct(transform.OfVector(detail.FacingOrientation), transform.OfVector(detail.HandOrientation));

                            if (cncDirection != null && !cncDirection.IsTwoPointsEqualByDoubleComparison(XYZ.Zero, 0.0001))
                            {
                                XYZ toPositionNormal = cncDirection.Negate();
                                // The negated normal is matched to the beam side plane with the
                                // smallest angle to it; that plane is the slot's entry side and
                                // gives its CutPosition.
                                Plane Fenceplane = element.BP.FindSidePlaneBySmallestAngleToDir(toPositionNormal, element.BP.Right.Normal);

                                if (Fenceplane != null)
                                {
                                    CutPosition cutPositionFence = element.BP.FindPositionByNormal(Fenceplane.Normal);

                                    if (cutPositionFence != CutPosition.None)
                                    {
                                        Plane sideLeft = null;
                                        Plane sideRight = null;
                                        element.BP.FindLeftRightSidePlanesForCutPossition(Fenceplane, out sideLeft, out sideRight);

                                        if (sideLeft != null && sideRight != null)
                                        {
                                            Plane sideA = null;
                                            Plane sideB = null;
                                            // The end planes are found relative to the entry plane
                                            // and its left side plane; sideB's normal is the
                                            // reference for the angle.
                                            element.BP.FindEndSidePlanesForCutPossition(Fenceplane, sideLeft, out sideA, out sideB);

                                            if (sideA != null && sideB != null)
                                            {
                                                XYZ direction = transform.OfVector(detail.FacingOrientation);
                                                if (_moveLpToCenter)
                                                {
                                                    // For example, with cncLen 2 the point moves 1
                                                    // against the facing direction.
                                                    cutLocal = cutLocal + ((direction.Negate() * cncLen) / 2);
                                                }
                                                XYZ cutPoint = cutLocal;
                                                // Angle is measured on the entry plane, from sideB's
                                                // normal to the facing direction.
                                                double angle = sideB.Normal.GetAngleOnPlane(direction, Fenceplane.Normal, false, false, false);
                                                RectHoleCut rc = new RectHoleCut(cut);

                                                rc.Position = cutPositionFence;
                                                rc.Type = CutType.SlotByDetail;
                                                rc.InsertionPoint = cutPoint;
                                                rc.CutPositionPlane = Fenceplane;
                                                rc.LeftSidePlane = sideLeft;
                                                rc.RightSidePlane = sideRight;
                                                rc.DistanceFromStart1 = cutPoint.DistanceFromStart(element.BP.StartPlaneForDistance);
                                                // The reference-side distance is measured to the
                                                // right side plane.
                                                rc.DistanceFromReferenceSide = cutPoint.DistanceTo(rc.RightSidePlane);
                                                rc.CutDepth = depth;
                                                rc.CutWidth = width;
                                                rc.CutLenght = cncLen;
                                                rc.Angle = angle;
                                                rc.AngleDir = direction;
                                                // Rotation and bevel are fixed at 90° for every slot
                                                // this parser produces.
                                                rc.Rotation = Math.PI / 2;
                                                rc.Bevel = Math.PI / 2;
                                                return new List<ICut>() { rc };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {

            }
            return new List<ICut>();
        }

        /// <summary>
        /// Returns true when the element's lowercased detail command name is "slot" and its type
        /// has both "Cut Width" and "Cut Depth" parameters; a null element or an exception gives
        /// false.
        /// </summary>
        public static bool IsSlotCutElement(Element e)
        {
            try
            {
                if (e != null)
                {
                    var cutTypes = new List<string>();
                    cutTypes.Add("slot");
                    return cutTypes.Any(c => c == e.GetDetailCommandName(true).ToLower()) &&
                        ParameterUtilsAc.GetParameter(e.GetElementType(), "Cut Width") != null &&
                        ParameterUtilsAc.GetParameter(e.GetElementType(), "Cut Depth") != null;
                }
            }
            catch
            {

            }
            return false;
        }
    }
}
