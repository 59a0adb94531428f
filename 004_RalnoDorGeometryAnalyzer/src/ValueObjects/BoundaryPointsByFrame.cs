using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// The corner points of an element's outline in its frame: bottom and top, left and right.
    /// </summary>
    public class BoundaryPointsByFrame
    {
        public XYZ BLP { get; set; }
        public XYZ TLP { get; set; }
        public XYZ TRP { get; set; }
        public XYZ BRP { get; set; }
    }
}
