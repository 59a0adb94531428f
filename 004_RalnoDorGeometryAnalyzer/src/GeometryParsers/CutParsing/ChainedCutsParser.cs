/*
 * Turns a parsed element's initial cutouts into cuts by giving each cutout, with its host
 * attached, to one rule chain and collecting the results. A cutout that yields nothing and has
 * exactly one cylindrical face among more than two gets those faces removed and one retry.
 */
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.Utilities;
namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing
{
    /// <summary>
    /// Cut parser, that has rule to check if its rule fits parse type, if not go next parser 
    /// One rule -> one parser to parse specific type of cut data
    /// </summary>
    public class ChainedCutsParser : IChainedCutsParser
    {
        #region IChainedCutsParser properties

        /// <summary>
        /// Result of the latest AnalyzeElementForCuts call; null before the first call and replaced
        /// by a new list on each call.
        /// </summary>
        public List<ICut> Cuts { get; set; }

        /// <summary>
        /// Head of the rule chain; must be set before analysis, because any element with cutouts
        /// calls Calculate on it.
        /// </summary>
        public IChainedCutParser ParserRules { get; set; }
        #endregion
        
        #region IChainedCutsParser implimentation

        public List<ICut> AnalyzeElementForCuts(IParsedElement parsedElement)
        {
            Cuts = new List<ICut>();

            if (parsedElement != null)
            {
                if (!parsedElement.InitialCutouts.IsNullOrEmptyIList())
                {
                    // All cutouts get their host before any of them is parsed.
                    parsedElement.InitialCutouts.ForEach(x=>
                    {
                        x.HostSolidData = parsedElement;
                    });

                    //Try some parsers
                    parsedElement.InitialCutouts.ForEach(p =>
                        {
                            var res = ParserRules.Calculate(parsedElement, p);
                            if (!res.IsNullOrEmptyIList())
                            {
                                Cuts.AddRange(res);
                            }
                            else
                            {//remove cylindrical faces from consideration
                                // Example: 5 faces with one cylindrical face leads to a retry; 2
                                // faces, or two cylindrical faces, yields no cut. Faces are
                                // removed from the cutout itself, and AllFaces is only counted.
                                if (p.AllFaces.Count > 2 && p.AllFaces.FindAll(fi => fi.F is Autodesk.Revit.DB.CylindricalFace).Count == 1)
                                {
                                    p.CutFaces.RemoveAll(fi => fi.F is Autodesk.Revit.DB.CylindricalFace);
                                    p.CutFacesOnSamePlanes.RemoveAll(fi => fi.F is Autodesk.Revit.DB.CylindricalFace);

                                    var retryRes = ParserRules.Calculate(parsedElement, p);
                                    // Only a null retry is skipped; an empty retry list adds
                                    // nothing.
                                    if (retryRes != null)
                                    {
                                        Cuts.AddRange(retryRes);
                                    }
                                }
                            }
                        });
                }
                
            }

            return Cuts;
        }
        #endregion
    }
}
