using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A beam found connected to (or crossing) a parsed beam.
    /// </summary>
    public class ConnectedParsedBeamInfo
    {
        public IParsedBeam Beam { get; set; }
    }
}
