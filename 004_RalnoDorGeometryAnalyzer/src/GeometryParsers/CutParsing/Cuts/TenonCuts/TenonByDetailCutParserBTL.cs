/*
 * Takes the cuts made by a wrapped general tenon parser and recomputes each tenon's position,
 * depths and angles from the detail family instance that does the cutting. Cuts that are not
 * tenons pass through unchanged. A tenon is kept only when the cutting element is set and a
 * connector location point is found for it, and is dropped otherwise. An empty result from the
 * wrapped parser, or any exception along the way, gives an empty list.
 */
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts
{
    public class TenonByDetailCutParserBTL : ICutParser
    {

        /// <summary>
        /// Supplies the base cuts; their geometry is corrected here rather than computed from
        /// scratch.
        /// </summary>
        ICutParser _generalTenonCutParser;
        private DocumentContainer _docH;

        public TenonByDetailCutParserBTL(DocumentContainer docH, ICutParser generalTenonCutParser)
        {
            _docH = docH;
            _generalTenonCutParser = generalTenonCutParser;
        }


        public List<ICut> Calculate(IParsedElement beam, CutInfo cut)
        {
            try
            {
                var cuts = _generalTenonCutParser.Calculate(beam, cut);
                if (!CollectionUtils.IsNullOrEmptyIList(cuts))
                {
                    var returnList = new List<ICut>();
                    foreach (var cutInst in cuts)
                    {
                        if (cutInst is Tenon tenon)
                        {
                            if (cut.CuttingElement != null)
                            {

                                // The connector point serves as the tenon's centre; when it is
                                // null the tenon is left out of the result.
                                var origin = CutsByDetailsHelperUtils.GetLocationPointByConnector(cut.CuttingElement as FamilyInstance);
                                if (origin != null)
                                {
                                    var lenghtDir = CutsByDetailsHelperUtils.GetDetailLenghtDirection(cut.CuttingElement as FamilyInstance);
                                    var detailNormal = CutsByDetailsHelperUtils.GetDetailNormal(cut.CuttingElement as FamilyInstance);

                                    // Centres the tenon length on the connector: for an origin at
                                    // 100 along the length direction and a length of 40, the point
                                    // sits at 80 and the end point at 120.
                                    tenon.Point = origin + (lenghtDir.Negate()) * tenon.Length / 2;
                                    var line_length_end = tenon.Point + lenghtDir * tenon.Length;

                                    // The beam face facing away from the cut position plane, used
                                    // to measure depth at the tenon's far end.
                                    var opposedPlane = beam.BP.FindPlaneByNormal(tenon.CutPositionPlane.Normal.Negate(), false);

                                    // Start depth runs backwards from the point to the cut
                                    // position plane, and end depth runs forwards from the end
                                    // point to the opposite face.
                                    tenon.StartDepth = tenon.Point.DistanceTo(tenon.CutPositionPlane.Intersect(tenon.Point.NewLine(lenghtDir.Negate(), false), true));
                                    tenon.EndDepth = line_length_end.DistanceTo(opposedPlane.Intersect(line_length_end.NewLine(lenghtDir, false), true));

                                    // This repeats the intersection used for start depth, so the
                                    // distance from the beam start is measured at that same
                                    // crossing point.
                                    var pt = tenon.CutPositionPlane.Intersect(tenon.Point.NewLine(lenghtDir.Negate(), false), true);
                                    tenon.DistanceFromStart1 = pt.DistanceFromStart(beam.BP.StartPlaneForDistance);

                                    tenon.DistanceFromReferenceSide = tenon.Point.DistanceTo(tenon.RightSidePlane, false, 1);
                                    // The two branches use the same vectors but swap their order,
                                    // so each angle is measured from the other side when the tenon
                                    // faces the end.
                                    if (tenon.Orientation == VectorDirection.End)
                                    {
                                        tenon.Angle = detailNormal.GetAngleOnPlane(tenon.RightSidePlane.Normal, tenon.CutPositionPlane);
                                        tenon.Rotation = lenghtDir.GetAngleOnPlane(tenon.RightSidePlane.Normal, detailNormal);
                                        tenon.Bevel = detailNormal.GetAngleOnPlane(opposedPlane.Normal, tenon.RightSidePlane.Normal);
                                    }
                                    else
                                    {
                                        tenon.Angle = tenon.RightSidePlane.Normal.GetAngleOnPlane(detailNormal, tenon.CutPositionPlane);
                                        tenon.Rotation = tenon.RightSidePlane.Normal.GetAngleOnPlane(lenghtDir, detailNormal);
                                        tenon.Bevel = opposedPlane.Normal.GetAngleOnPlane(detailNormal, tenon.RightSidePlane.Normal);
                                    }

                                    returnList.Add(tenon);
                                }
                            }
                        }
                        else
                        {
                            returnList.Add(cutInst);
                        }
                    }
                    return returnList;
                }
            }
            catch { }


            // Reached when the wrapped parser returns nothing or an exception was caught, so
            // callers always get a list and never null.
            return new List<ICut>();
        }
    }
}
