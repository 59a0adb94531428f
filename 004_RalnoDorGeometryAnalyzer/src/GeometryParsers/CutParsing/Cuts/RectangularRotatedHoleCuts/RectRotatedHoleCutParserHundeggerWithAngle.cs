/*
 * Runs the rotated hole parser with the perpendicularity check on and adds an Angle to each
 * RectHoleCut result. The angle is the length curve's direction measured against the left side
 * plane's normal, about the cut position plane's normal. All other values pass through unchanged,
 * and an exception or no result gives an empty list.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularRotatedHoleCuts
{
    public class RectRotatedHoleCutParserHundeggerWithAngle : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                GeneralRectRotatedHoleCutParser parser = new GeneralRectRotatedHoleCutParser(checkPerpendicularityInRegardsOfPositionPlane : true);
                List<ICut> wupCuts = parser.Calculate(beamM, cut);
                if (!wupCuts.IsNullOrEmptyIList())
                {
                    List<ICut> cuts = new List<ICut>();
                    foreach (ICut t in wupCuts)
                    {
                        RectHoleCut wup_cut = t as RectHoleCut;
                        if (wup_cut != null)
                        {
                            // The general parser rebuilt LengthCurve with its ends sorted along
                            // the left side normal first, so this vector's direction, and hence
                            // the angle, follows that ordering.
                            XYZ lenght = VectorUtils.GetVectorOfCurve(wup_cut.LengthCurve);
                            wup_cut.Angle = AngleUtils.GetAngleOnPlane(lenght, wup_cut.LeftSidePlane.Normal, wup_cut.CutPositionPlane.Normal, false, false, false);
                            cuts.Add(wup_cut);
                        }
                    }
                    return cuts;
                }
            }
            catch
            { }
            return new List<ICut>();
        }
    }
}
