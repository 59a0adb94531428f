using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace RalnoDor.ElementUtils
{
    /// <summary>
    /// What the user has selected or picks.
    /// </summary>
    public static class SelectionUtils
    {
        /// <summary>
        /// Asks the user to pick what the filter allows; null where the user cancels.
        /// </summary>
        public static Reference PromptUserToSelectAndGetReference(UIApplication application, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            try
            {
                return application.ActiveUIDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            return null;
        }

        /// <summary>
        /// Asks the user to pick what the filter allows; where the user cancels, null, or (throwIfCancelled) the
        /// cancellation is thrown.
        /// </summary>
        public static Element PromptUserToSelectInModel(this UIDocument uiDocument, ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt, bool throwIfCancelled)
        {
            try
            {
                return uiDocument.Document.GetElement(uiDocument.Selection.PickObject(objectType, selectionFilter, statusPrompt));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) when (!throwIfCancelled)
            {
            }
            return null;
        }

        public static void ClearSelection(this UIDocument uiDocument)
        {
            uiDocument.Selection.SetElementIds(new List<ElementId>());
        }

        /// <summary>
        /// Selects the elements, in place of the selection or (addToSelection) beside it.
        /// </summary>
        public static void SelectElements(this UIDocument uiDocument, List<ElementId> elementIds, bool addToSelection)
        {
            uiDocument.Selection.SetElementIds((addToSelection ? uiDocument.Selection.GetElementIds() : new List<ElementId>()).Union(elementIds).ToList());
        }

        /// <summary>
        /// Regenerates the document, so the view shows its changes.
        /// </summary>
        public static void RegenerateWithRefreshActiveView(this UIDocument uiDocument)
        {
            uiDocument.Document.Regenerate();
        }

        public static List<Element> GetSelectionElements(UIDocument uiDocument)
        {
            return uiDocument.Selection.GetElementIds().Select(x => uiDocument.Document.GetElement(x)).ToList();
        }

        /// <summary>
        /// The selected elements of the categories with the ids given.
        /// </summary>
        public static List<Element> GetElementsFromSelection(this UIDocument uiDocument, List<int> categoryIds)
        {
            return GetSelectionElements(uiDocument)
                .Where(x => x?.Category != null && categoryIds.Contains(x.Category.Id.IntegerValue)).ToList();
        }
    }
}
