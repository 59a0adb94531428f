/*
 * Defines a contract that computes the markings of one parsed beam. BeamsPositionAnalyzer caches
 * the result under the "Markings" key.
 */
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IMarkingInfoCollector
    {
        List<MarkingInfo> CalculateBeamMarkings(IParsedBeam beamM);
    }
}
