using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A longitudinal rip cut: the element sawn along its length.
    /// </summary>
    public class RipCut : CutBase
    {
        public RipCut(CutInfo cutData) : base(cutData)
        {
        }

        /// <summary>
        /// The plane the saw runs in.
        /// </summary>
        public Plane CutDatumPlane { get; set; }

        /// <summary>
        /// The side plane the cut is measured from.
        /// </summary>
        public Plane ReferenceSidePlane { get; set; }

        public double DistanceFromReferenceSide { get; set; }
        public double Depth { get; set; }
    }
}
