/*
 * Reads a DataGridView selection into a category, a parameter name and a list of elements for
 * copying a value. The ref arguments are filled the same way as in the grid reader for elevations.
 * Any data type is accepted, and when a new parameter has to be chosen,
 * InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters supplies it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses;
using System.Windows.Forms;
using RalnoDor.Utilities;
using Ac.Gui;

namespace RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands
{
	public class CopyValue
	{
		#region Copy Value		
		/// <summary>
		/// Returns true once a category is known. It returns false when no category is found, when
		/// rows span different categories, or on any exception. The element in each row is found
		/// from its "Id" cell cast to int.
		/// </summary>
		public static bool CopyValueGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
		{
			try
			{
				// For single selected cell.
				if (dg.SelectedCells.Count == 1)
				{
					bool isReadOnly = false;
					Element firstSelectedElement = null;
					elements = new List<Element>();
					// The name of the clicked column is the parameter to copy into.
					parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
					firstSelectedElement = CollectorUtils.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
					if (firstSelectedElement.Category != null)
					{
						category = firstSelectedElement.Category;
					}
					if (firstSelectedElement != null)
					{
						Parameter firstSelectedParameter = ParameterUtilsAc.GetParameter(firstSelectedElement, parameterName);
						if (firstSelectedParameter != null)
						{

							// Only a read-only parameter, or a missing one that leaves the list
							// empty, makes the parameter name be chosen again. The data type is
							// never checked here.
							if (!firstSelectedParameter.IsReadOnly)
							{
								category = firstSelectedElement.Category;
								elements.Add(firstSelectedElement);
							}
							else
							{
								elements.Add(firstSelectedElement);
								isReadOnly = true;
							}
						}
					}
					if (category != null)
					{
						if (elements.Count == 0)
						{
							isReadOnly = true;
						}
						// Both branches return true; isReadOnly only decides whether parameterName
						// is replaced.
						if (isReadOnly)
						{
							parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID");
							return true;
						}
						else
						{
							return true;
						}
					}
					else
					{
						return false;
					}
				}
				// For one row selection or same row selection.
				else if (dg.SelectedRows.Count == 1 || DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
				{
					Element firstSelectedElement = null;
					elements = new List<Element>();
					firstSelectedElement = CollectorUtils.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
					if (firstSelectedElement.Category != null)
					{
						elements.Add(firstSelectedElement);
						category = firstSelectedElement.Category;
					}
					if (category != null)
					{
						parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID");
						return true;
					}
					else
					{
						return false;
					}
				}
				// For same column selection.
				else if (DgvUtils.IsSelectedCellsOnSameColumn(dg.SelectedCells))
				{
					Element firstSelectedElement = null;
					bool isReadOnly = false;
					elements = new List<Element>();
					parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex].Name;
					foreach (DataGridViewRow dataGridViewRow in DgvUtils.GetSelectedRows(dg))
					{
						firstSelectedElement = CollectorUtils.GetElement(doc, (int)dataGridViewRow.Cells["Id"].Value);
						if (firstSelectedElement.Category != null)
						{
							if (category == null)
							{
								category = firstSelectedElement.Category;
							}
							else
							{
								if (category.Id != firstSelectedElement.Category.Id)
								{
									return false;
								}
							}
						}
						if (firstSelectedElement != null)
						{
							Parameter firstSelectedParameter = ParameterUtilsAc.GetParameter(firstSelectedElement, parameterName);
							if (firstSelectedParameter != null)
							{
								if (!firstSelectedParameter.IsReadOnly)
								{
									category = firstSelectedElement.Category;
									elements.Add(firstSelectedElement);
								}
								else
								{
									elements.Add(firstSelectedElement);
									isReadOnly = true;
								}
							}
						}
					}
					if (category != null)
					{
						if (elements.Count == 0)
						{
							isReadOnly = true;
						}
						if (isReadOnly)
						{
							parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID");
							return true;
						}
						else
						{
							return true;
						}
					}
					else
					{
						return false;
					}
				}
				// For selected rows from diferent categories. For other type of selected cells.
				else if (dg.SelectedRows.Count > 1 || !DgvUtils.IsSelectedCellsOnSameRow(dg.SelectedCells))
				{
					Element firstSelectedElement = null;
					elements = new List<Element>();
					foreach (DataGridViewRow dataGridViewRow in DgvUtils.GetSelectedRows(dg))
					{
						firstSelectedElement = CollectorUtils.GetElement(doc, (int)dataGridViewRow.Cells["Id"].Value);
						if (firstSelectedElement.Category != null)
						{
							elements.Add(firstSelectedElement);
							if (category == null)
							{
								category = firstSelectedElement.Category;
							}
							else
							{
								if (category.Id != firstSelectedElement.Category.Id)
								{
									return false; // Exit if they are from diferent categories.
								}
							}

						}

					}
					if (category != null)
					{
						parameterName = InstaceTextParametersGetter.GetAllVisibleNotReadOnlyParameters(doc, category, "BID");
						return true;
					}
					else
					{
						return false;
					}
				}

			}
			catch { return false; }
			// Reached only when the selection matches none of the four cases.
			return false;
		} 
		#endregion
	}
}
