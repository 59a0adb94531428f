using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// The directions of a frame (or of a member's own sides): along it, up it and out of it.
    /// </summary>
    public class FrameVectorBase
    {
        public XYZ LeftToRight { get; set; }

        public XYZ BottomToTop { get; set; }

        /// <summary>
        /// Out of the frame's face; the front side of a member.
        /// </summary>
        public XYZ Normal { get; set; }

        /// <summary>
        /// Whether the frame is turned over, so its members are turned half a turn to face it.
        /// </summary>
        public bool Fliped { get; set; }

        /// <summary>
        /// Turns the three directions by the transform.
        /// </summary>
        public void ApplyTransform(Transform transform)
        {
            LeftToRight = transform.OfVector(LeftToRight);
            BottomToTop = transform.OfVector(BottomToTop);
            Normal = transform.OfVector(Normal);
        }
    }
}
