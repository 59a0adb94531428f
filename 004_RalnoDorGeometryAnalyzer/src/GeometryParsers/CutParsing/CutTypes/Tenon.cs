using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A tenon on an end of the element.
    /// </summary>
    public class Tenon : CutBase, IDovetailTenonBaseCut
    {
        #region IDovetailTenonBaseCut

        /// <summary>
        /// The middle of the tenon's head.
        /// </summary>
        public XYZ Point { get; set; }

        /// <summary>
        /// The matching point on the opposite side.
        /// </summary>
        public XYZ PointOposite { get; set; }

        /// <summary>
        /// The end the tenon stands on.
        /// </summary>
        public VectorDirection Orientation { get; set; }

        #endregion

        public double Bevel { get; set; }
        public Plane LeftSidePlane { get; set; }
        public Plane RightSidePlane { get; set; }
        public double Width { get; set; }
        public double Length { get; set; }
        public double Depth { get; set; }

        /// <summary>
        /// Depth from the tenon's start point back to the cut position plane.
        /// </summary>
        public double StartDepth { get; set; }

        /// <summary>
        /// Depth from the tenon's end point on to the opposite side.
        /// </summary>
        public double EndDepth { get; set; }

        public double Radius { get; set; }
        public double Offset { get; set; }
        public double Rotation { get; set; }

        /// <summary>
        /// Distance of the tenon's head from the reference (right) side plane.
        /// </summary>
        public double CrossMeas { get; set; }

        public double DistanceFromReferenceSide { get; set; }

        public TenonShape Shape { get; set; }
    }
}
