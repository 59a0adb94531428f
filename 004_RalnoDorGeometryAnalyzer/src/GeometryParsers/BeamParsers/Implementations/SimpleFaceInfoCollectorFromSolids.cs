using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    /// <summary>
    /// Every face of the solids, with its centre, joined to the faces it shares an edge with.
    /// </summary>
    public class SimpleFaceInfoCollectorFromSolids : IValueProvider<List<Solid>, List<FaceInfo>>
    {
        public List<FaceInfo> Provide(List<Solid> solids)
        {
            var faces = solids.SelectMany(SolidUtilities.GetSolidFaces).Select(x => new FaceInfo() { F = x, C = FaceUtils.GetFaceCenter(x, null) }).ToList();
            JoinedFacesInfo.CollectJoinedFaces(faces);
            return faces;
        }
    }
}
