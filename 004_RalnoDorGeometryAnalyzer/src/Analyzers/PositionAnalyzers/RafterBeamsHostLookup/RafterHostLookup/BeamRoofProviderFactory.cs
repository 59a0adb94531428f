/*
 * Builds BeamRoofProvider instances for the document in the given container. It uses the same beam
 * parser setup as RafterBeamsRoofLookupFactory and the three-test roof filter factory.
 */
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup.RafterHostLookup
{
    public class BeamRoofProviderFactory : IFactory<IValueProvider<Element, Element>>
    {
        DocumentContainer _docH;
        public BeamRoofProviderFactory(DocumentContainer docH)
        {
            _docH = docH;
        }

        /// <summary>
        /// Each call returns a new provider with its own empty roof cache, so a caller that needs
        /// fresh roofs after model edits can construct a new one.
        /// </summary>
        public IValueProvider<Element, Element> Construct()
        {
            // The single calculator's predicate accepts every element, so every beam is parsed by
            // BeamPositionVectorsCalculator.
            var posVectorCollector = new BeamParserOnlyPositionVectors()
            {
                PositionVectorsCalculatorProvider = new PositionVectorsCalculatorsProvider(new List<System.Tuple<System.Func<Element, bool>, IPositionVectorsCalculator>>()
            {
                new System.Tuple<System.Func<Element, bool>, IPositionVectorsCalculator>(element => true, new BeamPositionVectorsCalculator()),
            })
            };
            var b = new BeamRoofProvider(_docH,
                new RoofProvider(),
                posVectorCollector,
                new RoofBelongsToBeamFilterFactory()
                );

            return b;
        }



    }
}
