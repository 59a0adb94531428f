/*
 * Defines a contract that returns connection info for one parsed beam. BeamsPositionAnalyzer
 * passes a list that includes beamM itself.
 */
using RalnoDor.GeometryAnalyzer.Models;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IConnectedParsedBeamsCollector
    {
        List<ConnectedParsedBeamInfo> CollectConnectedBeams(IParsedBeam beamM, List<IParsedBeam> otherBeams);
    }
    
}
