/*
 * Tests the reader that turns each cell of a named EPPlus worksheet into a DataRow of text, value,
 * formula, font, borders, fill, merge, wrapping, centring and position. Read builds a sheet in a
 * new workbook and saves it in a per-instance temporary folder. It can then rewrite raw parts of
 * the saved zip package, to add XML that is not set through the EPPlus API (such as a theme and a
 * theme-coloured fill). Finally it reads the sheet back, keyed by each row's address column.
 * Dispose deletes the folder afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using RalnoDor.Revit.ExcelReader;
using Xunit;

namespace RalnoDor.Tests.ExcelReader
{
    /// <summary>
    /// Worksheets built with EPPlus, saved in the test's folder and read back into the table of cells.
    /// </summary>
    public class GetAllFromExcelSheetTests : IDisposable
    {
        /// <summary>
        /// Since xUnit makes a new instance per test, each test gets its own GUID-named folder, and
        /// tests cannot overwrite each other's book.xlsx.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// Builds sheet "Sheet" of a new workbook, saves it, writes the saved parts anew with the changes given (a part
        /// not there is added), and reads the sheet back: its rows by cell address.
        /// </summary>
        private Dictionary<string, DataRow> Read(Action<ExcelWorksheet> build, params (string Part, Func<string, string> Change)[] changes)
        {
            var file = Path.Combine(_folder, "book.xlsx");
            using (var package = new ExcelPackage(new FileInfo(file)))
            {
                // The package must be saved and disposed before the file is opened as a zip below.
                build(package.Workbook.Worksheets.Add("Sheet"));
                package.Save();
            }
            // Parts are rewritten only when changes are given; otherwise the saved file is read as
            // it is.
            if (changes.Length > 0)
            {
                // Every entry is read into memory as text first, because the archive is then
                // recreated from scratch at the same path.
                var parts = new Dictionary<string, string>();
                using (var zip = ZipFile.OpenRead(file))
                    foreach (var entry in zip.Entries)
                        using (var reader = new StreamReader(entry.Open()))
                            parts[entry.FullName] = reader.ReadToEnd();
                foreach (var (part, change) in changes)
                    parts[part] = change(parts.TryGetValue(part, out var text) ? text : string.Empty);
                // File.Create truncates the file, so every part, changed or not, has to be written
                // back.
                using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
                    foreach (var part in parts)
                        using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                            writer.Write(part.Value);
            }
            using (var package = new ExcelPackage(new FileInfo(file)))
                return Commands.GetAllFromExcelSheet(package, "Sheet").Rows.Cast<DataRow>().ToDictionary(x => (string)x["address"]);
        }

        /// <summary>
        /// Any letter other than L, R or T sets the bottom border, so "B" selects the bottom.
        /// </summary>
        private static void Border(ExcelRange cells, string sides, ExcelBorderStyle style)
        {
            foreach (var side in sides)
                (side == 'L' ? cells.Style.Border.Left : side == 'R' ? cells.Style.Border.Right : side == 'T' ? cells.Style.Border.Top : cells.Style.Border.Bottom).Style = style;
        }

        [Fact]
        public void EachVisibleCellWithAValueTextBorderOrFillGivesARow()
        {
            var rows = Read(ws =>
            {
                ws.Cells["A1"].Value = "Room";
                ws.Cells["B1"].Value = "Area";
                ws.Cells["A1:B1"].Style.Font.Bold = true;
                Border(ws.Cells["A1:B1"], "B", ExcelBorderStyle.Thin);
                ws.Cells["A2"].Value = "Kitchen";
                ws.Cells["B2"].Value = 12.5;
                ws.Cells["C2"].Formula = "B2*2";
                // Calculate stores B2*2 = 25 in C2, so the reader has a computed value to report.
                ws.Calculate();
                ws.Cells["A3"].Value = "Hall";
                // Row 3 is hidden, so A3 is expected to produce no row.
                ws.Row(3).Hidden = true;
                ws.Cells["A4"].Value = "Total";
                ws.Cells["A4:B4"].Merge = true;
                ws.Cells["A4:B4"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A4:B4"].Style.Fill.BackgroundColor.SetColor(Color.Yellow);
            });
            var table = rows.Values.First().Table;

            // All public constants whose names start with ColumnName_ are read by reflection, and
            // each must name one of the table's 46 columns.
            var names = typeof(ExcekReaderConstants).GetFields().Where(x => x.Name.StartsWith("ColumnName_")).Select(x => (string)x.GetValue(null));
            Assert.Equal(46, table.Columns.Count);
            Assert.Subset(new HashSet<string>(names), new HashSet<string>(table.Columns.Cast<DataColumn>().Select(x => x.ColumnName)));
            // Rows go row by row. A3 is missing because its row is hidden, and B4 is present even
            // though it has no value of its own, because it shares the merged fill.
            Assert.Equal(new[] { "A1", "B1", "A2", "B2", "C2", "A4", "B4" }, rows.Keys);

            // The font style has a leading space, " Bold", and fcolor is six hex digits with no
            // alpha.
            Assert.Equal(new object[] { "Room", " Bold", true, "Thin", "000000" }, new[] { "text", "fstyle", "bold", "bstyleB", "fcolor" }.Select(x => rows["A1"][x]));
            // Values are stored as strings; a cell without a formula has an empty string, not
            // null.
            Assert.Equal(new object[] { "12.5", "12.5", "", " Regular" }, new[] { "text", "value", "formula", "fstyle" }.Select(x => rows["B2"][x]));
            Assert.Equal(new object[] { "25", "B2*2" }, new[] { "value", "formula" }.Select(x => rows["C2"][x]));

            // The hidden row takes no room: row 4 starts two visible rows (15 points each) down.
            Assert.Equal(2 * 15 * 25.4 / 72, (double)rows["A4"]["topS"], 6);
            // A4 starts at the sheet's left edge, so B4's left offset equals A4's width.
            Assert.Equal((double)rows["A4"]["width"], (double)rows["B4"]["leftS"], 6);
            // Merge data are strings: the range spans 2 columns and 1 row, A4 is the first cell,
            // and the fill is the ARGB FFFFFF00.
            Assert.Equal(new object[] { "Total", "True", "2", "1", "True", "A4", "FFFFFF00" },
                new[] { "text", "merge", "mergedColumns", "mergedRows", "mergedfirst", "mergedFirstAddress", "fillColor" }.Select(x => rows["A4"][x]));
            // B4 is part of the merge but not its first cell, so it has no text and no first
            // address, but it keeps the fill.
            Assert.Equal(new object[] { "", "True", "False", "", "FFFFFF00" },
                new[] { "text", "merge", "mergedfirst", "mergedFirstAddress", "fillColor" }.Select(x => rows["B4"][x]));
        }

        [Fact]
        public void AnUnknownSheetGivesAnEmptyTable()
        {
            // An in-memory package is enough here, since nothing is saved.
            using (var package = new ExcelPackage())
            {
                package.Workbook.Worksheets.Add("Sheet").Cells["A1"].Value = "x";
                // Asking for a sheet name that is not in the workbook gives a table with no
                // columns and no rows.
                var table = Commands.GetAllFromExcelSheet(package, "Other");
                Assert.Empty(table.Columns);
                Assert.Empty(table.Rows);
            }
        }

        // A column 4 characters (21 points) wide holds one of the two-letter words a line, not two.
        [Theory]
        [InlineData("ab cd ef", 45, "ab\ncd\nef", 3, "True")]  // wrapped to the column's width
        [InlineData("ab cd ef", 15, "ab cd ef", 1, "True")]    // a row too low for two lines keeps one
        [InlineData("ab\ncd", 15, "ab\ncd", 2, "True")]        // its own line breaks count in a low row too
        [InlineData("abcdefghijklmnop", 45, "abcdefghijklmnop", 1, "False")] // one word is never wrapped
        [InlineData("аб вг W1", 45, "аб\nвг\nW1", 3, "True")] // words of any alphabet count
        public void TextIsWrappedToTheCell(string text, double rowHeight, string expectedText, int expectedLines, string expectedWrap)
        {
            // The column is set to 4 characters wide, and the row height decides how many wrapped
            // lines fit.
            var cell = Read(ws =>
            {
                ws.Cells["A1"].Value = text;
                ws.Cells["A1"].Style.WrapText = true;
                ws.Column(1).Width = 4;
                ws.Row(1).Height = rowHeight;
            })["A1"];
            // lines is compared as an int and wrap as the string "True" or "False".
            Assert.Equal(new object[] { expectedText, expectedLines, expectedWrap }, new[] { "text", "lines", "wrap" }.Select(x => cell[x]));
        }

        [Fact]
        public void ARunCentredAcrossTheSelectionStartsAtTextAtColumnOneOrAfterAnotherAlignment()
        {
            // A1:C1 is centred across the selection, D1 is not, and E1 is centred alone. Only B1
            // has text, and the border gives every cell from A1 to E1 a row.
            var rows = Read(ws =>
            {
                ws.Cells["B1"].Value = "Title";
                Border(ws.Cells["A1:E1"], "B", ExcelBorderStyle.Thin);
                ws.Cells["A1:C1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.CenterContinuous;
                ws.Cells["E1"].Style.HorizontalAlignment = ExcelHorizontalAlignment.CenterContinuous;
            });
            // In order A1 to E1: A1, B1 and C1 are centred across the selection; D1 is not; E1 is.
            Assert.Equal(new[] { "True", "True", "True", "False", "True" }, rows.Values.Select(x => (string)x["centeredPerSelection"]));
            // A1 starts a run because it is in column one, and B1 because it holds text; C1
            // continues B1's run. E1 starts a new run because D1 before it has another alignment.
            Assert.Equal(new[] { "True", "True", "False", "False", "True" }, rows.Values.Select(x => (string)x["centeredfirst"]));
            Assert.Equal(new[] { "A1", "B1", "", "", "E1" }, rows.Values.Select(x => (string)x["centeredFirstAddress"]));
        }

        [Fact]
        public void AnEmptyLeftOrTopBorderTakesTheRightOrBottomBorderOfTheCellBeside()
        {
            // A1 has a right and a bottom border, but B1 and A2 are blank: C1 and C2 are not beside A1.
            var rows = Read(ws =>
            {
                ws.Cells["A1"].Value = "a";
                Border(ws.Cells["A1"], "R", ExcelBorderStyle.Thin);
                Border(ws.Cells["A1"], "B", ExcelBorderStyle.Medium);
                ws.Cells["C1"].Value = "c";
                ws.Cells["B2"].Value = "e";
                Border(ws.Cells["B2"], "B", ExcelBorderStyle.Dashed);
                ws.Cells["C2"].Value = "f";
                ws.Cells["A3"].Value = "g";
                Border(ws.Cells["A3"], "R", ExcelBorderStyle.Double);
                ws.Cells["B3"].Value = "h";
            });
            // B3's left border comes from A3's right (Double) and its top from B2's bottom
            // (Dashed). C1 and C2 get nothing from A1, because their left neighbours B1 and B2
            // have no right border, and B2's top neighbour B1 has no bottom border.
            Assert.Equal(new[] { "C1 None None", "B2 None None", "C2 None None", "B3 Double Dashed" },
                new[] { "C1", "B2", "C2", "B3" }.Select(x => $"{x} {rows[x]["bstyleL"]} {rows[x]["bstyleT"]}"));
        }

        [Theory]
        [InlineData(true, false, "Thin", "None")]
        [InlineData(false, true, "None", "Thin")]
        public void EachDiagonalHasTheDiagonalStyleOnlyWhenDrawn(bool up, bool down, string expectedUp, string expectedDown)
        {
            var cell = Read(ws =>
            {
                // The diagonal style is set either way; only the up and down flags change between
                // rows.
                ws.Cells["A1"].Style.Border.Diagonal.Style = ExcelBorderStyle.Thin;
                ws.Cells["A1"].Style.Border.DiagonalUp = up;
                ws.Cells["A1"].Style.Border.DiagonalDown = down;
            })["A1"];
            // A diagonal that is not drawn must read "None", even though the style is set.
            Assert.Equal(new[] { expectedUp, expectedDown }, new[] { (string)cell["bstyleDU"], (string)cell["bstyleDD"] });
        }

        // As Excel writes them: a theme lists dark 1, light 1, dark 2, light 2, then the accents; a fill names a colour
        // of it by index (light 1, dark 1, light 2, dark 2, accents) and a tint.
        private const string Theme = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements>"
            + "<a:clrScheme name=\"Office\"><a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1><a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>"
            + "<a:dk2><a:srgbClr val=\"1F497D\"/></a:dk2><a:lt2><a:srgbClr val=\"EEECE1\"/></a:lt2><a:accent1><a:srgbClr val=\"4F81BD\"/></a:accent1></a:clrScheme>"
            + "</a:themeElements></a:theme>";

        [Theory]
        [InlineData("0", "-0.499984740745262", "FF808080")]  // light 1 (background 1), darker 50%
        [InlineData("4", "0.39997558519241921", "FF95B3D7")] // accent 1, lighter 40%
        public void AFillInAThemeColourGivesTheColourOfTheWorkbooksTheme(string theme, string tint, string expected)
        {
            // The styles replacement changes only the exact text rgb="FFFF0000" tint="0". If the
            // saved styles lack it, the fill stays red. The relationship and theme part give the
            // workbook the theme that the index points to.
            var cell = Read(ws =>
            {
                ws.Cells["A1"].Style.Fill.PatternType = ExcelFillStyle.Solid;
                ws.Cells["A1"].Style.Fill.BackgroundColor.SetColor(Color.Red);
            },
                ("xl/styles.xml", x => x.Replace("rgb=\"FFFF0000\" tint=\"0\"", $"theme=\"{theme}\" tint=\"{tint}\"")),
                ("xl/_rels/workbook.xml.rels", x => x.Replace("</Relationships>",
                    "<Relationship Id=\"rId9\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme\" Target=\"theme/theme1.xml\"/></Relationships>")),
                ("xl/theme/theme1.xml", x => Theme))["A1"];
            // Light 1 is FFFFFF darkened by 50%, which gives 808080. Accent 1, 4F81BD, lightened
            // by 40% gives 95B3D7.
            Assert.Equal(expected, cell["fillColor"]);
        }

        [Theory]
        [InlineData(90, true)]   // upwards
        [InlineData(180, true)]  // downwards
        [InlineData(255, true)]  // stacked
        [InlineData(45, false)]  // turned, not vertical
        public void TextIsVerticalWhenTurnedUpOrDownOrStacked(int rotation, bool expected)
        {
            // IsVertical is tested directly on the rotation number, with no sheet involved.
            Assert.Equal(expected, Commands.IsVertical(rotation));
        }

        public void Dispose()
        {
            // Deletes recursively, so the saved workbook goes along with the folder.
            Directory.Delete(_folder, true);
        }
    }
}
