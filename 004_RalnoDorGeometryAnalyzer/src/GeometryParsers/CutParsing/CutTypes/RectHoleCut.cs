using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A rectangular hole or slot cut from one side of the element.
    /// </summary>
    public class RectHoleCut : RectangularCut
    {
        public RectHoleCut(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// The opening's outline on the cut position plane.
        /// </summary>
        public List<Curve> OpeningLoopOnPositionPlane { get; set; }

        public Curve LengthCurve { get; set; }
        public Curve WidthCurve { get; set; }
        public double Rotation { get; set; }

        /// <summary>
        /// The end of the element a cutout on the end is open to.
        /// </summary>
        public CutPosition EndCutPosition { get; set; }

        /// <summary>
        /// The centre line of the floor, from the cut face to the opposite face.
        /// </summary>
        public Line CenterFaceCenterLineFromCutPosToOposit { get; set; }
    }
}
