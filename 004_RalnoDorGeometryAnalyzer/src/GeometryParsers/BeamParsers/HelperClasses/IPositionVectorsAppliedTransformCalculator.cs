/*
 * Defines a contract for applying a transform to a PositionVectors value. The method returns void,
 * so its effect must show through pv.
 */
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.HelperClasses
{
    public interface IPositionVectorsAppliedTransformCalculator
    {
        void ApplyTransform(PositionVectors pv);
    }
}
