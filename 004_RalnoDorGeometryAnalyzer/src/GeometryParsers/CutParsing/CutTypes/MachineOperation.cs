using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A plain machine operation recognised from faces: an end cut, or a hole's pocket, with its sizes, angles and the
    /// measures across the element to its insertion point.
    /// </summary>
    public class MachineOperation : RectangularCut
    {
        public MachineOperation(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// Distance of the insertion point from crossMeasPlane1.
        /// </summary>
        public double CrossMeas1 { get; set; }

        /// <summary>
        /// Distance of the insertion point from crossMeasPlane2.
        /// </summary>
        public double CrossMeas2 { get; set; }

        public Plane crossMeasPlane1 { get; set; }

        public Plane crossMeasPlane2 { get; set; }

        /// <summary>
        /// The outline of the cut on the side it is made from.
        /// </summary>
        public List<Curve> CutEdgesOnCutPositionFace { get; set; }
    }
}
