/*
 * Helpers for the sort-mark tools. They read a category from the current Revit selection, collect
 * all non-type instances of a category, and register the text shared parameter named by
 * SMConfig.ElementDataParameterName on every category that allows bound parameters. They also work
 * out, from a DataGridView selection, which elements, which category and which target parameter a
 * sort-mark run should use. The grid helper hands its results back through ref arguments and
 * returns true only when it could settle on a category.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RalnoDor.Revit.Extentions.Utilities;
using RalnoDor.Utilities;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses
{
    public class SortMarkCommon
    {

        /// <summary>
        /// Walks the whole selection and keeps the category of the last element that has one, so a
        /// mixed selection gives whichever category comes last in enumeration order. An empty
        /// selection, or one where no element has a category, returns null. Exceptions from a
        /// single element are swallowed so that one element cannot stop the loop.
        /// </summary>
        public static Category GetCategoryFromSelectedElement(UIDocument doc)
        {
            Category category = null;
            foreach (Element element in SelectionUtils.GetSelectionElements(doc))
            {
                try
                {
                    if (element != null && element.Category != null)
                    {
                        category = element.Category;
                    }
                }
                catch
                {
                    // ignored
                }
            }
            return category;
        }

        /// <summary>
        /// Collects instances only, not element types, by category id. The result is cast with
        /// "as", which yields null when the returned collection is not a List&lt;Element&gt;.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, Category category)
        {
            return new FilteredElementCollector(doc).OfCategoryId(category.Id).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Same as the overload above, but filters by BuiltInCategory instead of a Category object.
        /// </summary>
        public static List<Element> GetElementsByCategory(Document doc, BuiltInCategory category)
        {
            return new FilteredElementCollector(doc).OfCategory(category).WhereElementIsNotElementType().ToElements() as List<Element>;
        }

        /// <summary>
        /// Builds a CategorySet of every category in the active document that allows bound
        /// parameters. It then creates a single text shared parameter in the SortMark group, using
        /// the shared parameter file name passed below.
        /// </summary>
        public static void CreateSharedParameters(SMConfig config, UIApplication app)
        {
            var cats = app.ActiveUIDocument.Document.Settings.Categories;

            CategorySet cs = new CategorySet();

            // The categories indexer can fail for BuiltInCategory values that the document does
            // not hold, so the try/catch skips those values instead of ending the loop.
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
            {
                try
                {
                    Category cat = cats[bic];
                    if (cat != null && cat.AllowsBoundParameters)
                    {
                        cs.Insert(cat);
                    }
                }
                catch
                {
                    // ignored
                }
            }

            Dictionary<string, RalnoDor.Revit.Extentions.Utilities.SharedParameters.Definition> parameterList = new Dictionary<string, RalnoDor.Revit.Extentions.Utilities.SharedParameters.Definition>();
            
            // The dictionary is keyed by parameter name, so this call defines exactly one
            // parameter: a text spec placed under Identity Data.
            parameterList[SMConfig.ElementDataParameterName]=new RalnoDor.Revit.Extentions.Utilities.SharedParameters.Definition(SMConfig.ElementDataParameterName, SpecTypeId.String.Text, cs, GroupTypeId.IdentityData, false, false);

            SharedParameters.CreateSharedParametersNew(app.ActiveUIDocument.Document, "T4R_SharedParameters.txt", SortMarkGlobalParameters.SortMarkSharedParameterGroup, parameterList, false, true, false, false, false, false);
        }
        
        /// <summary>
        /// Branches on the shape of the grid selection. Each branch reads the element id from a
        /// row's "Id" cell, casting it to int. Because category is ref, a non-null value passed in
        /// survives when no element supplies one. In the column and multi-row branches, that
        /// incoming value must also match every row's category, or the method returns false. Any
        /// exception returns false.
        /// </summary>
        public static bool SortMarkGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
            {
                try
                {
                    // A single cell: the clicked column's name is taken as the candidate
                    // parameter.
                    if (dg.SelectedCells.Count == 1)
                    {
                        bool foundNonEditableParameter = false;
                        Element element = null;
                        elements = new List<Element>();
                        parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                        element = CollectorUtils.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            category = element.Category;
                        }
                        StorageType storageType = 0;
                        if (element != null)
                        {
                            Parameter prm = element.GetParameter(parameterName);
                            if (prm != null)
                            {
                                // A parameter that is not a string, or that is read-only, marks
                                // the column as unusable for marking. The element is still added
                                // to the list in both cases.
                                if (prm.StorageType != StorageType.String)
                                    foundNonEditableParameter = true;
                                if (storageType == 0)
                                    storageType = prm.StorageType;
                                if (prm.StorageType != storageType)
                                    foundNonEditableParameter = true;
                                if (!prm.IsReadOnly)
                                {
                                    category = element.Category;
                                    elements.Add(element);
                                }
                                else
                                {
                                    elements.Add(element);
                                    foundNonEditableParameter = true;
                                }
                            }
                        }
                        if (category != null)
                        {
                            // When the column is unusable, parameterName is replaced by the text
                            // parameter InstaceTextParametersGetter returns for the category under
                            // the "SortMark" key. Both outcomes return true.
                            if (foundNonEditableParameter)
                            {
                                parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0, "");
                                return true;
                            }
                            else
                            {
                                return true;
                            }

                        }
                        return false;
                    }
                    else if (dg.SelectedRows.Count == 1 || DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        Element element = null;
                        elements = new List<Element>();
                        element = CollectorUtils.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
                        if (element.Category != null)
                        {
                            category = element.Category;
                            elements.Add(element);
                        }
                        if (category != null)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0, "");
                            return true;
                        }
                        return false;
                    }
                    else if (DgvUtils.IsSelectedCellsOnSameColumn(dg.SelectedCells))
                    {
                        Element element = null;
                        bool foundNonEditableParameter = false;
                        elements = new List<Element>();
                        parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
                        foreach (DataGridViewRow row in DgvUtils.GetSelectedRows(dg))
                        {
                            element = CollectorUtils.GetElement(doc, (int)row.Cells["Id"].Value);
                            if (element.Category != null)
                            {
                                if (category == null)
                                {
                                    category = element.Category;
                                }
                                else if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                            // Reset for every row, so the storage type is tracked per element
                            // rather than across the column.
                            StorageType storageType = 0;
                            if (element != null)
                            {
                                Parameter prm = element.GetParameter(parameterName);
                                if (prm != null)
                                {
                                    if (prm.StorageType != StorageType.String)
                                        foundNonEditableParameter = true;
                                    if (storageType == 0)
                                        storageType = prm.StorageType;
                                    if (prm.StorageType != storageType)
                                        foundNonEditableParameter = true;
                                    if (!prm.IsReadOnly)
                                    {
                                        category = element.Category;
                                        elements.Add(element);
                                    }
                                    else
                                    {
                                        elements.Add(element);
                                        foundNonEditableParameter = true;
                                    }
                                }
                            }
                        }
                        if (category != null)
                        {
                            if (foundNonEditableParameter)
                            {
                                parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0, "");
                                return true;
                            }
                            else
                            {
                                return true;
                            }

                        }
                        return false;
                    }
                    else if (dg.SelectedRows.Count > 1 || !DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
                    {
                        Element element = null;
                        elements = new List<Element>();
                        foreach (DataGridViewRow row in DgvUtils.GetSelectedRows(dg))
                        {
                            element = CollectorUtils.GetElement(doc, (int)row.Cells["Id"].Value);
                            if (element.Category != null)
                            {
                                elements.Add(element);
                                if (category == null)
                                {
                                    category = element.Category;
                                }
                                else if (category.Id != element.Category.Id)
                                {
                                    return false;
                                }
                            }
                        }
                        if (category != null)
                        {
                            parameterName = InstaceTextParametersGetter.GetTextParameter(doc, category, "SortMark", null, 0, 0, "");
                            return true;
                        }
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                // Reached only when none of the four selection tests holds.
                return false;
            }
    }
}
