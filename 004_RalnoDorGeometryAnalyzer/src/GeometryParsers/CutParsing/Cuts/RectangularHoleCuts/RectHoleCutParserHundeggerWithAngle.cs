/*
 * Runs GeneralRectHoleCutParser and adds an angle to each RectHoleCut it returns. The angle is
 * that of LengthCurve's direction against the left side plane's normal, taken on the cut-side
 * plane. Results that are not a RectHoleCut are dropped. An empty result or any exception gives an
 * empty list.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts
{
    public class RectHoleCutParserHundeggerWithAngle : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {

            try
            {
                GeneralRectHoleCutParser parser = new GeneralRectHoleCutParser();
                var rhCut = parser.Calculate(beamM, cut);
                if (!CollectionUtils.IsNullOrEmptyIList(rhCut))
                {
                    List<ICut> rhCutUpd = new List<ICut>();
                    foreach (var rh in rhCut)
                    {
                        if (rh is RectHoleCut mrh)
                        {
                            // LengthCurve was rebuilt by GeneralRectHoleCutParser with end points
                            // in a fixed order, so this vector's direction, and with it the angle,
                            // does not depend on the edge's original orientation.
                            var lengthVector = VectorUtils.GetVectorOfCurve(mrh.LengthCurve);
                            mrh.Angle = AngleUtils.GetAngleOnPlane(
                                lengthVector, mrh.LeftSidePlane.Normal,
                                mrh.CutPositionPlane.Normal, false, false, false);
                            rhCutUpd.Add(mrh);
                        }
                    }
                    return rhCutUpd;
                }
            }
            catch { }
            return new List<ICut>();
        }
    }
}
