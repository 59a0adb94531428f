using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A cut into one side of the element with a rectangular outline: its sizes, the point it is
    /// inserted at and the side planes it is measured between.
    /// </summary>
    public abstract class RectangularCut : CutBase
    {
        protected RectangularCut()
        {
        }

        protected RectangularCut(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// The direction the angle is measured to.
        /// </summary>
        public XYZ AngleDir { get; set; }

        public double Bevel { get; set; }
        public double CutDepth { get; set; }
        public double CutLenght { get; set; }
        public double CutWidth { get; set; }
        public XYZ InsertionPoint { get; set; }

        /// <summary>
        /// The point the depth is measured at.
        /// </summary>
        public XYZ DepthPoint { get; set; }

        /// <summary>
        /// Distance of the insertion point from the reference (right) side plane.
        /// </summary>
        public double DistanceFromReferenceSide { get; set; }

        public Plane LeftSidePlane { get; set; }
        public Plane RightSidePlane { get; set; }
    }
}
