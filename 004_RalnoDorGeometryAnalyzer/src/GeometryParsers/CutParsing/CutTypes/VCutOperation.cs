using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A V cut at an end of the element: two faces meeting along an edge across it, each with its angle and bevel.
    /// </summary>
    public class VCutOperation : CutBase
    {
        public VCutOperation(CutInfo cutData) : base(cutData)
        {
        }

        public double Angle1 { get; set; }
        public double Angle2 { get; set; }
        public double Bevel1 { get; set; }
        public double Bevel2 { get; set; }

        /// <summary>
        /// The second face's distance from the start, where it differs from the first's.
        /// </summary>
        public double DistanceFromStart2 { get; set; }

        public double CrossMeas1 { get; set; }
        public double CrossMeas2 { get; set; }
        public double CutCenterDistanceFromLeftSide { get; set; }
        public double CutCenterDistanceFromRightSide { get; set; }

        /// <summary>
        /// The way the cut faces: away from the end it is on.
        /// </summary>
        public VectorDirection Orientation { get; set; }

        /// <summary>
        /// The sides the angles and distances are measured from.
        /// </summary>
        public CutPosition ReferenceSide1 { get; set; }
        public CutPosition ReferenceSide2 { get; set; }
    }
}
