/*
 * Defines a contract that searches one parsed beam for structural connectors. The method returns
 * nothing, so its results must be recorded elsewhere.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    public interface ICutsByDetailOnBeamCollector
    {
        void SearchForStructuralConnectorsOnBeam(IParsedBeam parsedBeam);
    }
}
