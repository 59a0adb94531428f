using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.PositionVectorsCalculators.PositionVectorsByFrameCorrection
{
    /// <summary>
    /// Gives a member's position vectors turned to agree with the frame it stands in.
    /// </summary>
    public interface IPositionVectorsByFrameAdjuster : IValueProvider<PositionVectorsByFrameAdjusterArgs, PositionVectors>
    {
    }
}
