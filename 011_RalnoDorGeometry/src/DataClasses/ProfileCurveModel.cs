using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.DataClasses
{
    /// <summary>
    /// A profile's outline split into its four sides, with the line that runs along it from left to right.
    /// </summary>
    public class ProfileCurveModel
    {
        #region Properties

        public List<Curve> LeftSideCurves { get; set; } = new List<Curve>();
        public List<Curve> RightSideCurves { get; set; } = new List<Curve>();
        public List<Curve> BottomCurves { get; set; } = new List<Curve>();
        public List<Curve> TopCurves { get; set; } = new List<Curve>();

        /// <summary>
        /// The line along the profile from its left to its right end.
        /// </summary>
        public Curve LeftToRightLine { get; set; }

        /// <summary>
        /// The curves of all sides: left, top, right, then bottom.
        /// </summary>
        public List<Curve> AllCurves => LeftSideCurves.Concat(TopCurves).Concat(RightSideCurves).Concat(BottomCurves).ToList();

        #endregion

        #region Ctors

        public ProfileCurveModel()
        {
        }

        public ProfileCurveModel(List<Curve> bottomCurves, List<Curve> leftSideCurves, List<Curve> rightSideCurves, List<Curve> topCurves)
        {
            BottomCurves = bottomCurves;
            LeftSideCurves = leftSideCurves;
            RightSideCurves = rightSideCurves;
            TopCurves = topCurves;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves every side and the left-to-right line by the transform.
        /// </summary>
        public void ApplyTransform(Transform transform)
        {
            LeftSideCurves = LeftSideCurves.Select(x => x.CreateTransformed(transform)).ToList();
            RightSideCurves = RightSideCurves.Select(x => x.CreateTransformed(transform)).ToList();
            BottomCurves = BottomCurves.Select(x => x.CreateTransformed(transform)).ToList();
            TopCurves = TopCurves.Select(x => x.CreateTransformed(transform)).ToList();
            LeftToRightLine = LeftToRightLine?.CreateTransformed(transform);
        }

        #endregion
    }
}
