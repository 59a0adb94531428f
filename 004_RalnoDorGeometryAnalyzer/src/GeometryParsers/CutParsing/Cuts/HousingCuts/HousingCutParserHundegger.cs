/*
 * Derives one housing cut for Hundegger output from cut-face geometry alone. Calculate picks a
 * main side from the sides the cut faces touch, then takes depth and length from shared helpers.
 * Width and the reference-side distance come from the distinct cut points flattened onto the left
 * plane and then the main plane. DistanceFromStart1 comes from the same points flattened onto the
 * right plane and then the main plane. Angle is fixed at π/2 and Bevel at zero, and any failed
 * check or exception gives an empty list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;

using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts
{
    public class HousingCutParserHundegger : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cutInfo)
        {
            try
            {
                List<CutPosition> cutFacesCutPositions = cutInfo.HostSolidData.BF.FindCutPositions(cutInfo.CutFaces);
                CutPosition position = DefineHousingCutPosition(cutFacesCutPositions);
                if (position != CutPosition.None)
                {
                    List<XYZ> cutPoints = FaceInfo.CollectAllCutFacesPoints(cutInfo.CutFaces);
                    if (!cutPoints.IsNullOrEmptyIList())
                    {
                        Plane plane = beamM.BP.GetBoundingPlaneByPosition(position);
                        Plane leftPlane = null;
                        Plane rightPlane = null;
                        beamM.BP.FindLeftRightSidePlanesForCutPossition(plane, out leftPlane, out rightPlane);
                        // The main plane and the right plane are both required, since every
                        // measurement below projects onto one or the other.
                        if (plane != null && rightPlane != null)
                        {
                            // Duplicates are removed first, so vertices shared by several faces
                            // count once in every point set below.
                            cutPoints = cutPoints.GetDistinctPoints().ToList();
                            XYZ middlePoint = cutPoints.GetMiddlePoint();
                            // The insertion point is the middle of the cut points, dropped onto
                            // the main side plane.
                            middlePoint = plane.Project(middlePoint);

                            HousingCut cutFoist = new HousingCut(cutInfo);
                            cutFoist.InsertionPoint = middlePoint;
                            cutFoist.Position = position;
                            cutFoist.Type = CutType.Housing;
                            cutFoist.Angle = Math.PI / 2;
                            cutFoist.Bevel = 0;

                            XYZ insertionPointByDepth = null;
                            cutFoist.CutDepth = CutParsingHelperUtils.CalculateDepth(cutInfo.CutFaces, plane, out insertionPointByDepth);
                            cutFoist.CutLenght = CutParsingHelperUtils.CalculateCutLenghtByLocationLine(beamM, cutFoist);

                            // The points are flattened onto the left plane and then the main
                            // plane, and ordered along the right plane's normal. Width is the span
                            // from first to last, so extremes at 0.05 and 0.25 give a width of
                            // 0.2.
                            List<XYZ> cutPointsProjectedOnLeftPlane = beamM.BP.Left.Project(cutPoints);
                            List<XYZ> cutPointsProjectedOnLeftPlaneOnMidPlane = plane.Project(cutPointsProjectedOnLeftPlane);
                            cutPointsProjectedOnLeftPlaneOnMidPlane = cutPointsProjectedOnLeftPlaneOnMidPlane.OrderPoints(rightPlane.Normal);
                            cutFoist.CutWidth = cutPointsProjectedOnLeftPlaneOnMidPlane.FirstOrDefault().DistanceTo(cutPointsProjectedOnLeftPlaneOnMidPlane.LastOrDefault());

                            List<XYZ> cutPointsProjectedRightPlane = rightPlane.Project(cutPoints);
                            List<XYZ> cutPointsProjectedRightPlaneOnRefMidPlane = plane.Project(cutPointsProjectedRightPlane);

                            // The start distance is taken from the middle of the points flattened
                            // onto the right plane and then the main plane. The reference-side
                            // distance is taken from the middle of the width points to rightPlane.
                            cutFoist.DistanceFromStart1 = cutPointsProjectedRightPlaneOnRefMidPlane.GetMiddlePoint().DistanceTo(beamM.BP.StartPlaneForDistance, false);
                            cutFoist.DistanceFromReferenceSide = cutPointsProjectedOnLeftPlaneOnMidPlane.GetMiddlePoint().DistanceTo(rightPlane, false);

                            return new List<ICut> { cutFoist };
                        }
                    }
                }
            }
            catch { }

            return new List<ICut>();
        }

        /// <summary>
        /// The order matches the BTL parser, except that Top with Fence gives FenceSide and Table
        /// with FenceOp gives FenceOpSide. Left and Right are never returned, and an empty list
        /// gives None.
        /// </summary>
        private CutPosition DefineHousingCutPosition(List<CutPosition> cutSides)
        {
            if (cutSides.Contains(CutPosition.TopSide) && cutSides.Contains(CutPosition.FenceOpSide))
            {
                return CutPosition.TopSide;
            }

            if (cutSides.Contains(CutPosition.TopSide) && cutSides.Contains(CutPosition.FenceSide))
            {
                return CutPosition.FenceSide;
            }

            if (cutSides.Contains(CutPosition.TableSide) && cutSides.Contains(CutPosition.FenceOpSide))
            {
                return CutPosition.FenceOpSide;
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
