/*
 * Assembles a BeamsPositionAnalyzer for rafters. It wires a beams provider, a two-stage filter, a
 * parser that computes only position vectors plus line-based marking points, a connectivity
 * collector and a string writer for the "CNC Part Position" parameter. The filter keeps beams that
 * pass both IsNonEmptyBeam for the given material and IsRafterByNameStart. Callers use Construct
 * and then run CalculatePositions on the result. ConstructRaftersFilter is also public, so the
 * same filter can be built on its own.
 */
using RalnoDor.Common.Filtering.Implementations;
using RalnoDor.Common.Filtering.Implementations.Filters.ElementFilters;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues.String;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.MarkingInfoCollectors;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.BeamPositionAnalyzer.AllRaftersByNama
{

    public class RaftersPositionAnalyzerFactory
    {
        /// <summary>
        /// beamsMaterialType defaults to Wood and reaches only the IsNonEmptyBeam filter.
        /// </summary>
        public static IBeamsPositionAnalyzer Construct(Document doc, StructuralMaterialType beamsMaterialType = StructuralMaterialType.Wood)
        {
            return
                new BeamsPositionAnalyzer(doc)
                {
                    BeamsProvider = ConstructStructuralFramingInstancesProvider(doc),
                    MultiFilter = ConstructRaftersFilter(beamsMaterialType),
                    BeamsParser = new BeamParserOnlyPositionVectors()
                    {
                        PositionVectorsCalculatorProvider = new PositionVectorsCalculatorsProvider(Enumerable.Repeat(
                            Tuple.Create<System.Func<Element, bool>, IPositionVectorsCalculator>(x => true, new BeamPositionVectorsCalculator()), 1).ToList()),
                        MarkingCollector = new MarkingInfoPointCollectorLineBased(),

                    },
                    ConnectedBeamsCollector = new ConnectedParsedBeamsCollectorByLocationLineIntersectionsAtEndsAndProjectionOnHorizontalPlane(),
                    PostionParameterProvider = ConstructParameterProvider()
                };
        }
        private static IValueProvider<Document, List<Element>> ConstructStructuralFramingInstancesProvider(Document doc)
        {
            return new StructuralFramingBeamsProvider();
        }
        /// <summary>
        /// Builds a multi-composite filter holding one AND composite, because the analyzer's
        /// MultiFilter.Belongs is called on this outer object.
        /// </summary>
        public static IMultiCompositionFilter<Element> ConstructRaftersFilter(StructuralMaterialType materialType)
        {
            IFilter<Element> isRafter = new IsRafterByNameStart();
            IFilter<Element> isBeamNonEmpty = new IsNonEmptyBeam(materialType);


            // An AND composite admits an element only when every filter in its Filters list
            // accepts it.
            ICompositionFilter<Element> compFilter = new CompositeElementAndFilter<Element>()
            {
                Name = "Project Rafters",
                Guid = "D6CC88F0-4793-4C70-A6BD-3FE40F5EF32F"


            };
            // The material check is added first and the rafter check second.
            compFilter.Filters.Add(isBeamNonEmpty);
            compFilter.Filters.Add(isRafter);


            MultiCompositeElementFilter mf = new MultiCompositeElementFilter()
            {
                Name = "Project Rafters",
                Guid = "09938FE1-B393-4A53-8B66-8AEFDE92AF24"
            };
            ((IMultiCompositionFilter<Element>)mf).Filters.Add(compFilter);
            return mf;

        }
        /// <summary>
        /// The parameter is looked up by the name "CNC Part Position" and written as a string.
        /// BeamsPositionAnalyzer.WritePositions builds that string.
        /// </summary>
        private static IValueGeterAndSetter<Element, Parameter, object> ConstructParameterProvider()
        {
            return new StringByParamValueProvider(
                new ParameterByParameterNameProvider("CNC Part Position"));
        }

    }
}
