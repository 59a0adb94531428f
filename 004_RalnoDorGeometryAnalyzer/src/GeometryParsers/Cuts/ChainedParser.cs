/*
 * Runs one link in a chain of cut parsers. A link calls its own cut parser only when its predicate
 * accepts the element and cut info. If that produces nothing, it passes the same inputs to the
 * next link.
 */
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    public class ChainedParser : IChainedCutParser
    {
            public Func<IParsedElement, CutInfo, bool> Predicate { get; set; }

            public IChainedCutParser Next { get; set; }

            public ICutParser CutParser { get; set; }

            public List<ICut> Calculate(IParsedElement beam, CutInfo cutInfo)
            {
                var beamCuts = new List<ICut>();
                if (Predicate(beam, cutInfo))
                {
                    beamCuts = CutParser.Calculate(beam, cutInfo);
                }
                // The next link runs when IsNullOrEmptyIList reports the result as empty, whether
                // or not the predicate ran. The last link returns whatever it has, which may be an
                // empty list.
                if (beamCuts.IsNullOrEmptyIList() && Next != null)
                {
                    beamCuts = Next.Calculate(beam, cutInfo);
                }
                return beamCuts;
            }
        }
}
