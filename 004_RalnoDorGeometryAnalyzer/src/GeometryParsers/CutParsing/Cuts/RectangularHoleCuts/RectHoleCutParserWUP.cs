/*
 * Filters the general rectangular hole parser's output, keeping only RectHoleCut results whose
 * opening loop on the position plane has at least one curve. Values computed by the general parser
 * pass through unchanged.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts;
using Autodesk.Revit.DB.Structure;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts
{
    public class RectHoleCutParserWUP : ICutParser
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
                        // A hole without an opening loop is dropped here, so anything reading
                        // OpeningLoopOnPositionPlane from these results gets a non-empty list.
                        if (wup_cut != null && !wup_cut.OpeningLoopOnPositionPlane.IsNullOrEmptyIList())
                        {
                            cuts.Add(wup_cut);
                        }
                    }
                    return cuts;
                }
            }
            catch
            {}
            // Any exception, or no result from the general parser, gives an empty list.
            return new List<ICut>();
        }
    }
}
