using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// The element's solids as the extraction function gives them, joined into one where there are more.
    /// </summary>
    public class JoinedSolidExtractor : ISolidExtractor
    {
        public List<Solid> Get(Element e, Transform t, Func<Element, Transform, List<Solid>> solidExtractor)
        {
            var solids = solidExtractor(e, t);
            if (solids.Count < 2)
            {
                return solids;
            }
            return new List<Solid>() { solids.Skip(1).Aggregate(solids[0], (joined, x) => BooleanOperationsUtils.ExecuteBooleanOperation(joined, x, BooleanOperationsType.Union)) };
        }
    }
}
