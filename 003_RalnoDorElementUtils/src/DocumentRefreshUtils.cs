using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class DocumentRefreshUtils
    {
        /// <summary>
        /// Brings the document's geometry up to date with the changes made.
        /// </summary>
        public static void RegenerateDocument(this Document document)
        {
            document.Regenerate();
        }
    }
}
