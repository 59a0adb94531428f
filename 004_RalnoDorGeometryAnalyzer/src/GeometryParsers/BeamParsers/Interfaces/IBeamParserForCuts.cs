/*
 * Defines a contract that wraps a base beam parser with a cut precollector and a chained cut
 * parser, producing a parsed beam together with its cuts.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBeamParserForCuts
    {
        IBeamParserBase BeamParser { get; set; }
        ICutsPrecollector InitialCutsCollector { get; set; }
        IChainedCutsParser CutsParser { get; set; }

        IParsedBeamWithCuts Parse(Element beam, Transform t);

    }
    
}
