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

        public static Element GetObjectTypeAsElement(this Element element)
        {
            return GetElementType(element);
        }

        /// <summary>
        /// A key the elements of one family and category share: a family instance's family name (else the type's
        /// name) and the category id.
        /// </summary>
        public static string GetElementUniqueSpecificIdByFamilyNameAndCategory(Element element)
        {
            var type = element.GetElementType();
            return ((type as FamilySymbol)?.FamilyName ?? type?.Name) + "-" + element.Category?.Id.IntegerValue;
        }
    }
}
