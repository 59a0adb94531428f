/*
 * Works out the elevation of Revit elements from a short code and writes it into a length
 * parameter on each element. It also checks that elements belong to the active UI document, and
 * reads a category, parameter name and element list from a DataGridView selection. The
 * grid-reading method fills the category, parameter name and element list through ref arguments,
 * and these match what the calculating methods take. Every elevation comes from a new
 * CalculateCoordinates built from the UIApplication. Each write is skipped when the element has no
 * parameter of that name, the parameter is read-only or its data type is not SpecTypeId.Length.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using RalnoDor.ElementUtils;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses;
using System;
using System.Windows.Forms;
using RalnoDor.Utilities;
using Ac.ProgressBar;
using Ac.Gui;


namespace RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands
{
    public  class CalculateElevations
    {
		/// <summary>
		/// Calculates the elevation of each element by the code and, unless justCalculate is set,
		/// writes it into parameterName. Codes with and without a leading S give the same result:
		/// "B" and "SB" both use the shared bottom. Codes starting with P use project elevations, L
		/// uses levelForReference, and LA uses the level-above variants. The elevation variable
		/// lives outside the loop, so the method returns the value for the last element, or 0 for
		/// an empty list. An unrecognised code never assigns it, so such a code writes and returns
		/// 0 for every element.
		/// </summary>
		public static double CalculateElevationss(string code, List<Element> elements, string parameterName, UIApplication uiApp, bool initProgress = true, Level levelForReference = null, bool useProjectElevationPropertyOnLevel = false, bool justCalculate = false, BoundingBoxXYZ precalculatedBBox = null)
		{
			double elevation = 0;
			// Progress is started, advanced and finished only when initProgress is true, so a
			// caller that drives its own progress bar passes false.
			if (initProgress )
			{ 
			Progress.ProgressInit(elements.Count);
			}
			CalculateCoordinates cc = new CalculateCoordinates(uiApp);
			foreach (Element el in elements)
			{
					if (initProgress)
					{
					 	Progress.ProgressNext();
					}
				switch (code)
				{
					case "B":
					case "SB":
						elevation = cc.CalculateSharedElevationBottom(el, precalculatedBBox);
						break;
					case "C":
					case "SC":
						elevation = cc.CalculateSharedElevationCenter(el, precalculatedBBox);
						break;
					case "T":
					case "ST":
						elevation = cc.CalculateSharedElevationTop(el, precalculatedBBox);
						break;
					case "PB":
						elevation = cc.CalculateProjectElevationBottom(el, precalculatedBBox);
						break;
					case "PC":
						elevation = cc.CalculateProjectElevationCenter(el, precalculatedBBox);
						break;
					case "PT":
						elevation = cc.CalculateProjectElevationTop(el, precalculatedBBox);
						break;
					// Only the level-based codes use levelForReference and
					// useProjectElevationPropertyOnLevel. Every code passes precalculatedBBox
					// through.
					case "LT":
						elevation = cc.CalculateLevelElevationTopBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					case "LC":
						elevation = cc.CalculateLevelElevationCenterBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					case "LB":
						elevation = cc.CalculateLevelElevationBottomBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					case "LAT":
						elevation = cc.CalculateLevelAboveElevationTopBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					case "LAC":
						elevation = cc.CalculateLevelAboveElevationCenterBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					case "LAB":
						elevation = cc.CalculateLevelAboveElevationBottomBoundingBox(el, levelForReference, useProjectElevationPropertyOnLevel, precalculatedBBox);
						break;
					default:
						break;
				}

				// With justCalculate set, nothing is written and the caller only uses the returned
				// elevation of the last element.
				if (!justCalculate)
				{
					Parameter parameter = ParameterUtilsAc.GetParameter(el, parameterName);
					// A missing parameter, a read-only parameter or a non-length parameter is
					// skipped without any error.
					if (parameter != null && !parameter.IsReadOnly)
					{
						if (parameter.Definition.GetDataType() == SpecTypeId.Length)
						{
							parameter.Set(elevation);
						}
					}
				}
				
			}
			if (initProgress)
			{
				Progress.ProgressMargue();
			}
			return elevation;
		}


        /// <summary>
        /// Returns false as soon as any element's document is not the active UI document, and true
        /// for an empty list.
        /// </summary>
        public static bool SetCalculateElevationsMenu(List<Element> elements, UIApplication uiApp)
        {
            foreach (Element el in elements)
            {
				if (!DocumentUtils.IsActiveUIDocument(uiApp,el.Document))
				{
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Handles only the B, T, PB and PT codes; any other code writes 0. Like
        /// CalculateElevationss, it skips parameters that are read-only.
        /// </summary>
        public static void RecalculateElevations(string code, List<Element> elements, string parameterName, UIApplication uiApp, BoundingBoxXYZ precalculatedBBox = null)
        {
            // Unlike CalculateElevationss, this checks the parameter before calculating, so
            // skipped elements cost no calculation, and it reports no progress.
            CalculateCoordinates cc = new CalculateCoordinates(uiApp);
            foreach (Element el in elements)
            {
                Parameter parameter = ParameterUtilsAc.GetParameter(el, parameterName);
                if (parameter != null && !parameter.IsReadOnly)
                {
                    if (parameter.Definition.GetDataType() == SpecTypeId.Length)
                    {
                        double elevation = 0;
                        switch (code)
                        {
                            case "B":
                                elevation = cc.CalculateSharedElevationBottom(el, precalculatedBBox);
                                break;
                            case "T":
                                elevation = cc.CalculateSharedElevationTop(el, precalculatedBBox);
                                break;
                            case "PB":
                                elevation = cc.CalculateProjectElevationBottom(el, precalculatedBBox);
                                break;
                            case "PT":
                                elevation = cc.CalculateProjectElevationTop(el, precalculatedBBox);
                                break;
                            default:
                                break;
                        }
                        parameter.Set(elevation);
                    }

                }
            }
        }
		/// <summary>
		/// Reads the grid selection in four cases: a single cell, a single row or cells on one row,
		/// cells in one column, and any other multi-row selection. Each row's element is looked up
		/// from its "Id" cell cast to int. Returns true once a category is known. It returns false
		/// when no category is found, when rows belong to different categories, or when anything
		/// throws. If the selected column cannot take a length, parameterName is replaced by
		/// InstaceTextParametersGetter.GetParameter, filtered to SpecTypeId.Length.
		/// </summary>
		public static bool CalculateElevationsGetDataFromDataGrid(ref Category category, ref string parameterName, ref List<Element> elements, ref DataGridView dg, Document doc)
		{
			// The same value is passed unchanged as the third argument to every
			// InstaceTextParametersGetter.GetParameter call below.
			string previousCateogory = "BID";

			try
			{
				// For single selected cell.
				if (dg.SelectedCells.Count == 1)
				{
					bool isReadOnly = false;
					Element firstSelectedElement = null;
					elements = new List<Element>();
					// The name of the clicked column is taken as the parameter name.
					parameterName = dg.Columns[dg.SelectedCells[0].ColumnIndex ].Name;
					firstSelectedElement = CollectorUtils.GetElement(doc, (int)dg.Rows[dg.SelectedCells[0].RowIndex].Cells["Id"].Value);
					if (firstSelectedElement.Category!=null)
					{
						category = firstSelectedElement.Category;
					}
					StorageType storageType = new StorageType();  // None
					if (firstSelectedElement != null)
					{
						Parameter firstSelectedParameter =  ParameterUtilsAc.GetParameter(firstSelectedElement, parameterName);
						if (firstSelectedParameter != null)
						{
							// isReadOnly gathers every reason the clicked column cannot receive
							// the elevation. When it is set, the parameter name is chosen again
							// below instead of being used as is.
							if (firstSelectedParameter.Definition.GetDataType() != SpecTypeId.Length)
							{
								isReadOnly = true;
							}
							if (storageType == StorageType.None)
							{
								storageType = firstSelectedParameter.StorageType;
							}
							if (firstSelectedParameter.StorageType != storageType)
							{
								isReadOnly = true;
							}
							if (!firstSelectedParameter.IsReadOnly)
							{
								category = firstSelectedElement.Category;
								elements.Add(firstSelectedElement);
							}
							else
							{
								// A read-only parameter still adds the element, so the list is not
								// empty, but isReadOnly forces a new parameter name.
								elements.Add(firstSelectedElement);
								isReadOnly = true;
							}
						}
					}
					if (category != null)
					{
						// An empty list means the element had no parameter of that name, which is
						// handled like a read-only one.
						if (elements.Count == 0)
						{
							isReadOnly = true;
						}
						// Both branches return true; isReadOnly only decides whether parameterName
						// is replaced.
						if (isReadOnly)
						{
							parameterName = InstaceTextParametersGetter.GetParameter(doc, category, previousCateogory, SpecTypeId.Length);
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
						category = firstSelectedElement.Category;
						elements.Add(firstSelectedElement);
					}
					if (category != null)
					{
						parameterName = InstaceTextParametersGetter.GetParameter(doc, category, previousCateogory, SpecTypeId.Length);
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
						StorageType storageType = new StorageType();  // None
						if (firstSelectedElement != null)
						{
							Parameter firstSelectedParameter = ParameterUtilsAc.GetParameter(firstSelectedElement, parameterName);
							if (firstSelectedParameter != null)
							{
								if (firstSelectedParameter.Definition.GetDataType() != SpecTypeId.Length)
								{
									isReadOnly = true;
								}
								if (storageType == StorageType.None)
								{
									storageType = firstSelectedParameter.StorageType;
								}
								if (firstSelectedParameter.StorageType != storageType)
								{
									isReadOnly = true;
								}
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
							parameterName = InstaceTextParametersGetter.GetParameter(doc, category, previousCateogory, SpecTypeId.Length);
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
						parameterName = InstaceTextParametersGetter.GetParameter(doc, category, previousCateogory, SpecTypeId.Length);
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
	}
}
