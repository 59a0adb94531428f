using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A housing: a pocket cut into one side of the element.
    /// </summary>
    public class HousingCut : RectangularCut
    {
        public HousingCut(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// The face at the bottom of the housing.
        /// </summary>
        public FaceInfo CenterFace { get; set; }

        public double RotationAngle { get; set; }
    }
}
