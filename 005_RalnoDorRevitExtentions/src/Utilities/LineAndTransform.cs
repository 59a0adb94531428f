using Autodesk.Revit.DB;

namespace RalnoDor.Revit.Extentions.Utilities
{
    /// <summary>
    /// A line of an element's geometry, with the transform that places it in the model.
    /// </summary>
    public class LineAndTransform
    {
        public LineAndTransform(Line line, Transform transform)
        {
            L = line;
            T = transform;
        }

        public Line L { get; }

        public Transform T { get; }
    }
}
