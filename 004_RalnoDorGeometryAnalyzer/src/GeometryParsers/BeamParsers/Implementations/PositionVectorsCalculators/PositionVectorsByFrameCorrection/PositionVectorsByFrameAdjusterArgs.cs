using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.ValueObjects;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.PositionVectorsCalculators.PositionVectorsByFrameCorrection
{
    /// <summary>
    /// What a frame adjuster turns a member's vectors by: the frame's vectors and bounding planes,
    /// the member and its own vectors.
    /// </summary>
    public class PositionVectorsByFrameAdjusterArgs
    {
        public FrameVectorBase FrameVectors { get; }
        public BoundingPlanes FrameBP { get; }
        public Element Member { get; }
        public PositionVectors PV { get; }

        public PositionVectorsByFrameAdjusterArgs(FrameVectorBase frameVectors, BoundingPlanes frameBP, Element member, PositionVectors pv)
        {
            FrameVectors = frameVectors;
            FrameBP = frameBP;
            Member = member;
            PV = pv;
        }
    }
}
