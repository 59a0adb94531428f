/*
 * Defines a contract that turns a parsed element into a list of cuts using ParserRules, the head
 * of a chain of IChainedCutParser links.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using System.Collections.Generic;


namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing
{
    public interface IChainedCutsParser
    {
        IChainedCutParser ParserRules { get; set; }
        List<ICut> AnalyzeElementForCuts(IParsedElement parsedElement);

    }
    
}
