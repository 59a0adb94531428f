/*
 * Turns the rectangular holes found by GeneralRectHoleCutParser into cuts that carry placement
 * values. For each hole, the insertion point is reset to the start of its length curve. The
 * distance from the beam start, the distance from the reference side and the angle to the beam
 * axis are then recomputed from that point. Results that are not RectHoleCut are dropped.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts
{
    public class RectHoleCutParserBTL : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                GeneralRectHoleCutParser parser = new GeneralRectHoleCutParser();
                List<ICut> wupCuts = parser.Calculate(beamM, cut);
                if (!wupCuts.IsNullOrEmptyIList())
                {
                    List<ICut> cuts = new List<ICut>();
                    foreach (ICut t in wupCuts)
                    {
                        RectHoleCut wup_cut = t as RectHoleCut;
                        if (wup_cut != null)
                        {
                            // The distances and the angle below are all measured from this point,
                            // so it has to be set first.
                            wup_cut.InsertionPoint = CurveUtils.GetEndPoint(wup_cut.LengthCurve, 0);
                            wup_cut.DistanceFromStart1 = wup_cut.InsertionPoint.DistanceFromStart(beamM.BP.StartPlaneForDistance);
                            wup_cut.DistanceFromReferenceSide = wup_cut.InsertionPoint.DistanceTo(wup_cut.RightSidePlane.PointProjectionOnPlane(wup_cut.InsertionPoint));
                            // The angle is taken between the length curve's direction and the
                            // beam's location line, measured about the cut position plane's
                            // normal, and then passed through RecalculateAngle.
                            wup_cut.Angle = wup_cut.LengthCurve.GetVectorOfCurve().AngleOnPlaneTo(beamM.LoctionLineDirection(), wup_cut.CutPositionPlane.Normal).RecalculateAngle();
                            cuts.Add(wup_cut);
                        }
                    }
                    return cuts;
                }
            }
            catch
            { }
            // Reached when the general parser returns null or an empty list, or when any step
            // throws, so callers always get a list and never null.
            return new List<ICut>();
        }
    }
}
