using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// Where a connected beam meets a side of a parsed beam: the contact point, the side, and the
    /// outline of the connected beam on that side.
    /// </summary>
    public class MarkingInfo
    {
        /// <summary>
        /// The unique id of the connected beam that makes the marking.
        /// </summary>
        public string MarkedUID { get; set; }

        public IParsedBeam Beam { get; set; }

        /// <summary>
        /// Which end of the connected beam touches: Left or Right.
        /// </summary>
        public CutPosition BeamEndPosition { get; set; }

        /// <summary>
        /// Where the connected beam's centre line meets the marked side.
        /// </summary>
        public XYZ Point { get; set; }

        /// <summary>
        /// The marked side of the parsed beam.
        /// </summary>
        public CutPosition Position { get; set; }

        /// <summary>
        /// The connected beam's outline on the marked side.
        /// </summary>
        public List<Curve> Loop { get; set; }

        public List<Curve> PerpedicularCurvesToLc { get; set; }

        /// <summary>
        /// The outline's edges across the parsed beam, stretched over the side's full width.
        /// </summary>
        public List<Curve> PerpedicularCurvesToLcFullWidth { get; set; }

        public Curve CenterParallelCurve { get; set; }

        public List<Curve> ParallelCurvesToLc { get; set; }

        public Curve CenterCurvePerpedicularToLc { get; set; }
    }
}
