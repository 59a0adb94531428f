/*
 * Splits the rows of a quantity table by level. A row whose element's bounding box reaches into
 * other level bands gets a copy for each such level, with LevelSection set to that level's name.
 * Levels are sorted with LevelListSorter, and each level is paired with the next one in that order
 * as the bottom and top of a band; the last level has no top. Rows with an empty LevelSection
 * first get the name of the level returned by GetLevel. New rows are appended to the same table,
 * which is changed in place.
 */
using RalnoDor.ElementUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalnoDor.Revit.Extentions.LevelSectionRowAddition
{
    public class LevelSectionRowAddition
    {
        public static void AddLevelSelectionRows(ref DataTable dsData, UIApplication uiApp)
        {
            DataTable dtInput = dsData;
            Document doc = uiApp.ActiveUIDocument.Document;
            var levels = new FilteredElementCollector(doc).OfClass(typeof(Level)).ToElements();
            List<Level> levelsList = new List<Level>();
            foreach (var item in levels)
            {
                levelsList.Add(item as Level);
            }
            levelsList.Sort(new LevelListSorter());
            // The box is measured in the last non-template 3D view the collector returns.
            View3D view3d = null;
            var views = new FilteredElementCollector(doc).OfClass(typeof(View3D)).ToElements();
            foreach (var view in views)
            {
                var cView = view as View3D;
                if (cView.IsTemplate == false)
                {
                    view3d = cView;
                }
            }
            // The row count is taken before the loop, so rows appended below are never visited.
            int count = dtInput.Rows.Count;
            for (int DataCount = 0; DataCount < count; DataCount++)
            {
                Element element = dtInput.Rows[DataCount]["ElementObject"] as Element;
                if (String.IsNullOrEmpty(dtInput.Rows[DataCount]["LevelSection"].ToString()))
                {
                    dtInput.Rows[DataCount]["LevelSection"] = element.GetLevel(false).Name;
                }


                XYZ min = null;
                XYZ max = null;
                // Elements with no box in that view keep their single row.
                var box = element.get_BoundingBox(view3d);
                if (box == null)
                {
                    continue;
                }
                min = box.Min;
                max = box.Max;

                int levelCount = levels.Count;
                // Example with levels at 0, 10 and 20 and a box from Z 5 to 15: band 0 passes the
                // first-band test (0.1 <= 5 and 9.9 > 5). Band 1 passes the test for a box ending
                // inside it (10 < 14.9 and 20 >= 14.9). The last band fails because 20.1 > 15.
                // Copies are made for the first two levels, except the one already named in the
                // row.
                for (int counting = 0; counting < levelCount; counting++)
                {
                    double minElement = 0;
                    double maxElement = 0;

                    Level level = null;
                    Level nextLevel = null;

                    // For the last level maxElement stays 0, and when there is only one level,
                    // that level also goes through the first-band test with this 0.
                    if (counting != (levelCount - 1))
                    {
                        level = levelsList[counting];
                        nextLevel = levelsList[counting + 1];
                        minElement = level.Elevation;
                        maxElement = nextLevel.Elevation;
                    }
                    else
                    {
                        level = levelsList[counting];
                        minElement = level.Elevation;
                    }

                    // In the first band the box's bottom must lie at least 0.1 above the level and
                    // more than 0.1 below the next one; elevations and margins are in Revit
                    // internal length units, feet.
                    if (counting == 0)
                    {
                        if (minElement + 0.1 <= min.Z && maxElement - 0.1 > min.Z)
                        {
                            // The copy takes every column of the source row, ElementObject
                            // included, and then gets its own LevelSection.
                            DataRow newRow = dtInput.NewRow();
                            foreach (DataColumn oldColumn in dtInput.Columns)
                            {
                                newRow[oldColumn.ColumnName] = dtInput.Rows[DataCount][oldColumn.ColumnName];
                            }
                            newRow["LevelSection"] = levelsList[counting].Name;
                            // No copy is added for the level already named in the source row.
                            if (dtInput.Rows[DataCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                            {
                                dtInput.Rows.Add(newRow);
                            }
                        }
                    }
                    else if (counting == (levelCount - 1))
                    {
                        // In the top band it is enough that the box's top lies at least 0.1 above
                        // the last level.
                        if (minElement + 0.1 <= max.Z)
                        {
                            DataRow newRow = dtInput.NewRow();
                            foreach (DataColumn oldColumn in dtInput.Columns)
                            {
                                newRow[oldColumn.ColumnName] = dtInput.Rows[DataCount][oldColumn.ColumnName];
                            }
                            newRow["LevelSection"] = levelsList[counting].Name;
                            if (dtInput.Rows[DataCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                            {
                                dtInput.Rows.Add(newRow);
                            }
                        }

                    }
                    else if (minElement <= min.Z && maxElement - 0.1 > min.Z && maxElement <= max.Z - 0.1)
                    {
                        // Here the box starts inside this band and its top lies above the band's
                        // upper level. The else-if chain adds at most one row per band.
                        DataRow newRow = dtInput.NewRow();
                        foreach (DataColumn oldColumn in dtInput.Columns)
                        {
                            newRow[oldColumn.ColumnName] = dtInput.Rows[DataCount][oldColumn.ColumnName];
                        }
                        newRow["LevelSection"] = levelsList[counting].Name;
                        if (dtInput.Rows[DataCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                        {
                            dtInput.Rows.Add(newRow);
                        }
                    }
                    else if (minElement >= min.Z && maxElement <= max.Z - 0.1)
                    {
                        // The whole band lies inside the box.
                        DataRow newRow = dtInput.NewRow();
                        foreach (DataColumn oldColumn in dtInput.Columns)
                        {
                            newRow[oldColumn.ColumnName] = dtInput.Rows[DataCount][oldColumn.ColumnName];
                        }
                        newRow["LevelSection"] = levelsList[counting].Name;
                        if (dtInput.Rows[DataCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                        {
                            dtInput.Rows.Add(newRow);
                        }
                    }
                    else if (minElement < max.Z - 0.1 && (maxElement >= (max.Z - 0.1)))
                    {
                        // The box's top ends in this band, more than 0.1 above its lower level and
                        // no more than 0.1 above its upper one.
                        DataRow newRow = dtInput.NewRow();
                        foreach (DataColumn oldColumn in dtInput.Columns)
                        {
                            newRow[oldColumn.ColumnName] = dtInput.Rows[DataCount][oldColumn.ColumnName];
                        }
                        newRow["LevelSection"] = levelsList[counting].Name;
                        if (dtInput.Rows[DataCount]["LevelSection"].ToString() != newRow["LevelSection"].ToString())
                        {
                            dtInput.Rows.Add(newRow);
                        }
                    }
                }
            }

        }
    }
}
