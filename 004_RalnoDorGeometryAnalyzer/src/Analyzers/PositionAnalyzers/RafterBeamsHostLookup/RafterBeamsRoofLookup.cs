/*
 * Finds, for each rafter beam in a Revit document, the single roof it rests on and writes that
 * roof's Mark into a named parameter on the beam. RafterBeamsRoofLookupFactory wires every
 * collaborator of RafterBeamsRoofLookup: providers that collect beams and roofs, filters that
 * narrow them, a parser that turns a beam into a parsed beam with position data, and a factory
 * that builds a roof filter per beam. SearchAndWriteHostId collects, filters and parses, clears
 * old marks, regenerates the document and then matches roofs beam by beam. Every property must be
 * set before the search runs.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementUtils;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Repository.Data.Factory.Interfaces;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.Filtering.Implementations;
using RalnoDor.Common.Filtering.Implementations.Filters.ParameterFilters;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.Common.ValueProviders.Implementations.Elements;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup
{
    public class RafterBeamsRoofLookup : IRafterBeamsRoofLookup
    {
        public IValueProvider<Document, System.Collections.Generic.List<Element>> BeamsProvider { get; set; }
        public IMultiCompositionFilter<Element> MultiRafterBeamsFilter { get; set; }
        public IBeamParserWithMarkingCollector BeamsParser { get; set; }
        public IValueProvider<Document, System.Collections.Generic.List<Element>> RoofProvider { get; set; }
        public IMultiCompositionFilter<Element> MultiRoofsFilter { get; set; }
        public IValueGeterAndSetter<Element, Parameter, object> BeamRoofHostMarkParameterProvider { get; set; }
        public IValueGeterAndSetter<Element, Parameter, object> HostMarkParameterProvider { get; set; }
        public IFactory<ICompositionFilter<Element>, IParsedBeam> RoofBelongsToBeamFilterFactory { get; set; }
        public Document Doc { get; set; }

        public RafterBeamsRoofLookup(Document doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// Returns true when at least one beam's host-mark parameter was written with a roof mark,
        /// as reported by SetValue. Each stage stops early on a null or empty list. Any exception
        /// abandons the rest of the run and returns the flag as it stood, so a false result cannot
        /// tell "nothing to do" from failure.
        /// </summary>
        public bool SearchAndWriteHostId()
        {
            var hasChanged = false;
            try
            {
                var elements = BeamsProvider.Provide(Doc);
                if (!CollectionUtils.IsNullOrEmptyIList(elements))
                {
                    // RemoveAll edits the provider's list in place, keeping only beams that pass
                    // the rafter filter.
                    elements.RemoveAll(x => !MultiRafterBeamsFilter.Belongs(x));
                    if (!CollectionUtils.IsNullOrEmptyIList(elements))
                    {
                        var roofs = RoofProvider.Provide(Doc);
                        if (!CollectionUtils.IsNullOrEmptyIList(roofs))
                        {
                            // Same in-place narrowing for roofs; with the factory's filter only
                            // roofs with a Mark remain, since only those can supply a host mark.
                            roofs.RemoveAll(x => !MultiRoofsFilter.Belongs(x));
                            if (!CollectionUtils.IsNullOrEmptyIList(roofs))
                            {
                                var parseElements = ParseElements(elements);
                                if (!CollectionUtils.IsNullOrEmptyIList(elements))
                                {
                                    // Clearing every parsed beam first means a beam that ends up
                                    // with zero or several matching roofs keeps an empty mark
                                    // rather than a stale one from an earlier run. Revit allows
                                    // these writes and Regenerate only inside an open transaction
                                    // held by the caller; otherwise the exception is swallowed and
                                    // false comes back.
                                    parseElements.ForEach(b => BeamRoofHostMarkParameterProvider.SetValue(b.E, string.Empty));

                                    parseElements.ForEach(b => ParameterUtilsAc.CopyParameter(b.E, BuiltInParameter.STRUCTURAL_FRAME_CUT_LENGTH, "Framing Member Cut Length"));

                                    //regenerate doc
                                    Doc.Regenerate();

                                    // The loop runs after Regenerate so the geometry filters built
                                    // for each beam see a model updated by the writes above.
                                    foreach (var beam in parseElements)
                                    {
                                        // A new filter is built per beam because it holds that
                                        // beam's parsed geometry; it is then tested against every
                                        // surviving roof.
                                        var roofsFilter = RoofBelongsToBeamFilterFactory.Construct(beam);
                                        var roofFilteredList = roofs.FindAll(r => roofsFilter.Belongs(r));

                                        if (roofFilteredList.Count != 0)
                                        {
                                            // Only a unique match is written; a beam that passes
                                            // the filter for two roofs gets two matches and keeps
                                            // the empty mark set above.
                                            if (roofFilteredList.Count == 1)
                                            {
                                                // The roof's mark is read through
                                                // HostMarkParameterProvider and written through
                                                // BeamRoofHostMarkParameterProvider; hasChanged
                                                // flips only when SetValue reports true.
                                                if (BeamRoofHostMarkParameterProvider.SetValue(beam.E, HostMarkParameterProvider.Provide(roofFilteredList[0])))
                                                {
                                                    hasChanged = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


            }
            catch { }
            return hasChanged;
        }

        /// <summary>
        /// Each element is cast with "as", so one that is not a FamilyInstance reaches the parser
        /// as null. Only non-null results are kept, so the returned list can be shorter than the
        /// input and does not line up with it by index. Transform.Identity keeps positions in model
        /// coordinates.
        /// </summary>
        System.Collections.Generic.List<IParsedBeam> ParseElements(System.Collections.Generic.List<Element> beams)
        {
            var parsed_beams = new System.Collections.Generic.List<IParsedBeam>();
            foreach (Element el in beams)
            {
                var elRes = BeamsParser.Parse(el as FamilyInstance, Transform.Identity);
                if (elRes != null)
                {
                    parsed_beams.Add(elRes);
                }
            }
            return parsed_beams;
        }
    }
    public class RafterBeamsRoofLookupFactory
    {
        public static IRafterBeamsRoofLookup Construct(Document doc, StructuralMaterialType beamsMaterialType)
        {
            var rh = new RafterBeamsRoofLookup(doc);
            rh.BeamsProvider = new StructuralFramingBeamsProvider();
            rh.MultiRafterBeamsFilter = RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.BeamPositionAnalyzer.AllRaftersByNama.RaftersPositionAnalyzerFactory.ConstructRaftersFilter(beamsMaterialType);
            // Filters[0] must exist on the rafter filter; the added check keeps only beams that
            // have the named host-mark parameter, so the search has somewhere to write.
            rh.MultiRafterBeamsFilter.Filters[0].Filters.Add(new NotNullParameterFilter(new ParameterByParameterNameProvider("FM HostMemberSortMark")));

            // A single calculator whose predicate accepts every element, so every beam goes
            // through BeamPositionVectorsCalculator.
            rh.BeamsParser = new BeamParserOnlyPositionVectors() { PositionVectorsCalculatorProvider = new PositionVectorsCalculatorsProvider(new System.Collections.Generic.List<System.Tuple<System.Func<Element, bool>, IPositionVectorsCalculator>>()
            {
                new System.Tuple<System.Func<Element, bool>, IPositionVectorsCalculator>(element => true, new BeamPositionVectorsCalculator()),

            })
            };

            rh.RoofProvider = new RoofProvider();
            rh.MultiRoofsFilter = ConstructNonEmptyMarkRoofFilter();
            rh.RoofBelongsToBeamFilterFactory = new RoofBelongsToBeamFilterFactory();
            // The roof mark is read from the built-in model Mark and written as a string into the
            // beam's named parameter.
            rh.HostMarkParameterProvider = new StringByParamValueProvider(new ParameterByBuiltInProvider(BuiltInParameter.ALL_MODEL_MARK));
            rh.BeamRoofHostMarkParameterProvider = new StringByParamValueProvider(new ParameterByParameterNameProvider("FM HostMemberSortMark"));

            return rh;
        }

        /// <summary>
        /// Builds a multi filter holding one composite, which holds the not-empty-mark filter, so
        /// only roofs with a Mark value become candidates.
        /// </summary>
        public static IMultiCompositionFilter<Element> ConstructNonEmptyMarkRoofFilter()
        {
            var notEmptyMarkFilter = new NotEmptyMarkFilterProvider().Construct();
            var projectRoofsFilter = new CompositeElementAndFilter<Element>()
            {
                Name = "Project Roofs",
                Guid = "1EFEACCB-8105-4349-9871-9AE5E3FC6EF2"
            };

            projectRoofsFilter.Filters.Add(notEmptyMarkFilter);

            var multiRoofsFilter = new MultiCompositeElementFilter()
            {
                Name = "Project Roofs",
                Guid = "9A397B78-24EA-4D8E-9AA8-196AA9F4FD1A"
            };
            multiRoofsFilter.Filters.Add(projectRoofsFilter);
            return multiRoofsFilter;
        }

    }
}
