/*
 * Defines a contract that computes position vectors for an element under a given transform.
 */
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces
{
    public interface IPositionVectorsCalculator
    {
        PositionVectors Calculate(Element element, Transform t);
    }
    
}
