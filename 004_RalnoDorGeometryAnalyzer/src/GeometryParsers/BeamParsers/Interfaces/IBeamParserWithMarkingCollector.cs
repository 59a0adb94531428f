/*
 * Extends the base beam parser with a collector that computes markings for parsed beams.
 */
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBeamParserWithMarkingCollector:IBeamParserBase
    {
        IMarkingInfoCollector MarkingCollector { get; set; }
    }
}
