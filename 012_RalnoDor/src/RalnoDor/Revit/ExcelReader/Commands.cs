/*
 * Reads an Excel workbook into a flat table with one row per drawable cell. OpenExcel has Excel,
 * driven through COM, resave the source as a temporary .xlsm at the path PrepareFileName clears,
 * loads that copy into an EPPlus ExcelPackage and deletes it. GetAllFromExcelSheet walks the
 * visible cells of one worksheet in that package and records text, re-wrapped lines, font,
 * alignment, merge and centered-selection data, borders, fill and running top and left offsets. A
 * final pass fills empty left and top border styles from neighbouring rows, and IsVertical decides
 * which rotations are measured against cell height instead of width.
 */
using Microsoft.Office.Interop.Excel;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RalnoDor.Revit.ExcelReader;
using RalnoDor.Revit.ExcelReader.Servises.ExcelTextUtils;
using RalnoDor.Revit.ExcelReader.Servises.ExcelSizeConverter;
using DataTable = System.Data.DataTable;

namespace RalnoDor.Revit.ExcelReader
{
    /// <summary>
    /// Static helpers only, with no shared state; the package returned by OpenExcel is what
    /// GetAllFromExcelSheet reads.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Returns the loaded package, or null when Excel cannot start, open or save the file, or
        /// the copy cannot be read; failures are shown in warning message boxes rather than thrown.
        /// The workbook, Excel and the temporary file are released on every path before returning.
        /// </summary>
        public static ExcelPackage OpenExcel(string source)
        {
            ExcelPackage excelPack = null;
            // Computed first so a stale copy from an earlier run is already deleted before Excel
            // writes a new one.
            string newFile = PrepareFileName(source);

            Microsoft.Office.Interop.Excel.Application excel = null;
            Workbook workBook = null;
            

            try
            {
                // Starts a new Excel instance from its COM class id and casts it to the interop
                // Application; if this fails the exception falls to the outermost catch and the
                // method returns null.
                excel = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));

