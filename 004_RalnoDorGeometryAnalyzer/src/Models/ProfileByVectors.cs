using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A profile on a plane traced from its curves: the outer contour split into sides by the position vectors, and
    /// the loops inside it.
    /// </summary>
    public class ProfileByVectors
    {
        #region Properties

        /// <summary>
        /// The outer contour.
        /// </summary>
        public List<Curve> ContourLoop { get; set; } = new List<Curve>();

        public List<Curve> LeftSide { get; set; } = new List<Curve>();
        public List<Curve> RightSide { get; set; } = new List<Curve>();
        public List<Curve> BottomSide { get; set; } = new List<Curve>();
        public List<Curve> TopSide { get; set; } = new List<Curve>();

        /// <summary>
        /// The loops inside the contour: openings, and runs of the contour that go inside it.
        /// </summary>
        public List<List<Curve>> InnerLoops { get; set; } = new List<List<Curve>>();

        /// <summary>
        /// The inner loops that close on themselves: the openings.
        /// </summary>
        public List<List<Curve>> InnerClosedLoops => InnerLoops.FindAll(x => x.CheckIfLoopIsClosed());

        /// <summary>
        /// The inner loops that do not close: runs of the contour that go inside it, as a cut-out from an edge.
        /// </summary>
        public List<List<Curve>> InnerContourCurves => InnerLoops.FindAll(x => !x.CheckIfLoopIsClosed());

        #endregion
    }
}
