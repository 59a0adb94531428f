using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A seat (lap) cut: a step cut into one side of the element.
    /// </summary>
    public class SeatCut : RectangularCut
    {
        public SeatCut(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// The face the seat's floor lies on.
        /// </summary>
        public FaceInfo CenterFace { get; set; }

        public XYZ CenterFaceNormal { get; set; }

        /// <summary>
        /// The line across the middle of the seat's floor, along its width.
        /// </summary>
        public Line CenterFaceCenterWidthCurve { get; set; }

        public double RotationAngle { get; set; }
    }
}
