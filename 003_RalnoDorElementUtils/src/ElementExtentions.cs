using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Elements brought up to date, and the elements a dimension refers to.
    /// </summary>
    public static class ElementExtentions
    {
        /// <summary>
        /// Moves the element by a foot and back, so the host recomputes what depends on it (a dimension's segments).
        /// </summary>
        public static void MoveElementToRefresh(this Element element)
        {
            ElementTransformUtils.MoveElement(element.Document, element.Id, XYZ.BasisX);
            ElementTransformUtils.MoveElement(element.Document, element.Id, XYZ.BasisX.Negate());
        }

        /// <summary>
        /// The elements of the dimension's references, each once, in the order of the references.
        /// </summary>
        public static List<Element> GetElements(this Dimension dimension)
        {
            return dimension.References.Cast<Reference>().Select(x => dimension.Document.GetElement(x.ElementId)).Where(x => x != null).Distinct().ToList();
        }
    }
}
