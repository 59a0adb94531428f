/*
 * Looks up elements by id in one document or in the first of several documents that holds them,
 * and gathers elements of a category or class through a filtered collector into lists. The
 * category queries leave element types out, while the class queries do not filter them out and
 * keep whatever the class matches.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Finding elements in documents.
    /// </summary>
    public static class CollectorUtils
    {
        public static Element GetElement(Document document, ElementId id)
        {
            // A null id gives null without touching the document.
            return id == null ? null : document.GetElement(id);
        }

        public static Element GetElement(Document document, int id)
        {
            return GetElement(document, new ElementId(id));
        }

        /// <summary>
        /// The element of the reference in the first of the documents that holds it.
        /// </summary>
        public static Element GetElement(List<Document> documents, Reference reference)
        {
            return GetElement(documents, reference.ElementId);
        }

        public static Element GetElement(List<Document> documents, ElementId id)
        {
            // Asks the documents in list order, lazily, stopping at the first hit, so the same id
            // in a later document is never reached.
            return documents.Select(x => GetElement(x, id)).FirstOrDefault(x => x != null);
        }

        public static List<Element> GetElementsOfCategory(this Document document, BuiltInCategory category)
        {
            return new FilteredElementCollector(document).OfCategory(category).WhereElementIsNotElementType().ToElements().ToList();
        }

        public static List<Element> GetElementsOfCategory(Document document, Category category)
        {
            return new FilteredElementCollector(document).OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements().ToList();
        }

        /// <summary>
        /// The elements of the class (walls, family instances, ...).
        /// </summary>
        public static List<Element> GetElementsOfCategoryClass(Document document, System.Type type)
        {
            return new FilteredElementCollector(document).OfClass(type).ToElements().ToList();
        }

        public static List<T> GetElements<T>(Document document) where T : Element
        {
            // The cast relies on every element the class filter yields being a T.
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>().ToList();
        }
    }
}
