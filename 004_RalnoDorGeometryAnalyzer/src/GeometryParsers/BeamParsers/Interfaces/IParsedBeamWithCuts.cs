/*
 * Pairs a parsed beam with its cuts and with the details hosted on it. Each hosted detail is
 * itself an IParsedBeamWithCuts, so the structure nests to any depth.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IParsedBeamWithCuts
    {
        IParsedBeam ParsedBeam { get; set; }

        List<ICut> Cuts { get; set; }

        List<IParsedBeamWithCuts> HostedDetails { get; set; }
    }
}
