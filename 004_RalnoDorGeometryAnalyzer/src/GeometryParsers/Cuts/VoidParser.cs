/*
 * Chain terminator whose Calculate returns a new empty list regardless of input. Its Calculate
 * never reads Predicate, Next or CutParser, which are plain settable slots.
 */
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts
{
    //Void element - creates empty result - as void object
    public class VoidParser : IChainedCutParser
    {
        public List<ICut> Calculate(IParsedElement beam, CutInfo cutInfo)
        {
            return new List<ICut>();
        }

        /// <summary>
        /// Returns true for every input, including nulls.
        /// </summary>
        public static bool VoidPredicate(IParsedElement beam, CutInfo cutInfo)
        {
            return true;
        }

        #region IChainedCutParser members

        public System.Func<IParsedElement, CutInfo, bool> Predicate
        {
            get;
            set;
        }

        public IChainedCutParser Next
        {
            get;
            set;
        }

        public ICutParser CutParser
        {
            get;
            set;
        }

        #endregion
    }
}
