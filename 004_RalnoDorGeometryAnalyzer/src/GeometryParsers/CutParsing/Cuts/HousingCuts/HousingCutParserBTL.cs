/*
 * Produces housing cuts for BTL output along one of three routes. When a slot-on-end parser is
 * supplied and the cutting detail's normal is parallel to the beam's right plane normal, the
 * CutInfo is retyped to EndSlotCutout and handed to that parser. Otherwise, when a by-detail
 * parser is supplied, its cuts are taken and reworked by CalculateByDetail. Without either, a
 * housing is derived from the cut faces: a main side is chosen from the sides they touch, depth
 * and width are measured against two bounding planes, and length is measured along the location
 * line. Any failed check or exception gives an empty list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using System.Linq;
using System;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts
{
    public class HousingCutParserBTL : ICutParser
    {
        /// <summary>
        /// Both parsers are optional and set only by the constructor. A null one simply disables
        /// its route in Calculate.
        /// </summary>
        private ICutParser _byDetailCutParser;
        private ICutParser _byDetailAsSlotOnEndParser;

        public HousingCutParserBTL(ICutParser byDetailCutParser = null, ICutParser byDetailAsSlotOnEndParser = null)
        {
            _byDetailCutParser = byDetailCutParser;
            _byDetailAsSlotOnEndParser = byDetailAsSlotOnEndParser;
        }

        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                if (cut.CuttingElement != null && _byDetailAsSlotOnEndParser != null)
                {
                    XYZ detailNormal = CutsByDetailsHelperUtils.GetDetailNormal(cut.CuttingElement as FamilyInstance);
                    if(detailNormal != null && detailNormal.AreEqualInAnyDirection(beamM.BP.Right.Normal))
                    {
                        // The type is changed on the caller's CutInfo itself, so the object still
                        // says EndSlotCutout after this returns.
                        cut.Type = CutType.EndSlotCutout;
                        return _byDetailAsSlotOnEndParser.Calculate(beamM, cut);
                    }
                }

                // With a by-detail parser set, the face-based path below is never reached, even
                // when that parser returns no cuts.
                if (_byDetailCutParser != null){
                  return CalculateByDetail(beamM, cut);
                }

                // Face-based path: every side the cut faces touch is collected, then reduced to
                // one main side by the priority rules in DefineHousingCutPosition.
                List<CutPosition> cutSidesByApplicableCentroids = cut.HostSolidData.BF.FindCutPositions(cut.CutFaces);
                CutPosition position = DefineHousingCutPosition(cutSidesByApplicableCentroids);
                if (position != CutPosition.None)
                {
                    List<XYZ> cutPoints = FaceInfo.CollectAllCutFacesPoints(cut.CutFaces);
                    if (!cutPoints.IsNullOrEmptyIList())
                    {
                        Plane mainPlane = beamM.BP.GetBoundingPlaneByPosition(position);

                        // A cut face whose normal almost equals the main plane's normal must exist
                        // and have edge points. Its center later sets DistanceFromReferenceSide.
                        FaceInfo mainPlaneFaceInfo = cut.CutFaces.Find(x => x.N.IsAlmostEqualTo(mainPlane.Normal));
                        if (mainPlaneFaceInfo != null && !mainPlaneFaceInfo.F.GetPointsOfFaceEadges().IsNullOrEmptyIList())
                        {
                            Plane leftPlane = null;
                            Plane rightPlane = null;
                            beamM.BP.FindLeftRightSidePlanesForCutPossition(position, out leftPlane, out rightPlane);
                            if (leftPlane != null && rightPlane != null)
                            {
                                // Width is measured against the first other touched side that is
                                // neither the main one nor Left or Right. If none qualifies, Find
                                // yields the enum's default value.
                                Plane sideRefPlane = beamM.BP.GetBoundingPlaneByPosition(cutSidesByApplicableCentroids.Find(x => x != position && x != CutPosition.Left && x != CutPosition.Right));
                                if (sideRefPlane != null)
                                {
                                    HousingCut cutFoist = new HousingCut(cut);
                                    cutFoist.Position = position;
                                    cutFoist.Type = CutType.Housing;
                                    cutFoist.Angle = 0;
                                    cutFoist.Bevel = 0;

                                    XYZ insertionPointByDepth = null;
                                    // Depth is taken against the main plane, and the out point
                                    // from this call is discarded.
                                    cutFoist.CutDepth = CutParsingHelperUtils.CalculateDepth(cut.CutFaces, mainPlane, out insertionPointByDepth);
                                    cutFoist.CutLenght = CutParsingHelperUtils.CalculateCutLenghtByLocationLine(beamM, cutFoist);
                                    insertionPointByDepth = null;
                                    cutFoist.CutWidth = CutParsingHelperUtils.CalculateDepth(cut.CutFaces, sideRefPlane, out insertionPointByDepth);

                                    // Cut points are sorted by the comparer along the beam's
                                    // location line direction. The first in that order becomes the
                                    // insertion point and sets DistanceFromStart1.
                                    XYZ_ByDirectionComparer byDirectionComparer = new XYZ_ByDirectionComparer(beamM.LoctionLineDirection());
                                    cutPoints.Sort(byDirectionComparer);
                                    XYZ insertionPoint = cutPoints.First();

                                    // Setting distances properties
                                    cutFoist.InsertionPoint = insertionPoint;
                                    cutFoist.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(insertionPoint, beamM.BP.StartPlaneForDistance);
                                    XYZ faceEadgesPointsCenter = FaceUtils.GetFaceCenter(mainPlaneFaceInfo.F);
                                    // The main face's center is projected onto rightPlane, so the
                                    // distance between the two is the center's perpendicular
                                    // offset from the reference side.
                                    XYZ rfSidePointOnFaceEadgesAreaCenter = ProjectionUtils.PointProjectionOnPlane(rightPlane, faceEadgesPointsCenter);
                                    cutFoist.DistanceFromReferenceSide = rfSidePointOnFaceEadgesAreaCenter.DistanceTo(faceEadgesPointsCenter);

                                    return new List<ICut> { cutFoist };
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return new List<ICut>();
        }

        /// <summary>
        /// Each HousingCut from the by-detail parser has its insertion point moved half the cut
        /// length against the detail length direction. A length of 0.4, for example, moves it 0.2.
        /// Both distances are then recomputed from the moved point, and Angle is replaced by the
        /// angle from the Right normal to the length direction, measured on the plane with the
        /// detail's normal. Items that are not HousingCut are dropped.
        /// </summary>
        private List<ICut> CalculateByDetail(IParsedElement beamM, CutInfo cut)
        {
            List<ICut> cuts = _byDetailCutParser.Calculate(beamM, cut);
            if (!cuts.IsNullOrEmptyIList())
            {
                List<ICut> converted = new List<ICut>();
                foreach (ICut c in cuts)
                {
                    HousingCut cut_ = c as HousingCut;
                    if (cut_ != null)
                    {
                        XYZ lenghtDir = CutsByDetailsHelperUtils.GetDetailLenghtDirection(cut.CuttingElement as FamilyInstance);
                        XYZ normal = CutsByDetailsHelperUtils.GetDetailNormal(cut.CuttingElement as FamilyInstance);

                        cut_.InsertionPoint = cut_.InsertionPoint + lenghtDir.Negate() * (cut_.CutLenght / 2);
                        cut_.DistanceFromStart1 = cut_.InsertionPoint.DistanceTo(beamM.BP.StartPlaneForDistance);
                        cut_.DistanceFromReferenceSide = cut_.InsertionPoint.DistanceTo(cut_.RightSidePlane);
                        cut_.Angle = beamM.BP.Right.Normal.GetAngleOnPlane(lenghtDir, normal);
                        // Angles above π are replaced by π minus the angle, so 3π/2 becomes −π/2.
                        if(cut_.Angle > Math.PI)
                        {
                            cut_.Angle = Math.PI - cut_.Angle;
                        }

                        converted.Add(cut_);
                    }
                }
                return converted;
            }

            return new List<ICut>();
        }

        /// <summary>
        /// The priority runs as follows: Top with FenceOp or Fence gives Top; Table with FenceOp or
        /// Fence gives Table; then Top, Fence, FenceOp and Table are tried alone in that order.
        /// Left and Right are never returned, and an empty list gives None.
        /// </summary>
        private CutPosition DefineHousingCutPosition(List<CutPosition> cutSides)
        {
            if (cutSides.Contains(CutPosition.TopSide) && cutSides.Contains(CutPosition.FenceOpSide))
            {
                return CutPosition.TopSide;
            }

            if (cutSides.Contains(CutPosition.TopSide) && cutSides.Contains(CutPosition.FenceSide))
            {
                return CutPosition.TopSide;
            }

            if (cutSides.Contains(CutPosition.TableSide) && cutSides.Contains(CutPosition.FenceOpSide))
            {
                return CutPosition.TableSide;
            }

            if (cutSides.Contains(CutPosition.TableSide) && cutSides.Contains(CutPosition.FenceSide))
            {
                return CutPosition.TableSide;
            }

            if (cutSides.Contains(CutPosition.TopSide))
            {
                return CutPosition.TopSide;
            }

            if (cutSides.Contains(CutPosition.FenceSide))
            {
                return CutPosition.FenceSide;
            }

            if (cutSides.Contains(CutPosition.FenceOpSide))
            {
                return CutPosition.FenceOpSide;
            }

            if (cutSides.Contains(CutPosition.TableSide))
            {
                return CutPosition.TableSide;
            }

            return CutPosition.None;
        }
    }
}
