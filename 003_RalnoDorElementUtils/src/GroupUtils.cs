using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class GroupUtils
    {
        /// <summary>
        /// The group the element is in; the invalid id where it is in none.
        /// </summary>
        public static ElementId GetGroupID(Element element)
        {
            return element.GroupId;
        }
    }
}
