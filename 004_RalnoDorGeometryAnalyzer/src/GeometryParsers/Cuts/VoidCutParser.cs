/*
 * Parser that ignores its inputs and returns a new empty list on every Calculate call, so placing
 * it anywhere contributes no cuts to a result.
 */
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    /// <summary>
    /// Creates empty result - as void object
    /// </summary>
    public class VoidCutParser : ICutParser
    {
        public List<ICut> Calculate(IParsedElement element, CutInfo cutInfo)
        {
            return new List<ICut>();
        }
    }
}
