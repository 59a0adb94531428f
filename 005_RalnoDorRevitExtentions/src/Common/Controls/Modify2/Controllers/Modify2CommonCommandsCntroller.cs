/*
 * Opens a category browser dialog to replace selected windows, skylights, doors or curtain-wall
 * elements, decides whether the window and door replace commands apply to a selection, and syncs
 * the element browser's marked entries with the model selection. Each replace task builds a
 * CategoryBrowserController, passes its methods to a CategoryBrowserForm as the OK and
 * keep-dimensions callbacks, initializes the form with that same controller, narrows the family
 * list and shows the form modally. The door and curtain-wall handlers run their task through the
 * shared task executor. FilterSelectedElements falls back to
 * GetSelectedElementsOfBrowserCategories when given no elements, then rebuilds the browser grid.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Common.Excecutors.AppDomainBasedStatic;
using RalnoDor.ElementExtentions;
using RalnoDor.Revit.Extentions.Common.Interfaces;
using RalnoDor.Revit.Extentions.Forms;
using RalnoDor.Utilities;
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using Autodesk.Revit.Attributes;

namespace RalnoDor.Revit.Extentions.Common.Controls.Modify2.Controllers
{
    public partial class Modify2CommonCommandsCntroller : ElementInfoControlerModify2, IModifyElementsController2
    {
        /// <summary>
        /// Chooses between a skylight and a window replacement based on the selection. When
        /// SelectionUtils reports that every selected element is a skylight, OK calls
        /// replaceWithSkylightCall and only families whose FAMILY_HOSTING_BEHAVIOR integer equals
        /// the pivot are listed. Otherwise OK calls replaceWithWindowCall, those families are
        /// excluded, and the type-name configuration button is shown.
        /// </summary>
        private void ReplaceWindowClickTask(object sender, EventArgs e)
        {
            var selectectedElementsIds = _elementBrowser.GetSelectedElements().GetElementIds();
            var rfaCategory = new ElementId(BuiltInCategory.OST_Windows);

            System.Windows.Forms.Form frm = new System.Windows.Forms.Form();

            var cf = new CategoryBrowserForm(null);


            if (SelectionUtils.isAllSelectedSkylights(selectectedElementsIds, _elementBrowser.uiApp))
            {

                CategoryBrowserController cb = new CategoryBrowserController();
                // The controller is initialized before its methods are registered as callbacks and
                // before the form receives it in Initialize; the family filter is applied only
                // after that.
                cb.Initialize(_elementBrowser.uiApp, rfaCategory, selectectedElementsIds, frm);
                cf.buttonOkCallBack(cb.replaceWithSkylightCall);
                cf.cbKeepOldDimensionsCallBack(cb.cbKeepOldDimensionsCheckedChanged);
                cf.Initialize(_elementBrowser.uiApp, rfaCategory, selectectedElementsIds, frm, cb);
                int constructionTypePivot = 4;
                cf.IncludeOnlyCategoryFamilyHavingBuiltinParameter(rfaCategory, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, StorageType.Integer, constructionTypePivot);
            }
            else
            {
                CategoryBrowserController cb = new CategoryBrowserController();
                cb.Initialize(_elementBrowser.uiApp, rfaCategory, selectectedElementsIds, frm);
                cf.buttonOkCallBack(cb.replaceWithWindowCall);
                cf.cbKeepOldDimensionsCallBack(cb.cbKeepOldDimensionsCheckedChanged);
                cf.Initialize(_elementBrowser.uiApp, rfaCategory, selectectedElementsIds, frm, cb);
                cf.buttonTypeNameConfigurationVisible(true);
                int constructionTypePivot = 4;
                cf.ExcludeCategoryFamilyHavingBuiltinParameter(rfaCategory, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, StorageType.Integer, constructionTypePivot);
            }

            cf.SetFormCaption(Localization.GetString("menuItemReplaceWindow"));

            // ShowDialog blocks this method until the user closes the form.
            cf.ShowDialog();
        }

        /// <summary>
        /// Returns true when the window replace command should apply. Every non-null element must
        /// belong to the active UI document, and the selection must either start with a window
        /// without mixing skylights and windows, or consist only of windows. An empty list returns
        /// false.
        /// </summary>
        public bool SetReplaceWindowVisible(List<Element> selectedElements, UIApplication uiApp)
        {
            int windowCategoryCount = 0;
            int selCount = selectedElements.Count;

            foreach (Element el in selectedElements)
            {
                // Null entries are skipped here and in the category loop below.
                if (el is null) continue;

                if (!DocumentUtils.IsActiveUIDocument(uiApp, el.Document))
                {
                    return false;
                }
            }

            // Only the first element's category is tested here. When it is a window, the rest of
            // the list is not category-checked in this branch, and the result depends only on the
            // skylight/window mix reported by SelectionUtils.
            if (selectedElements.Count > 0 && selectedElements[0] != null && selectedElements[0].Category != null &&
                selectedElements[0].Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
            {
                List<int> wids = selectedElements.GetElementIds();
                if (SelectionUtils.isAtLeastOneSkylightAndOneWindow(wids, _uiApp))
                {
                    return false;
                }

                bool isAllSkylights = SelectionUtils.isAllSelectedSkylights(wids, _uiApp);

                return true;
            }


            foreach (Element el in selectedElements)
            {
                if (el is null) continue;

                if (el.Category is null)
                {
                    return false;
                }

                if (el.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Windows)
                {
                    windowCategoryCount = windowCategoryCount + 1;
                }
            }

            // Nulls are skipped but still counted in selectedElements.Count, so any null entry
            // fails this check; for example [null, window, window] gives 2 against 3 and returns
            // false.
            if (windowCategoryCount == selectedElements.Count && windowCategoryCount != 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns true only when the list is non-empty and every element is in the active UI
        /// document, has a category and is a door; for example [door, door, wall] counts 2 against
        /// 3 and returns false. Any element failing the document or category test returns false at
        /// once.
        /// </summary>
        public bool SetReplaceDoorVisible(List<Element> selectedElements, UIApplication uiApp)
        {
            int windowCategoryCount = 0;
            int selCount = selectedElements.Count;

            foreach (Element el in selectedElements)
            {
                if (!DocumentUtils.IsActiveUIDocument(uiApp, el.Document))
                {
                    return false;
                }
                if (el.Category is null)
                {
                    return false;
                }

                if (el.Category.Id.IntegerValue == (int) BuiltInCategory.OST_Doors)
                {
                    windowCategoryCount = windowCategoryCount + 1;
                }
            }

            if (windowCategoryCount == selectedElements.Count && windowCategoryCount != 0)
            {
                return true;
            }


            return false;
        }

        private void ReplaceDoorClick(object sender, EventArgs e)
        {
            // Runs the door replacement task through the shared executor instead of calling it
            // directly; the curtain-wall command follows the same pattern.
            AppDomainBasedStatic.TaskExecutor.ExecuteTaskModalOrModless(() => { ReplaceDoorClickTask(sender, e); }, "");
        }

        private void ReplaceDoorClickTask(object sender, EventArgs e)
        {
            var allSelectedElements = _elementBrowser.GetSelectedElements();
            // Elements without a Location are dropped before their ids are collected, so only
            // located elements reach the controller and the form.
            allSelectedElements.RemoveAll(x => x.Location == null);

            var selectectedElementsIds = allSelectedElements.GetElementIds();
            var rfaCategory = new ElementId(BuiltInCategory.OST_Doors);
            System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
            var cf = new CategoryBrowserForm(null);
            
            CategoryBrowserController cb = new CategoryBrowserController();
            cb.Initialize(_uiApp, rfaCategory, selectectedElementsIds, frm);
            cf.buttonOkCallBack(cb.replaceWithDoorCall);
            cf.cbKeepOldDimensionsCallBack(cb.cbKeepOldDimensionsCheckedChanged);
            cf.Initialize(_uiApp, rfaCategory, selectectedElementsIds, frm, cb);
            
            cf.ShowKeepOldDimensionsCheckBox(true);
            cf.buttonTypeNameConfigurationVisible(true);
            cf.SetFormCaption(Localization.GetString("menuItemReplaceDoor"));

            cf.ShowDialog();
        }

        private void ReplaceCurtainWallClick(object sender, EventArgs e)
        {
            AppDomainBasedStatic.TaskExecutor.ExecuteTaskModalOrModless(() => { ReplaceCurtainWallClickTask(sender, e); }, "");
        }

        /// <summary>
        /// Targets the window category: OK calls replaceCurtainWallWithWindowCall, and families
        /// whose FAMILY_HOSTING_BEHAVIOR equals the pivot are excluded, as in the non-skylight
        /// window branch.
        /// </summary>
        private void ReplaceCurtainWallClickTask(object sender, EventArgs e)
        {
            var windIds = _elementBrowser.GetSelectedElements().GetElementIds();
            var windowCategory = new ElementId(BuiltInCategory.OST_Windows);
            System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
            var cf = new CategoryBrowserForm(null);

            CategoryBrowserController cb = new CategoryBrowserController();
            cb.Initialize(_uiApp, windowCategory, windIds, frm);
            cf.buttonOkCallBack(cb.replaceCurtainWallWithWindowCall);
            cf.cbKeepOldDimensionsCallBack(cb.cbKeepOldDimensionsCheckedChanged);
            cf.Initialize(_uiApp, windowCategory, windIds, frm, cb);
            int constructionTypePivot = 4;
            cf.ExcludeCategoryFamilyHavingBuiltinParameter(windowCategory, Autodesk.Revit.DB.BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, StorageType.Integer, constructionTypePivot);
            cf.ShowKeepOldDimensionsCheckBox(true);
            cf.buttonTypeNameConfigurationVisible(true);
            cf.SetFormCaption(Localization.GetString("menuItemReplaceCurtainWallWithWindow"));

            cf.ShowDialog();
        }

        /// <summary>
        /// Marks in the element browser the entries matching the given elements, or the model
        /// selection limited to the browser's categories when none are passed. It then redraws the
        /// grid under the first tree node.
        /// </summary>
        public void FilterSelectedElements(List<Element> es = null)
        {
            // Nothing is done when the tree has no nodes, since the grid is rebuilt under
            // Nodes[0].
            if (_elementBrowser.bidBrowser.treeView.Nodes.Count <= 0)
                return;

            var parentNode = _elementBrowser.bidBrowser.treeView.Nodes[0];

            var allItems = _elementBrowser._allElements;
            // The previous browser selection is replaced before the input is checked, so a return
            // at either empty check below leaves it empty without redrawing the grid.
            _elementBrowser.selectedElements = new HashSet<ElementInfoCS>();

            if (es.IsNullOrEmptyIList())
                es = GetSelectedElementsOfBrowserCategories();

            if (es.IsNullOrEmptyIList())
                return;

            foreach (var e in es)
            {
                var eInfo = new ElementInfoCS(e, true);

                var matchingItems =  allItems.Where(item => item.FullId == eInfo.FullId).ToList();

                // Entries are matched by FullId; an element with no match, or with several
                // matches, is skipped.
                if (matchingItems.Count != 1)
                    continue;

                var foundItem = matchingItems.FirstOrDefault();

                _elementBrowser.selectedElements.Add(foundItem);
            }

            var elTable = _elementBrowser.bidBrowser.GetTmpTable();
            _elementBrowser.bidBrowser.ViewGridRows(elTable, parentNode);
            _elementBrowser.bidBrowser.ShowTmpTable(elTable);
            // The after-select handler is called directly with null arguments once the new table
            // is shown, so the tree-selection handling reruns against the new selection.
            _elementBrowser.bidBrowser_TreeAfterSelect(null, null);
        }

        /// <summary>
        /// Returns the active document's selection after removing every element whose category id
        /// is not a key of the browser's category collection.
        /// </summary>
        public List<Element> GetSelectedElementsOfBrowserCategories()
        {
            var selEls = SelectionUtils.GetSelectionElements(_elementBrowser.uiApp.ActiveUIDocument);
            var allowedCategoies = _elementBrowser.GetAllElementsCategories();

            bool restart = true;

            while (restart)
            {
                restart = false;

                // Removing from a List<T> while enumerating it would throw, so each removal breaks
                // out and the scan restarts from the beginning. For example, with only doors
                // allowed, [wall, door] removes the wall on the first pass and finds nothing more
                // to remove on the second.
                foreach (var el in selEls)
                {
                    bool isAllowed = false;

                    foreach (var cat in allowedCategoies)
                    {
                        if (cat.Key == el.Category.Id.IntegerValue)
                        {
                            isAllowed = true;
                            break;
                        }
                    }

                    if (!isAllowed)
                    {
                        selEls.Remove(el);
                        restart = true;
                        break;
                    }
                }
            }

            return selEls;
        }

        /// <summary>
        /// Empty virtual method that derived controllers may override; the base version does
        /// nothing.
        /// </summary>
        public virtual void AfterInitalizeMenuCommands()
        {
            return;
        }
    }

}
