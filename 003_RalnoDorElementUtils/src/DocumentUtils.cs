using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// Documents and their links.
    /// </summary>
    public static class DocumentUtils
    {
        public static bool IsDocumentsEqual(Document document1, Document document2)
        {
            return ReferenceEquals(document1, document2);
        }

        /// <summary>
        /// Deletes the element and returns the ids of all elements deleted with it.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Document document, ElementId id)
        {
            return document.Delete(id);
        }

        /// <summary>
        /// Deletes the element from its document and returns the ids of all elements deleted with it.
        /// </summary>
        public static ICollection<ElementId> DeleteElement(this Element element)
        {
            return element.Document.Delete(element.Id);
        }

        public static ICollection<ElementId> DeleteElement(this Document document, Element element)
        {
            return document.Delete(element.Id);
        }

        /// <summary>
        /// Whether the document is the one open in the application's active view.
        /// </summary>
        public static bool IsActiveUIDocument(this UIApplication uiApp, Document document)
        {
            return IsDocumentsEqual(uiApp.ActiveUIDocument?.Document, document);
        }

        /// <summary>
        /// The document and the documents linked into it.
        /// </summary>
        public static List<Document> GetAllDocuments(this Document document)
        {
            var documents = new List<Document>() { document };
            documents.AddRange(new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>()
                .Select(x => x.GetLinkDocument()).Where(x => x != null && !documents.Contains(x)).Distinct());
            return documents;
        }

        /// <summary>
        /// The first view type of the family of views (drafting, floor plan, ...); null where the document has none.
        /// </summary>
        public static ViewFamilyType GetViewFamilyType(this Document document, ViewFamily viewFamily)
        {
            return new FilteredElementCollector(document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(x => x.ViewFamily == viewFamily);
        }
    }
}
