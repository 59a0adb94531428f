/*
 * Turns a drill family instance attached to a beam into one DrillCut, read from the family's
 * parameters and placed in the beam's coordinate system. Calculate accepts only cut infos of type
 * DrillByDetail whose cutting element passes IsDrillElement. It then finds the beam side the drill
 * enters and measures the hole from that side's neighbouring planes, filling diameter, depth,
 * countersink and angles. ExtractDrillDetailsCuts builds the CutInfo list that Calculate consumes,
 * by filtering a host's subcomponents with the same IsDrillElement test. An exception inside
 * Calculate yields an empty list, and one inside ExtractDrillDetailsCuts yields null.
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
using RalnoDor.Geometry.Extensions;
using RalnoDor.ElementUtils;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts
{
    /// <summary>
    /// Defines drill cut parameters from drill details
    /// </summary>

    public class DrillCutByDetailParser : ICutParser
    {
        /// <summary>
        /// Returns a list with at most one DrillCut. The list is empty when any guard below fails,
        /// when diameter or depth ends as zero, or when an exception is thrown.
        /// </summary>
        public List<ICut> Calculate(IParsedElement element, CutInfo cut)
        {
            try
            {
                // The pattern match binds drillDetail. A cut of another type, or a cutting element
                // that is not a FamilyInstance, falls through to the empty list at the end.
                if (cut != null && cut.Type == CutType.DrillByDetail
                        &&
                        cut.CuttingElement is FamilyInstance drillDetail
                        &&
                        IsDrillElement(drillDetail))
                {
                    List<ICut> cuts = new List<ICut>();

                    // if element is compond element we will get combined geometry of all subelements in beam coordinate system
                    Transform transformElementToBeamCoordinateSystem = Transform.Identity;
                    // When element.PV.AppliedTransform differs from identity, it maps the detail's
                    // location and orientation vectors into the system used by the element.BP
                    // plane queries below. Otherwise those values are used as read.
                    if (element.PV.AppliedTransform != Transform.Identity)
                    {
                        transformElementToBeamCoordinateSystem = element.PV.AppliedTransform;
                    }
                    // Get drill detail location
                    XYZ detailLocation = transformElementToBeamCoordinateSystem.OfPoint(drillDetail.GetLocationPointPoint());
                    // The detail counts when element.BP.IsPointInside accepts its transformed
                    // location within PlaneUtils.TRESHOLD. Failing that, it also counts when it is
                    // a subcomponent of the element's family instance, so a nested drill outside
                    // that test is still taken.
                    if (detailLocation != null)
                    {
                        // Check if detail is inside parent element
                        // or it is sub component of other element
                        if (element.BP.IsPointInside(detailLocation, true, PlaneUtils.TRESHOLD)
                            ||
                            SubComponentsUtils.IsSubcomponent(element.E as FamilyInstance, drillDetail))
                        {
                            // Get detail normal direction 
                            XYZ normalFamilyInstanceTransformedToElementCoordinateSystem =
                                VectorUtils.GetCrossProduct(transformElementToBeamCoordinateSystem.OfVector(drillDetail.FacingOrientation),
                                                                transformElementToBeamCoordinateSystem.OfVector(drillDetail.HandOrientation));
                            // The cross product of the facing and hand orientations is the
                            // detail's own normal. A zero result, checked to 0.0001, gives no
                            // direction, so no cut is produced.
                            if (normalFamilyInstanceTransformedToElementCoordinateSystem != null
                                &&
                                !PointUtils.IsTwoPointsEqualByDoubleComparison(normalFamilyInstanceTransformedToElementCoordinateSystem, XYZ.Zero, 0.0001))
                            {
                                // Reverse direction of detail hand-facing normal to get beam penetration direction from top side
                                XYZ drillDirectionProjected = normalFamilyInstanceTransformedToElementCoordinateSystem.Negate();
                                // Find face sides with smallest angle to this normal
                                Plane cutPositionPlane = element.BP.FindSidePlaneBySmallestAngleToDir(drillDirectionProjected, element.BP.Right.Normal);
                                // The chosen plane is the side plane whose normal makes the
                                // smallest angle with the reversed detail normal, with
                                // element.BP.Right.Normal passed as the second argument. A null
                                // plane ends the parse with no cut.
                                if (cutPositionPlane != null)
                                {
                                    // Maps the chosen plane back to a named side. None means no
                                    // named side matches, and no cut is produced.
                                    CutPosition position = element.BP.FindPositionByNormal(cutPositionPlane.Normal);
                                    if (position != CutPosition.None)
                                    {
                                        // find side planes lengthwise of cutPositionPlane
                                        Plane crossMeasPlane1 = null;
                                        Plane crossMeasPlane2 = null;
                                        // Fills the two planes bounding the entry side through ref
                                        // arguments. Both must be found, and crossMeasPlane2 feeds
                                        // the cross measurement and the face-plane angle below.
                                        element.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref crossMeasPlane1, ref crossMeasPlane2);
                                        if (crossMeasPlane1 != null && crossMeasPlane2 != null)
                                        {
                                            DrillCut drillCut = new DrillCut();
                                            {
                                                drillCut.Type = CutType.DrillByDetail;
                                                drillCut.Position = position;
                                                drillCut.CutPositionPlane = cutPositionPlane;
                                                drillCut.crossMeasPlane1 = crossMeasPlane2;
                                                drillCut.InsertionPoint = detailLocation;
                                                // Depth comes from CNC Depth, else Cut Depth. If
                                                // both read as zero but a depth text is present, the
                                                // hole runs through, and its depth becomes the
                                                // distance from the entry plane to the plane facing
                                                // the opposite way, e.g. 0.4 for a beam 0.4 thick in
                                                // that direction.
                                                drillCut.Depth = DrillDepth(drillDetail);
                                                if (DoubleUtilities.IsDoublesEqual(drillCut.Depth, 0.0))
                                                {
                                                    if (DrillDepthAsString(drillDetail) != null && !string.IsNullOrWhiteSpace(DrillDepthAsString(drillDetail))) 
                                                        drillCut.Depth = cutPositionPlane.DistanceTo(element.BP.FindPlaneByNormal(cutPositionPlane.Normal.Negate(), false));
                                                }

                                             
                                                // The countersink depth text is converted to
                                                // internal length units using the element's
                                                // document. Only a non-zero result leads to the
                                                // countersink type and diameter being read, so a
                                                // plain drill leaves those unassigned here.
                                                string sinkHoleDepth = (drillDetail.GetParameter_InstanceOrType("CNC Sink hole Depth")).GetParameterValueString(false);
                                                drillCut.CountersinkDepth = Revit.UnitUtilities.MyUnit.ConvertLengthToApiFromVisibleStringValue(sinkHoleDepth, element.E.Document) ;
                                                if (!DoubleUtilities.IsDoublesEqual(drillCut.CountersinkDepth, 0.0))
                                                {
                                                    drillCut.CountersinkDepthType = drillDetail.GetParameter_InstanceOrType("CNC Sink hole Depth").GetParameterValueString(false);
                                                    drillCut.CountersinkDiam = drillDetail.GetParameter_InstanceOrType("CNC countersink diameter").GetParameterValueAsDoubleNotNullable();
                                                }
                                                drillCut.SplinterFree = drillDetail.GetParameter_InstanceOrType("CNC Splinter-Free").GetParameterValueString(false);
                                                // Diameter falls back from CNC drill diameter to
                                                // Hole Diameter to twice Hole Radius, through
                                                // DrillDiameter.
                                                drillCut.Diameter = DrillDiameter(drillDetail);
                                                // Distance along the beam is measured from
                                                // element.BP.StartPlaneForDistance. CrossMeas1 is
                                                // the perpendicular distance from the detail
                                                // location to crossMeasPlane2, and CrossMeas2 stays
                                                // zero unless the position is Left or Right.
                                                drillCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(detailLocation, element.BP.StartPlaneForDistance);
                                                drillCut.CrossMeas1 = detailLocation.DistanceTo(ProjectionUtils.PointProjectionOnPlane(crossMeasPlane2, detailLocation));
                                                drillCut.CrossMeas2 = 0;
                                                // For Left and Right entries, both cross
                                                // measurements become distances to the FenceOpSide
                                                // and TopSide bounding planes. If either plane is
                                                // missing, the values set above remain.
                                                if (position == CutPosition.Left || position == CutPosition.Right)
                                                {
                                                    Plane plane1 = element.BP.GetBoundingPlaneByPosition(CutPosition.FenceOpSide);
                                                    Plane plane2 = element.BP.GetBoundingPlaneByPosition(CutPosition.TopSide);
                                                    if (plane1 != null && plane2 != null)
                                                    {
                                                        XYZ pointProjectonOnPlane1 = ProjectionUtils.PointProjectionOnPlane(plane1, detailLocation);
                                                        XYZ pointProjectonOnPlane2 = ProjectionUtils.PointProjectionOnPlane(plane2, detailLocation);


                                                        drillCut.CrossMeas1 = detailLocation.DistanceTo(pointProjectonOnPlane1);
                                                        drillCut.CrossMeas2 = detailLocation.DistanceTo(pointProjectonOnPlane2);
                                                    }
                                                }

                                                // Angle and Bevel are assigned only for positions
                                                // other than Left and Right. Each projects the
                                                // reversed detail normal onto a reference plane and
                                                // measures it against the entry plane normal about
                                                // that reference plane's normal.
                                                if (position != CutPosition.Left && position != CutPosition.Right)
                                                {
                                                    // Get detail hand normal face direction to calculate angle on face plane
                                                    XYZ detailFacingNormalOnCutPositionPlane =
                                                       VectorUtils.GetVectorOnPlane(drillDirectionProjected, crossMeasPlane2)?.
                                                            Normalize();
                                                    // A projection that is null or vanishes, as when the
                                                    // drill direction lies along crossMeasPlane2's
                                                    // normal, leaves Angle unassigned.
                                                    if (detailFacingNormalOnCutPositionPlane != null
                                                        &&
                                                        !PointUtils.IsTwoPointsEqualByDoubleComparison(detailFacingNormalOnCutPositionPlane, XYZ.Zero, 0.0001))
                                                    {
                                                        ////////// Calculate Angle on face plane
                                                        drillCut.Angle = AngleUtils.GetAngleOnPlane(
                                                                                cutPositionPlane.Normal,
                                                                                detailFacingNormalOnCutPositionPlane,
                                                                                crossMeasPlane2.Normal,
                                                                                false, false, false);
                                                    }

                                                    // Bevel repeats the same measurement with
                                                    // element.BP.Right as the reference plane, and is
                                                    // likewise skipped when the projection vanishes.
                                                    XYZ detailHandDirectionNormalOnWidthPlane =
                                                           VectorUtils.GetVectorOnPlane(drillDirectionProjected, element.BP.Right)?.
                                                                Normalize();
                                                    if (detailHandDirectionNormalOnWidthPlane != null
                                                        &&
                                                        !PointUtils.IsTwoPointsEqualByDoubleComparison(detailHandDirectionNormalOnWidthPlane, XYZ.Zero, 0.0001))
                                                    {
                                                        ////////// Calculate bevel angle towords _Right PLane
                                                        drillCut.Bevel = AngleUtils.GetAngleOnPlane(
                                                                                cutPositionPlane.Normal,
                                                                                detailHandDirectionNormalOnWidthPlane,
                                                                                element.BP.Right.Normal,
                                                                                false, false, false);
                                                    }
                                                }

                                                // Check if elment is valid
                                                if (!drillCut.Diameter.IsDoubleEqual(0.0d) && !drillCut.Depth.IsDoubleEqual(0.0d))
                                                {
                                                    // A drill with zero diameter or zero depth after all
                                                    // fallbacks is not added, leaving cuts empty.
                                                    cuts.Add(drillCut);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Reached both after a successful add and after any nested check failed, so
                    // those failures give an empty list rather than null.
                    return cuts;
                }
            }
            catch { }
            // A wrong cut type, a non-drill element or an exception all end here with an empty
            // list.
            return new List<ICut>();
        }



        #region Statics
        /// <summary>
        /// Tries CNC drill diameter, then Hole Diameter, then doubles Hole Radius. For example,
        /// values of 0, 0 and 0.25 give 0.5. A value reading as zero at every step returns zero,
        /// which Calculate treats as an invalid drill.
        /// </summary>
        public static double DrillDiameter(Element drillDetail)
        {
            double drillAboveAbout = drillDetail.GetParameter_InstanceOrType("CNC drill diameter").GetParameterValueAsDoubleNotNullable();
            if (drillAboveAbout.IsDoubleEqual(0.0d))
            {
                drillAboveAbout = drillDetail.GetParameter_InstanceOrType("Hole Diameter").GetParameterValueAsDoubleNotNullable();
                if (drillAboveAbout.IsDoubleEqual(0.0d))
                {
                    drillAboveAbout = drillDetail.GetParameter_InstanceOrType("Hole Radius").GetParameterValueAsDoubleNotNullable() * 2d;
                }
            }
            return drillAboveAbout;
        }
        /// <summary>
        /// Reads CNC Depth and falls back to Cut Depth only when the first reads as zero. If both
        /// are zero it returns zero, which lets Calculate try the through-depth rule.
        /// </summary>
        public static double DrillDepth(Element drillDetail)
        {
            double drillAboveAbout = drillDetail.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsDoubleNotNullable();
            if (drillAboveAbout.IsDoubleEqual(0.0d))
            {
                drillAboveAbout = drillDetail.GetParameter_InstanceOrType("Cut Depth").GetParameterValueAsDoubleNotNullable();
            }
            return drillAboveAbout;
        }
        /// <summary>
        /// Text counterpart of DrillDepth: returns the CNC Depth text, or the Cut Depth text when
        /// the first is null or whitespace. Calculate uses it only to decide whether a zero numeric
        /// depth still means a depth was given.
        /// </summary>
        public static string DrillDepthAsString(Element drillDetail)
        {
            string dcp =  drillDetail.GetParameter_InstanceOrType("CNC Depth").GetParameterValueAsStringNotNullable(null);
            if (string.IsNullOrWhiteSpace(dcp))
            {
                dcp = drillDetail.GetParameter_InstanceOrType("Cut Depth").GetParameterValueAsStringNotNullable(null);
            }
            return dcp;
        }

        /// <summary>
        /// Collects the subcomponents of hostDetail that pass IsDrillElement and wraps each in a
        /// CutInfo of type DrillByDetail, ready for Calculate. Returns null, not an empty list,
        /// when there are no subcomponents, no drills among them, or an exception occurs.
        /// </summary>
        public static List<CutInfo> ExtractDrillDetailsCuts(FamilyInstance hostDetail)
        {
            try
            {
                List<Element> subElements = SubComponentsUtils.GetSubComponents(hostDetail);
                if (!subElements.IsNullOrEmptyIList())
                {
                    // The as cast gives null for elements that are not family instances, and both
                    // drill tests return false for null, so those elements are filtered out.
                    List<Element> subDrills = subElements.FindAll(x => IsDrillElement(x as FamilyInstance));
                    if (!subDrills.IsNullOrEmptyIList())
                    {
                        List<CutInfo> cuts = new List<CutInfo>();
                        foreach (Element subDrill in subDrills)
                        {
                            cuts.Add(new CutInfo()
                            {
                                CuttingElement = subDrill,
                                Type = CutType.DrillByDetail
                            });
                        }

                        return cuts;
                    }
                }
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Accepts either parameter set: a detail whose command name is drilling with all five CNC
        /// parameters, or one with Hole Radius and Cut Depth.
        /// </summary>
        public static bool IsDrillElement(Element e)
        {
            return IsDrillElementWithCommand(e) || IsDrillElementWithoutCommand(e);
        }
        /// <summary>
        /// True only when the command name, compared in lower case, is drilling and all five CNC
        /// parameters exist on the instance or its type. A null element or any exception gives
        /// false.
        /// </summary>
        private static bool IsDrillElementWithCommand(Element e)
        {
            try
            {
                if (e != null)
                {
                    return 
                        CutsByDetailsHelperUtils.GetDetailCommandName(e, true).ToLower() == "drilling"
                        &&
                        e.GetParameter_InstanceOrType("CNC Depth") != null
                        &&
                        e.GetParameter_InstanceOrType("CNC Sink hole Depth") != null
                        &&
                        e.GetParameter_InstanceOrType("CNC Splinter-Free") != null
                        &&
                        e.GetParameter_InstanceOrType("CNC drill diameter") != null
                        &&
                        e.GetParameter_InstanceOrType("CNC countersink diameter") != null;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Fallback test for generic hole families. Only the presence of Hole Radius and Cut Depth
        /// is checked, not their values.
        /// </summary>
        private static bool IsDrillElementWithoutCommand(Element e)
        {
            try
            {
                if (e != null)
                {
                    return 
                        e.GetParameter_InstanceOrType("Hole Radius") != null
                        &&
                        e.GetParameter_InstanceOrType("Cut Depth") != null;
                }
            }
            catch { }
            return false;
        }
        #endregion Statics
    }
}
