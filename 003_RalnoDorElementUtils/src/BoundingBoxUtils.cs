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
        /// <summary>
        /// Makes the points the least and the greatest corner of the box they span, axis by axis.
        /// </summary>
        public static void FixBBoxMinMax(ref XYZ min, ref XYZ max)
        {
            var least = new XYZ(System.Math.Min(min.X, max.X), System.Math.Min(min.Y, max.Y), System.Math.Min(min.Z, max.Z));
            max = new XYZ(System.Math.Max(min.X, max.X), System.Math.Max(min.Y, max.Y), System.Math.Max(min.Z, max.Z));
            min = least;
        }

        public static XYZ GetBoundingBoxMidPoint(this Element element)
        {
            var boundingBox = element.get_BoundingBox(null);
            return boundingBox == null ? null : (boundingBox.Min + boundingBox.Max) / 2;
        }
    }
}
