/*
 * Computes marking positions for a set of beams and writes them as text into an element parameter.
 * CalculatePositions pulls elements from BeamsProvider, drops those MultiFilter rejects and parses
 * each remaining element with BeamsParser. It then sets ConnectedBeams on every parsed beam before
 * computing any markings, so connection data is already present when the marking collector runs.
 * Markings are cached in each beam's AdditionalCachedProperties under "Markings", and
 * WritePositions reads them back from there. The constructor sets only Doc, so the five strategy
 * properties must be assigned before CalculatePositions runs.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.BeamPositionAnalyzer
{
    public class BeamsPositionAnalyzer : IBeamsPositionAnalyzer
    {
        public IValueProvider<Document, List<Element>> BeamsProvider { get; set; }
        public IFilter<Element> MultiFilter { get; set; }

        public IConnectedParsedBeamsCollector ConnectedBeamsCollector { get; set; }
        public IBeamParserWithMarkingCollector BeamsParser { get; set; }
        public IValueGeterAndSetter<Element, Parameter, object> PostionParameterProvider { get; set; }
        public Document Doc { get; set; }


        public BeamsPositionAnalyzer(Document doc)
        {            
            Doc = doc;
        }
        /// <summary>
        /// Returns false on any exception, when the provider gives nothing, or when filtering
        /// leaves nothing. Otherwise it returns the result of WritePositions.
        /// </summary>
        public bool CalculatePositions()
        {
            try
            {
                var Beams = BeamsProvider.Provide(Doc);
                if (!Beams.IsNullOrEmptyIList())
                {
                    // RemoveAll edits the provider's returned list in place.
                    Beams.RemoveAll(x => !MultiFilter.Belongs(x));
                    if (!Beams.IsNullOrEmptyIList())
                    {
                        var parsedBeams = ParseElements(Beams);
                        if (!Beams.IsNullOrEmptyIList())
                        {
                            // Each beam is checked against the full parsed list, and that list
                            // includes the beam itself.
                            parsedBeams.ForEach(x => x.ConnectedBeams = ConnectedBeamsCollector.CollectConnectedBeams(x, parsedBeams));
                            // Stores the markings under the key WritePositions looks up. A null
                            // AdditionalCachedProperties throws here, and the catch turns that
                            // into false.
                            parsedBeams.ForEach(x => x.AdditionalCachedProperties["Markings"] = BeamsParser.MarkingCollector.CalculateBeamMarkings(x));
                            return WritePositions(parsedBeams);                            
                        }

                    }
                }
            }
            catch
            {
               
            }

            return false;

        }
       
        private List<IParsedBeam> ParseElements(List<Element> beams)
        {
            List<IParsedBeam> parsedBeams = new List<IParsedBeam>();
            foreach (var beam in beams)
            {
                // An element that is not a FamilyInstance reaches the parser as null through the
                // as-cast. Null parse results are skipped, so parsedBeams can be shorter than
                // beams.
                var parsedInstance = BeamsParser.Parse((beam as FamilyInstance), Transform.Identity);
                if (parsedInstance!=null)
                {
                    parsedBeams.Add(parsedInstance);
                }


            }
            return parsedBeams;
        }
        /// <summary>
        /// For each beam, each marking becomes a pair: its reference side, from GetRederenceSide on
        /// the marking's position, and the distance of its point to the beam's BP.Left plane. Pairs
        /// are grouped by side in ascending order, and each group's distances are sorted ascending.
        /// Example: side 1 at 0.5 and 0.2 and side 3 at 1.0 give "1;a;b; 3;c", where a, b and c are
        /// the display strings of 0.2, 0.5 and 1.0.
        /// </summary>
        private bool WritePositions(List<IParsedBeam> parsedBeams)
        {
            var done = false;
            foreach (var beam in parsedBeams)
            {
                // A beam is skipped, leaving done unchanged, if it has no cache, no "Markings"
                // key, a value of another type or an empty list.
                if (beam.AdditionalCachedProperties?.ContainsKey("Markings") ?? false)
                {
                    if (beam.AdditionalCachedProperties["Markings"] is List<MarkingInfo> markings )
                    {
                        if (!markings.IsNullOrEmptyIList())
                        {
                            List<Tuple<int, double>> sideDistances = new List<Tuple<int, double>>();

                            foreach (var marking in markings)
                            {
                                sideDistances.Add(Tuple.Create(RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts.CutParsingHelperUtils.GetRederenceSide(marking.Position), PlaneUtils.GetDistanceToPlaneWithRegardOfPlaneNormal(marking.Point, beam.BP.Left, 1, -1)));

                            }
                            var sideGroups = sideDistances.GroupBy(x => x.Item1).OrderBy(x => x.Key);

                            List<string> sideTexts = new List<string>();

                            foreach (var sideGroup in sideGroups)
                            {
                                var distances = sideGroup.ToList().Select(x => x.Item2).ToList().OrderBy(x => x).ToList();

                                List<Object> sideValues = new List<object>() { sideGroup.Key };

                                // Lengths are converted from API internal units to a display
                                // string for the beam's own document.
                                distances.ForEach(x => sideValues.Add(MyUnit.ConvertLengthFromApiToVisibleStringValue(x, beam.E.Document)));

                                sideTexts.Add(String.Join<Object>(";", sideValues));
                            }

                            var res = string.Join("; ", sideTexts);
                            // done is overwritten for each written beam, so the return value
                            // reflects only the last beam that had markings.
                            done = PostionParameterProvider.SetValue(beam.E, res);
                        }
                    }
                    

                }
            }
            return done;

        }


    }

}
