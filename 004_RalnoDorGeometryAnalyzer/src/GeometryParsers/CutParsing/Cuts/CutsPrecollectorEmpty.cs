/*
 * Implements ICutsPrecollector by ignoring its inputs and returning the Cuts list, which stays
 * empty unless a caller fills it.
 */
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    public class CutsPrecollectorEmpty : ICutsPrecollector
    {
        public List<CutInfo> Cuts { get; set; } = new List<CutInfo>();
        /// <summary>
        /// Returns the same list instance on every call, so changes a caller makes to the result
        /// also change Cuts.
        /// </summary>
        public List<CutInfo> CollectPossibleCuts(IParsedElement parsedElement, List<FaceInfo> allFacesCur)
        {
            return Cuts;
        }
    }
}
