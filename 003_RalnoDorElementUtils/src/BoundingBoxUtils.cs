using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// The boxes around elements.
    /// </summary>
    public static class BoundingBoxUtils
    {
        /// <summary>
        /// The outline of the box, or null where there is no box.
        /// </summary>
        public static Outline GetOutline(BoundingBoxXYZ boundingBox)
        {
            return boundingBox == null ? null : new Outline(boundingBox.Min, boundingBox.Max);
        }

        /// <summary>
        /// The middle of the element's box, or null where it has none.
        /// </summary>
        public static XYZ GetBoundingBoxMidPoint(this Element element)
        {
            var boundingBox = element.get_BoundingBox(null);
            return boundingBox == null ? null : (boundingBox.Min + boundingBox.Max) / 2;
        }
    }
}
