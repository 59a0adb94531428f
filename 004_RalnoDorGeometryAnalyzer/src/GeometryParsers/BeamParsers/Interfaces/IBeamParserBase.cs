/*
 * Defines the contract for the base beam parser. Parse turns an element and a transform into an
 * IParsedBeam using pluggable parts for position vectors, solid extraction, face collection,
 * bounding planes and bounding faces. The position-vector calculator and the bounding-faces parser
 * are chosen per element through value providers.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBeamParserBase
    {

        IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        ISolidExtractor SolidsExtractor { get; set; }
        IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }

        IParsedBeam Parse(Element beam, Transform t);
    }
    
}
