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
        /// The selected elements of the categories with the ids given.
        /// </summary>
        public static List<Element> GetElementsFromSelection(this UIDocument uiDocument, List<int> categoryIds)
        {
            return uiDocument.Selection.GetElementIds().Select(x => uiDocument.Document.GetElement(x))
                .Where(x => x?.Category != null && categoryIds.Contains(x.Category.Id.IntegerValue)).ToList();
        }
    }
}