                if (excel != null)
                {
                    try
                    {
                        // Screen updates, events and alerts are turned off so opening and saving
                        // run without event handlers or prompts; the finally block turns them back
                        // on.
                        excel.ScreenUpdating = false;
                        excel.EnableEvents = false;
                        excel.DisplayAlerts = false;

                        try
                        {
                            // Opens the source read-only with link updates and notification off; a
                            // failure leaves workBook null, which skips the save below.
                            workBook = excel.Workbooks.Open(source, false, true, Type.Missing,Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                false, Type.Missing, Type.Missing, Type.Missing, 1);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(string.Format("Can't open File.\n{0}", ex.Message), "Excel2R", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                        if (workBook != null)
                        {
                            try
                            {
                                // Resaves as a macro-enabled Open XML workbook at the temporary
                                // path, so a file in any format Excel can open reaches EPPlus as a
                                // package it can read; the read-only source is not written.
                                workBook.SaveAs(newFile, XlFileFormat.xlOpenXMLWorkbookMacroEnabled,
                                    Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange,
                                    XlSaveConflictResolution.xlUserResolution, true, Type.Missing, Type.Missing,
                                    Type.Missing);
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(string.Format("Can't save new .xlsm File.\n{0}", ex.Message),
                                    "Excel2R", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Can't open File.\n{0}", ex.Message), "Excel2R", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    finally
                    {
                        // Runs even after a failure so the Excel instance is not left with
                        // updates, events and alerts off; an exception thrown here is reported by
                        // the outer catch.
                        excel.DisplayAlerts = true;
                        excel.EnableEvents = true;
                        excel.ScreenUpdating = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("Unexpected error occurred.\n{0}", ex.Message), "Excel2R", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Closing without saving and quitting come after all handlers, so Excel no longer
            // holds the temporary copy when EPPlus opens it; errors here are ignored.
            if (workBook != null)
            {
                try { ((_Workbook)workBook).Close(false, Type.Missing, Type.Missing); }
                catch { }
            }
            if (excel != null)
            {
                try { excel.Quit(); }
                catch { }
            }

            try
            {
                // An empty path or a missing copy, for example after a failed SaveAs, leaves
                // excelPack null.
                if (!string.IsNullOrWhiteSpace(newFile) && File.Exists(newFile))
                {
                    // The constructor reads from the stream while it is open; any error during
                    // loading turns the result into null.
                    using (FileStream newstream = new FileStream(newFile, FileMode.Open, FileAccess.Read))
                    {
                        excelPack = new ExcelPackage(newstream);
                    }
                }
            }
            catch
            {
                excelPack = null;
            }
            // The temporary copy is removed whether or not loading succeeded; a failed delete is
            // ignored and the next PrepareFileName call tries again.
            try { if (File.Exists(newFile)) { File.Delete(newFile); } }
            catch { }

            return excelPack;
        }

        /// <summary>
        /// Maps the source to a .xlsm name in the product folder under the user's application data
        /// folder, and deletes any file already there. Examples: Plan.xlsm stays Plan.xlsm,
        /// Plan.xlsx drops its last character and becomes Plan.xlsm, Plan.xls becomes Plan.xlsm,
        /// Plan.csv becomes Plan.csvm.
        /// </summary>
        private static string PrepareFileName(string source)
        {
            string res = string.Empty;
            string fileName = Path.GetFileName(source);
            string D81appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string D81ProdFolder = Properties.Resources.ApplicationData_ProductD81;
            string D81SubProdFolder = Properties.Resources.ApplicationData_SubProductD81;
            string D81folder = Path.Combine(D81appData, D81ProdFolder, D81SubProdFolder);
            // The extension test is case-sensitive, so Plan.XLSX falls to the last branch and
            // becomes Plan.XLSXm.
            if (Path.GetExtension(source) == ".xlsm")
            {
                res = Path.Combine(D81folder, fileName);
            }
            else if (Path.GetExtension(source) == ".xlsx")
            {
                fileName = fileName.Remove(fileName.Length - 1, 1);
                res = Path.Combine(D81folder, fileName + "m");
            }
            else
            {
                res = Path.Combine(D81folder, fileName + "m");
            }
            // A file that cannot be deleted is left in place and the same path is still returned.
            try { if (File.Exists(res)) { File.Delete(res); } }
            catch { }
            return res;
        }

        /// <summary>
        /// Builds the path of the unchanged source file name inside the same application data
        /// folder PrepareFileName uses; nothing is deleted or created.
        /// </summary>
        private static string GetUserFileName(string source)
        {
            string userFileName = string.Empty;
            string fileName = Path.GetFileName(source);
            string D81appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string D81ProdFolder = Properties.Resources.ApplicationData_ProductD81;
            string D81SubProdFolder = Properties.Resources.ApplicationData_SubProductD81;
            string D81folder = Path.Combine(D81appData, D81ProdFolder, D81SubProdFolder);
            userFileName = Path.Combine(D81folder, fileName);
            return userFileName;
        }

        /// <summary>
        /// Builds one DataRow per visible cell that has a value, displayed text, a border or a
        /// fill, scanning rows top to bottom and columns left to right within the sheet's used
        /// range. Row and column are the sheet's 1-based indexes; top and left are running offsets
        /// of the cell in the visible layout. An unknown sheet name yields an empty table with no
        /// columns.
        /// </summary>
        public static DataTable GetAllFromExcelSheet(ExcelPackage ep, string sheet)
        {
            DataTable myTable = new DataTable();
            ExcelWorksheet ws = ep.Workbook.Worksheets[sheet];
            if (ws != null)
            {
                // The scan covers only the used range from Dimension, so leading empty rows and
                // columns are not visited.
                int startCol = ws.Dimension.Start.Column;
                int excelCol = ws.Dimension.End.Column;
                int startRow = ws.Dimension.Start.Row;
                int excelRow = ws.Dimension.End.Row;

                // Column order here must match the value order in the Rows.Add call below, because
                // values are assigned by position.
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Row, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Col, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Address, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Text, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Wrap, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Lines, typeof(int));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_NumFormat, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Value, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Formula, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Height, typeof(double));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Width, typeof(double));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Top, typeof(double));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Left, typeof(double));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Font, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_FontColor, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_FontSize, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_FontStyle, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Bold, typeof(bool));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Italic, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Underline, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_TextOrient, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_VAllign, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_HAllign, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Indent, typeof(int));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Merge, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_MergedColumns, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_MergedRows, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_MergedFirst, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_MergedFirstAddress, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Centered, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_CenteredFirst, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_CenteredFirstAddress, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorR, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorL, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorT, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorB, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorDU, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BColorDD, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleR, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleL, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleT, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleB, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleDU, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_BStyleDD, typeof(string));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_Rewrap, typeof(bool));
                myTable.Columns.Add(ExcekReaderConstants.ColumnName_FillColor, typeof(string));

