using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Picks a floor of the document or of its links: with Undifiend any point on it, else a point on a face of the
    /// layer type.
    /// </summary>
    public class FloorFaceSelectionFilter : ISelectionFilter
    {
        private readonly List<Document> _documents;
        private readonly LayerType _layerType;

        public FloorFaceSelectionFilter(List<Document> documents, LayerType layerType)
        {
            _documents = documents;
            _layerType = layerType;
        }

        public bool AllowElement(Element elem)
        {
            return elem is RevitLinkInstance || elem?.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_Floors;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            var face = FloorUtils.GetFaceAndFloorByReference(_documents, reference, _layerType, out HostObject floor, out Transform transform);
            return _layerType == LayerType.Undifiend ? floor != null : face != null;
        }
    }
}
