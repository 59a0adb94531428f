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
    /// The planes that bound the faces' edges in the directions of the position vectors. The faces come already
    /// placed by the transform (the solids are taken with it), so the planes are not moved again.
    /// </summary>
    public class BoundingPlanesParser : IBoundingPlanesParser
    {
        public BoundingPlanes Parse(PositionVectors pv, List<FaceInfo> referenceData, Transform t)
        {
            return BoundingPlanes.Create(referenceData.SelectMany(x => x.F.GetEdgesAsCurves()).ToList(), pv);
        }
    }
}