                // topSum is the scaled height of all visible rows already processed, giving each
                // cell's top offset; the merged range count is read once for the inner lookups.
                double topSum = 0;
                int mergedCellsCount = ws.MergedCells.Count;

                for (int row = startRow; row <= excelRow; row++)
                {
                    ExcelRow vRow = ws.Row(row);
                    // Hidden rows are skipped entirely and add nothing to topSum, so the rows
                    // below move up.
                    if (!vRow.Hidden)
                    {
                        // Row height scaled by ECellHeightCoef; the same value is stored as the
                        // cell height and added to topSum after the row.
                        double myCellHeight = vRow.Height * CoefficientsConstants.ECellHeightCoef;
                        if (vRow.Hidden)
                        {
                            myCellHeight = 0;
                        }

                        // leftSum restarts at zero for each row and grows by the preview width of
                        // each cell written to the table.
                        double leftSum = 0;
                        if (!vRow.Hidden)
                        {
                            for (int col = startCol; col <= excelCol; col++)
                            {
                                ExcelColumn vCol = ws.Column(col);
                                // Hidden columns are skipped and add nothing to leftSum.
                                if (!vCol.Hidden)
                                {
                                    // Cells are addressed by sheet row and column, so skipped
                                    // cells leave gaps in the table while the stored indexes stay
                                    // those of the sheet.
                                    ExcelRange c = ws.Cells[row, col];

                                    // value is the raw cell value as a string, while c.Text is the
                                    // formatted display text; either one being non-blank keeps the
                                    // cell.
                                    string value = "";
                                    if (c.Value != null)
                                    {
                                        value = c.Value.ToString();
                                    }
                                    if (!string.IsNullOrWhiteSpace(value) || !string.IsNullOrWhiteSpace(c.Text) || c.HasBorder() || c.HasFillColor())
                                    {
                                        string cAddress = c.Address;
                                        int orientation = c.Style.TextRotation;
                                        string cText = string.Empty;
                                        // Columns no wider than 0.5 keep no text; vertical text is
                                        // trimmed, matching the trimmed string measured and
                                        // wrapped below.
                                        cText = vCol.Width <= 0.5 ? string.Empty : (IsVertical(orientation) ? c.Text.Trim() : c.Text);

                                        string nFormat = c.Style.Numberformat.Format;

                                        string font = c.Style.Font.Name;
                                        bool fBold = c.Style.Font.Bold;
                                        string fItalic = c.Style.Font.Italic.ToString();
                                        string fUnderline = c.Style.Font.UnderLine.ToString();
                                        string fSize = c.Style.Font.Size.ToString();

                                        // When the fill has no explicit RGB, the color is derived
                                        // from its theme index and tint through CalculateRGB,
                                        // provided the workbook has theme XML; any exception keeps
                                        // the value read first.
                                        string fillColor = c.Style.Fill.BackgroundColor.Rgb;

                                        try
                                        {
                                            if (string.IsNullOrWhiteSpace(fillColor))
                                            {
                                                if (!string.IsNullOrWhiteSpace(c.Style.Fill.BackgroundColor.Theme))
                                                {
                                                    if (ep.Workbook.ThemesXml != null)
                                                    {
                                                        fillColor = ep.Workbook.CalculateRGB(c.Style.Fill.BackgroundColor.Theme, c.Style.Fill.BackgroundColor.Tint);
                                                    }
                                                }
                                            }
                                        }
                                        catch { }

                                        // Both 49.5 and 50 are stored as 49.75; every other size
                                        // passes through unchanged.
                                        if (fSize == "49.5" || fSize == "50")
                                        {
                                            fSize = "49.75";
                                        }
                                        // A font with no explicit RGB is recorded as Color_Black.
                                        string fontColor = c.Style.Font.Color.Rgb;
                                        if (string.IsNullOrWhiteSpace(fontColor))
                                        {
                                            fontColor = ExcekReaderConstants.Color_Black;
                                        }

                                        bool wrap = c.Style.WrapText;
                                        bool merge = c.Merge;
                                        bool centeredSelection = false;
                                        bool centeredSelectionFirst = false;
                                        string centeredSelectionFirstAdrress = String.Empty;
                                        // For center across selection, a cell is marked first of
                                        // its span when it has text, sits in column 1, or the cell
                                        // to its left is not centered across selection. Example:
                                        // B5 empty with A5 centered across selection gives first
                                        // false; B5 empty with A5 left-aligned gives first true.
                                        if (c.Style.HorizontalAlignment.ToString() == ExcekReaderConstants.Allign_CenterContinuous)
                                        {
                                            centeredSelection = true;
                                            if (!string.IsNullOrWhiteSpace(c.Text))
                                            {
                                                centeredSelectionFirst = true;
                                                centeredSelectionFirstAdrress = c.Address;
                                            }
                                            else if (col == 1)
                                            {
                                                centeredSelectionFirst = true;
                                                centeredSelectionFirstAdrress = c.Address;
                                            }
                                            else
                                            {
                                                if (ws.Cells[row, col - 1].Style.HorizontalAlignment.ToString() != ExcekReaderConstants.Allign_CenterContinuous)
                                                {
                                                    centeredSelectionFirst = true;
                                                    centeredSelectionFirstAdrress = c.Address;
                                                }
                                            }
                                        }

                                        string mergedColumns = String.Empty;
                                        string mergedRows = String.Empty;
                                        bool mergedcell = false;
                                        string mergedFirstAddress = string.Empty;
                                        double colSum = 0;
                                        double rowSum = 0;
                                        // Only the top-left cell of a merged range matches,
                                        // because MergedCells holds addresses such as B3:D4 and
                                        // the test requires the range to start with this address
                                        // followed by a colon, so B3 does not match B31:C32. Other
                                        // cells inside the range keep merge true but mergedcell
                                        // false and no sizes.
                                        if (merge)
                                        {
                                            if (mergedCellsCount > 0)
                                            {
                                                for (int i = 0; i < mergedCellsCount; i++)
                                                {
                                                    string mergedCell = ws.MergedCells.ElementAt(i);
                                                    if (mergedCell.IndexOf(((c.Address) + ":")) == 0)
                                                    {
                                                        mergedFirstAddress = c.Address;
                                                        mergedcell = true;

                                                        ExcelRange rr = ws.Cells[mergedCell];

                                                        // Example: range B3:D4 gives mergedColumns 3 and
                                                        // mergedRows 2; colSum adds the raw widths of
                                                        // columns C and D and rowSum the raw height of row
                                                        // 4, everything beyond the first column and row.
                                                        mergedColumns = (rr.End.Column - rr.Start.Column + 1).ToString();
                                                        mergedRows = (rr.End.Row - rr.Start.Row + 1).ToString();

                                                        if (rr.End.Column - rr.Start.Column + 1 > 1)
                                                        {
                                                            for (int colNum = rr.Start.Column + 1; colNum <= rr.End.Column; colNum++)
                                                            {
                                                                colSum += ws.Column(colNum).Width;
                                                            }
                                                        }
                                                        if (rr.End.Row - rr.Start.Row + 1 > 1)
                                                        {
                                                            for (int rowNum = rr.Start.Row + 1; rowNum <= rr.End.Row; rowNum++)
                                                            {
                                                                rowSum += ws.Row(rowNum).Height;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        string mergedFirst = mergedFirstAddress;

                                        // vLines starts at one and ends as the larger of the
                                        // re-wrapped line count and the explicit newline count;
                                        // text with two newlines gives cellLines 3.
                                        int vLines = 1;
                                        int cellLines = 1;
                                        if (c.Text.Contains('\n'))
                                        {
                                            cellLines = c.Text.Split('\n').Length;
                                        }
                                        bool wrapped = false;
                                        // Re-wrapping is attempted only for non-blank text,
                                        // whether or not the cell's own wrap style is set.
                                        if (!string.IsNullOrWhiteSpace(c.Text))
                                        {
                                            // cWidth is the measured width of the text in the
                                            // cell's font; wCellWidth is the column width, plus
                                            // colSum for a merged top-left cell, scaled by
                                            // ECellWidthCoef, and cellHeigth is the raw row height
                                            // plus rowSum.
                                            var cWidth = TextSizeUtils.GetTextWidthByFormattedText(
                                                        c.Style.Font.Name, c.Style.Font.Size, (IsVertical(orientation) ? c.Text.Trim() : c.Text));
                                            var wCellWidth = ws.Column(col).Width;
                                            if (mergedcell)
                                            {
                                                wCellWidth += colSum;
                                            }
                                            wCellWidth = wCellWidth * CoefficientsConstants.ECellWidthCoef;
                                            var isPassWrapped = true;
                                            var cellHeigth = ws.Row(row).Height;
                                            if (mergedcell)
                                            {
                                                cellHeigth += rowSum;
                                            }
                                            // Vertical text is compared with the cell height
                                            // instead of the width: text shorter than the height,
                                            // without newlines, in a cell less than two font sizes
                                            // wide stays on one line and its wrap flag is cleared.
                                            if (IsVertical(orientation))
                                            {
                                                if (cWidth < cellHeigth && !c.Text.Contains('\n') && wCellWidth / c.Style.Font.Size < 2.0)
                                                {
                                                    wrap = false;
                                                    isPassWrapped = false;
                                                    wrapped = false;
                                                }
                                            }
                                            else
                                            {
                                                // Horizontal text wider than its cell, without
                                                // newlines, in a row less than two font sizes tall
                                                // is not re-wrapped, though the cell's wrap flag is
                                                // kept. Example: height 15 with font 11 gives about
                                                // 1.36, below 2.
                                                if (wCellWidth < cWidth && !c.Text.Contains('\n') && cellHeigth / c.Style.Font.Size < 2.0)
                                                {
                                                    isPassWrapped = false;
                                                    wrapped = false;
                                                }
                                            }
                                            // Runs of non-word characters become spaces before
                                            // counting words, so Total: counts as one word and
                                            // Net, total as two; a single word is never re-wrapped
                                            // and its wrap flag is cleared.
                                            var myCount =
                                                Regex.Replace(c.Text, @"\W+", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Length;
                                            if (myCount == 1)
                                            {
                                                isPassWrapped = false;
                                                wrap = false;
                                                wrapped = false;
                                            }
                                            // WrapText receives the cell height for vertical text
                                            // and the scaled width otherwise. Only a result of two
                                            // or more lines replaces cText, with each line trimmed
                                            // and joined by newlines and vLines set to the line
                                            // count.
                                            if (isPassWrapped)
                                            {
                                                List<string> wrappedLines = null;
                                                if (IsVertical(orientation))
                                                {
                                                    wrappedLines = ExcelTextUtilities.WrapText(c.Text.Trim(), cellHeigth, c.Style.Font.Name, c.Style.Font.Size);
                                                }
                                                else
                                                {
                                                    wrappedLines = ExcelTextUtilities.WrapText(c.Text, wCellWidth, c.Style.Font.Name, c.Style.Font.Size);
                                                }
                                                if (wrappedLines != null)
                                                {
                                                    if (wrappedLines.Count > 1)
                                                    {
                                                        cText = string.Empty;
                                                        vLines = wrappedLines.Count;
                                                        for (int w = 0; w < wrappedLines.Count; w++)
                                                        {
                                                            while (wrappedLines[w].StartsWith(" ") || wrappedLines[w].EndsWith(" "))
                                                            {
                                                                wrappedLines[w] = wrappedLines[w].Trim();
                                                            }
                                                            cText += wrappedLines[w] + (w != wrappedLines.Count - 1 ? "\n" : "");
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        if (vLines < cellLines)
                                        {
                                            vLines = cellLines;
                                        }
                                        // The width stored for the cell and added to leftSum uses
                                        // ECellWidthPreviewCoef, a different scale from the
                                        // ECellWidthCoef used for wrapping.
                                        double cellWidthMM = vCol.Width * CoefficientsConstants.ECellWidthPreviewCoef;
                                        if (vCol.Hidden)
                                        {
                                            cellWidthMM = 0;
                                            cText = "";
                                        }
                                        // A row with zero height keeps its table row but shows no
                                        // text.
                                        if (vRow.Height == 0)
                                        {
                                            cText = string.Empty;
                                        }

                                        // fStyle always starts with a space: bold and underline
                                        // give " Bold Underline", no flag gives " Regular". Italic
                                        // and underline are compared with Logic_True because
                                        // bool.ToString yields True or False.
                                        string fStyle = string.Empty;
                                        if (fBold)
                                        {
                                            fStyle = " " + ExcekReaderConstants.Fstyle_Bold;
                                        }
                                        if (fItalic == ExcekReaderConstants.Logic_True)
                                        {
                                            fStyle = fStyle + " " + ExcekReaderConstants.Fstyle_Italic;
                                        }
                                        if (fUnderline == ExcekReaderConstants.Logic_True)
                                        {
                                            fStyle = fStyle + " " + ExcekReaderConstants.Fstyle_Underline;
                                        }
                                        if (fStyle == string.Empty)
                                        {
                                            fStyle = " " + ExcekReaderConstants.Fstyle_Regular;
                                        }

                                        if (fontColor == string.Empty)
                                        {
                                            fontColor = ExcekReaderConstants.Color_Black;
                                        }

                                        string cFormula = c.Formula;

                                        // Border styles are stored as enum names, so an undrawn
                                        // edge reads None and matches lineStyleName_None in the
                                        // pass after the loop.
                                        string bsb = c.Style.Border.Bottom.Style.ToString();
                                        string bst = c.Style.Border.Top.Style.ToString();
                                        string bsl = c.Style.Border.Left.Style.ToString();
                                        string bsr = c.Style.Border.Right.Style.ToString();
                                        string bsd = ExcekReaderConstants.lineStyleName_None;
                                        string bsdd = ExcekReaderConstants.lineStyleName_None;
                                        string brb = c.Style.Border.Bottom.Color.Rgb;
                                        string brl = c.Style.Border.Left.Color.Rgb;
                                        string brr = c.Style.Border.Right.Color.Rgb;
                                        string brt = c.Style.Border.Top.Color.Rgb;
                                        string brdd = c.Style.Border.Diagonal.Color.Rgb;
                                        string brdt = c.Style.Border.Diagonal.Color.Rgb;
                                        string va = c.Style.VerticalAlignment.ToString();
                                        string ha = c.Style.HorizontalAlignment.ToString();
                                        // Negative indents are stored as 0.
                                        int indent = (c.Style.Indent < 0 ? 0 : c.Style.Indent);

                                        // Each diagonal takes the diagonal style only when its
                                        // direction is drawn.
                                        if (c.Style.Border.DiagonalDown)
                                        {
                                            bsdd = c.Style.Border.Diagonal.Style.ToString();
                                        }
                                        if (c.Style.Border.DiagonalUp)
                                        {
                                            bsd = c.Style.Border.Diagonal.Style.ToString();
                                        }
                                        // Values follow the column order above: row and col go
                                        // into text columns, mergedcell fills the MergedFirst
                                        // column and mergedFirst the MergedFirstAddress column,
                                        // the diagonal-up style bsd lands in BStyleDU and bsdd in
                                        // BStyleDD, and wrapped fills Rewrap.
                                        myTable.Rows.Add(row, col, cAddress, cText, wrap.ToString(), vLines, nFormat, value,
                                            cFormula, myCellHeight, cellWidthMM, topSum, leftSum,
                                            font, fontColor, fSize,
                                            fStyle, fBold, fItalic, fUnderline, orientation.ToString(),
                                            va, ha, indent,
                                            merge, mergedColumns, mergedRows, mergedcell, mergedFirst,
                                            centeredSelection, centeredSelectionFirst, centeredSelectionFirstAdrress,
                                            brr, brl, brt, brb, brdd, brdt,
                                            bsr, bsl, bst, bsb, bsd, bsdd,
                                            wrapped, fillColor);
                                        leftSum += cellWidthMM;
                                    }
                                }
                            }
                        }
                        // Added after every cell of the row, so all cells in a row share one top
                        // offset.
                        topSum += myCellHeight;
                    }
                }
                // An empty left or top border takes the right or bottom style of the cell beside it,
                // found by sheet row and column, so a shared edge is drawn once from either side.
                var rowsByCell = myTable.Rows.Cast<DataRow>().ToDictionary(x => x[ExcekReaderConstants.ColumnName_Row] + "," + x[ExcekReaderConstants.ColumnName_Col]);
                // Each sheet cell produces at most one table row, so the row,col keys are unique.
                // A neighbour absent from the table, such as a hidden cell or one with no content,
                // border or fill, leaves the style as None; right and bottom edges are never
                // changed.
                for (int i = 0; i < myTable.Rows.Count; i++)
                {
                    // Row and col were stored as strings, so they are parsed back to integers.
                    // Example: a cell at 5,3 with no left style takes the right style of 5,2, and
                    // with no top style the bottom style of 4,3.
                    int cellRow = int.Parse(myTable.Rows[i][ExcekReaderConstants.ColumnName_Row].ToString());
                    int cellCol = int.Parse(myTable.Rows[i][ExcekReaderConstants.ColumnName_Col].ToString());
                    if (myTable.Rows[i][ExcekReaderConstants.ColumnName_BStyleL].ToString() == ExcekReaderConstants.lineStyleName_None)
                    {
                        if (rowsByCell.TryGetValue(cellRow + "," + (cellCol - 1), out DataRow leftCell))
                        {
                            myTable.Rows[i][ExcekReaderConstants.ColumnName_BStyleL] = leftCell[ExcekReaderConstants.ColumnName_BStyleR].ToString();
                        }
                    }
                    if (myTable.Rows[i][ExcekReaderConstants.ColumnName_BStyleT].ToString() == ExcekReaderConstants.lineStyleName_None)
                    {
                        if (rowsByCell.TryGetValue((cellRow - 1) + "," + cellCol, out DataRow topCell))
                        {
                            myTable.Rows[i][ExcekReaderConstants.ColumnName_BStyleT] = topCell[ExcekReaderConstants.ColumnName_BStyleB].ToString();
                        }
                    }
                }
            }
            return myTable;
        }

        /// <summary>
        /// Only these three TextRotation values count as vertical; any other angle, such as 45, is
        /// measured and wrapped as horizontal text.
        /// </summary>
        public static bool IsVertical(int textOrient)
        {
            return textOrient == 255 || textOrient == 180 || textOrient == 90;
        }

    }
}
