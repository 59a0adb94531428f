using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// What an element is of.
    /// </summary>
    public static class ElementInfoUtils
    {
        /// <summary>
        /// The type of the element; null where it has none.
        /// </summary>
        public static ElementType GetElementType(this Element element)
        {
            return element.Document.GetElement(element.GetTypeId()) as ElementType;
        }

        public static Element GetObjectTypeAsElement(Element element)
        {
            return GetElementType(element);
        }
    }
}
