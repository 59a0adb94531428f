/*
 * Reuses the rotated hole parser, with the perpendicularity check on, to describe a rectangular
 * cutout at a beam end. Each result is retyped as an end cutout with a right-angle bevel, and its
 * length is widened so that it reaches the end plane named by EndCutPosition.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using System;
using Autodesk.Revit.DB.Structure;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularRotatedHoleCuts
{
    public class RectCutoutOnEndParserWup : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                GeneralRectRotatedHoleCutParser parser = new GeneralRectRotatedHoleCutParser(checkPerpendicularityInRegardsOfPositionPlane: true);
                List<ICut> wupCuts = parser.Calculate(beamM, cut);
                if (!wupCuts.IsNullOrEmptyIList())
                {
                    List<ICut> cuts = new List<ICut>();
                    foreach (ICut t in wupCuts)
                    {
                        RectHoleCut wup_cut = t as RectHoleCut;
                        if (wup_cut != null)
                        {
                            wup_cut.Type = CutType.EndRectCutout;
                            wup_cut.Bevel = Math.PI / 2;
                            // CutLenght becomes the largest of its current value and the distances
                            // from each end of the centre line to the end plane chosen by
                            // EndCutPosition. For example, a length of 0.5 with ends 0.3 and 0.8
                            // from that plane becomes 0.8.
                            foreach (XYZ point in wup_cut.CenterFaceCenterLineFromCutPosToOposit.GetEndPoints())
                            {
                                double distance = point.DistanceTo(beamM.BP.GetBoundingPlaneByPosition(wup_cut.EndCutPosition).PointProjectionOnPlane(point));
                                if (distance > wup_cut.CutLenght)
                                {
                                    wup_cut.CutLenght = distance;
                                }
                            }
                            cuts.Add(wup_cut);
                        }
                    }
                    return cuts;
                }
            }
            catch { }
            // An exception or no result from the rotated parser gives an empty list.
            return new List<ICut>();
        }
    }
}
