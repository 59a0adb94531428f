/*
 * Matches categories to built-in categories by casting between their integer ids and the
 * enumeration.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class CategoryUtils
    {
        public static bool IsElementOfCategory(Element element, BuiltInCategory category)
        {
            // A null element or a category-less one gives false.
            return element?.Category != null && element.Category.Id.IntegerValue == (int)category;
        }

        public static BuiltInCategory GetBuiltInCategory(this Category category)
        {
            return (BuiltInCategory)category.Id.IntegerValue;
        }
    }
}
