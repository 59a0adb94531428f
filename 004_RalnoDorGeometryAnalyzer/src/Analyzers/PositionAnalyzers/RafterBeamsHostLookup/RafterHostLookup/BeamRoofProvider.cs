/*
 * Resolves one beam to the one roof it rests on, for callers that work element by element. The
 * roof list is fetched once from the container's document and reused by later calls on the same
 * instance. Each beam is parsed and tested with a roof filter built for it, and the roof is
 * returned only when exactly one matches.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup.RafterHostLookup
{
    public class BeamRoofProvider : IValueProvider<Element, Element>
    {
        DocumentContainer _docH;
        IValueProvider<Document, List<Element>> _roofsProvider { get; set; }
        /// <summary>
        /// Cached roof list, null until the first Provide fetches it; roofs added to the model
        /// later are not seen by this instance.
        /// </summary>
        List<Element> _roofs;

        IBeamParserWithMarkingCollector _beamsParser { get; set; }
        IFactory<ICompositionFilter<Element>, IParsedBeam> _roofBelongsToBeamFilterFactory { get; set; }
        public BeamRoofProvider(DocumentContainer docH,
            IValueProvider<Document, List<Element>> roofsProvider,
            IBeamParserWithMarkingCollector beamsParser,
            IFactory<ICompositionFilter<Element>, IParsedBeam> roofBelongsToBeamFilterFactory)
        {
            _docH = docH;
            _roofsProvider = roofsProvider;
            _beamsParser = beamsParser;
            _roofBelongsToBeamFilterFactory = roofBelongsToBeamFilterFactory;
        }

        /// <summary>
        /// Returns null when the beam cannot be parsed, no filter is built, zero or several roofs
        /// match, or any step throws. If the roof fetch throws or yields null, the cache stays null
        /// and the next call fetches again.
        /// </summary>
        public Element Provide(Element item)
        {
            try
            {
                if (_roofs == null)
                {
                    _roofs = _roofsProvider.Provide(_docH.Doc);
                }
                var parsedBeam = _beamsParser.Parse(item as FamilyInstance, Transform.Identity);
                if (parsedBeam != null)
                {
                    var roofsFilter = _roofBelongsToBeamFilterFactory.Construct(parsedBeam);
                    if (roofsFilter != null)
                    {
                        // Unlike RafterBeamsRoofLookup, no Mark filter is applied here, so roofs
                        // without a Mark can also be returned.
                        var roofFilteredList = _roofs.FindAll(r => roofsFilter.Belongs(r));
                        if (roofFilteredList.Count == 1)
                        {
                            return roofFilteredList[0];
                        }
                    }
                }
            }
            catch { }
            return null;
        }
    }
}
