using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes
{
    /// <summary>
    /// A drilled round hole, with its countersink where it has one.
    /// </summary>
    public class DrillCut : CutBase
    {
        public double Bevel { get; set; }
        public XYZ InsertionPoint { get; set; }
        public XYZ DepthPoint { get; set; }
        public double Depth { get; set; }
        public double Diameter { get; set; }
        public double Radius { get; set; }

        #region Cross measures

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

        #endregion

        #region Countersink

        public double CountersinkDepth { get; set; }

        /// <summary>
        /// The detail's "CNC Sink hole Depth" as written.
        /// </summary>
        public string CountersinkDepthType { get; set; }

        public double CountersinkDiam { get; set; }

        #endregion

        /// <summary>
        /// The detail's "CNC Splinter-Free" as written.
        /// </summary>
        public string SplinterFree { get; set; }
    }
}
