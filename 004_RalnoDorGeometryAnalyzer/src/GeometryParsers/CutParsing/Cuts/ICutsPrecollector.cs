/*
 * Defines a contract that gathers candidate cuts for a parsed element from a face list. It returns
 * them and also exposes a settable Cuts list.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Models;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    public interface ICutsPrecollector
    {
        List<CutInfo> Cuts { get; set; }
        List<CutInfo> CollectPossibleCuts(IParsedElement parsedElement, List<FaceInfo> allFacesCur);
    }
}
