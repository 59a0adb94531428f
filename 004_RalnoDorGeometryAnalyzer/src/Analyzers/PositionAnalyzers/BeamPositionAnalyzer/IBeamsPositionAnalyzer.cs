/*
 * Defines the contract for an analyzer that gathers beams, filters and parses them, links
 * connected beams and writes their positions into a parameter.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.BeamPositionAnalyzer
{
    public interface IBeamsPositionAnalyzer
    {
        IValueProvider<Document, List<Element>> BeamsProvider { get; set; }
        IFilter<Element> MultiFilter { get; set; }

        IConnectedParsedBeamsCollector ConnectedBeamsCollector { get; set; }
        IBeamParserWithMarkingCollector BeamsParser { get; set; }
        IValueGeterAndSetter<Element, Parameter, object> PostionParameterProvider { get; set; }

        /// <summary>
        /// Runs the whole pass. The BeamsPositionAnalyzer implementation needs every property set
        /// first and reports failure as false instead of throwing.
        /// </summary>
        bool CalculatePositions();
    }
}
