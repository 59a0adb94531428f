using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// A face of an element's geometry, with the element it belongs to.
    /// </summary>
    public class FaceAndTransfom
    {
        public Face Face { get; set; }

        public Element Element { get; set; }
    }
}
