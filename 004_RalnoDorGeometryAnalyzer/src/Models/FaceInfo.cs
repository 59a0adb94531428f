using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face of a parsed element's solid, with the point the bounding tests measure it by.
    /// </summary>
    public class FaceInfo
    {
        /// <summary>
        /// The face itself.
        /// </summary>
        public Face F { get; set; }

        /// <summary>
        /// The face's centre: the middle of its edge points.
        /// </summary>
        public XYZ C { get; set; }
    }
}
