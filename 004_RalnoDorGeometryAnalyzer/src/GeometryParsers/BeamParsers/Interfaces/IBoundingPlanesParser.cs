/*
 * Defines a contract that computes a beam's bounding planes from its position vectors and
 * collected faces under transform t.
 */
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IBoundingPlanesParser
    {
        BoundingPlanes Parse(PositionVectors pv, List<FaceInfo> referenceData, Transform t  );
    }
}
