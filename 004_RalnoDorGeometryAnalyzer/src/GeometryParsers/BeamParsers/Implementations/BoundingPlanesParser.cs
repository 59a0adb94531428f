using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// The planes that bound the faces' edges in the directions of the position vectors, moved by the transform
    /// where it is not the identity.
    /// </summary>
    public class BoundingPlanesParser : IBoundingPlanesParser
    {
        public BoundingPlanes Parse(PositionVectors pv, List<FaceInfo> referenceData, Transform t)
        {
            var bp = BoundingPlanes.Create(referenceData.SelectMany(x => x.F.GetEdgesAsCurves()).ToList(), pv);
            if (bp != null && t != null && !t.IsIdentity)
            {
                bp.ApplyTransform(t);
            }
            return bp;
        }
    }
}
