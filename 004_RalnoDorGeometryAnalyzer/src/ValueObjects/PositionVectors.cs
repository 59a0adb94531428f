using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// The outward directions of an element's six sides. The machining-side names stand for the
    /// same vectors as in BoundingPlanes: FenceSide is Top, FenceSideOp is Bottom, TopSide is Front
    /// and TableSide is Back.
    /// </summary>
    public class PositionVectors
    {
        public XYZ Left { get; set; }
        public XYZ Right { get; set; }
        public XYZ Top { get; set; }
        public XYZ Bottom { get; set; }
        public XYZ Front { get; set; }
        public XYZ Back { get; set; }

        public XYZ FenceSide { get => Top; set => Top = value; }
        public XYZ FenceSideOp { get => Bottom; set => Bottom = value; }
        public XYZ TopSide { get => Front; set => Front = value; }
        public XYZ TableSide { get => Back; set => Back = value; }

        /// <summary>
        /// The transform the vectors were last turned by.
        /// </summary>
        public Transform AppliedTransform { get; set; } = Transform.Identity;

        /// <summary>
        /// The directions as a frame: Left to Right, Bottom to Top, and Front as the normal.
        /// </summary>
        public FrameVectorBase FrameVectorsBase => new FrameVectorBase { LeftToRight = Right, BottomToTop = Top, Normal = Front };

        public PositionVectors Clone() => (PositionVectors)MemberwiseClone();

        /// <summary>
        /// Turns every vector by the transform and keeps it as AppliedTransform.
        /// </summary>
        public void GetTransformTo(Transform t)
        {
            Left = t.OfVector(Left);
            Right = t.OfVector(Right);
            Top = t.OfVector(Top);
            Bottom = t.OfVector(Bottom);
            Front = t.OfVector(Front);
            Back = t.OfVector(Back);
            AppliedTransform = t;
        }

        /// <summary>
        /// A quarter turn about the length: the fence sides take the table and top sides' places
        /// and the other way round (Front to Top, Top to Back, Back to Bottom, Bottom to Front).
        /// </summary>
        public void SwapSides()
        {
            var top = Top;
            Top = Front;
            Front = Bottom;
            Bottom = Back;
            Back = top;
        }
    }
}
