using System.Data;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Tests.ElementUtils;
using Xunit;
using RowAddition = RalnoDor.Revit.Extentions.LevelSectionRowAddition.LevelSectionRowAddition;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Part 005's level sections: a table row for each level an element spans.
    /// </summary>
    public class LevelSectionRowAdditionTests
    {
        /// <summary>
        /// A table of the elements with their level sections, after the document's level rows are added to it.
        /// </summary>
        private static DataTable AddLevelSectionRows(Document document, params (Element Element, string Section)[] rows)
        {
            var table = new DataTable();
            table.Columns.Add("ElementObject", typeof(object));
            table.Columns.Add("LevelSection");
            foreach (var row in rows)
                table.Rows.Add(row.Element, row.Section);
            var uiApp = new UIApplication();
            uiApp.ActiveUIDocument = new UIDocument(uiApp, document);

            RowAddition.AddLevelSelectionRows(ref table, uiApp);
            return table;
        }

        [Fact]
        public void AnElementGetsARowForEachFurtherLevelItSpans()
        {
            var document = new Document();
            var levels = new[] { 20.0, 0, 10 }.Select(x => document.AddElement(new Level() { Name = "L" + x, Elevation = x })).ToList();
            document.AddElement(new View3D());
            var low = document.AddElement(new Wall() { LevelId = levels[1].Id }).WithBox(XYZ.Zero, new XYZ(5, 1, 15));
            var high = document.AddElement(new Wall() { LevelId = levels[1].Id }).WithBox(new XYZ(0, 0, 12), new XYZ(5, 1, 25));

            var table = AddLevelSectionRows(document, (low, ""), (high, "L10"));

            // A row without a section takes the element's level; a copy naming the row's own section is dropped.
            Assert.Equal(new[] { "0 L0", "1 L10", "0 L10", "1 L20" }, table.Rows.Cast<DataRow>().Select(x => (x[0] == high ? 1 : 0) + " " + x[1]));
        }

        [Fact]
        public void AnElementWithoutABoxKeepsItsRowAndTheOthersAreStillAdded()
        {
            var document = new Document();
            var levels = new[] { 0.0, 10 }.Select(x => document.AddElement(new Level() { Name = "L" + x, Elevation = x })).ToList();
            document.AddElement(new View3D());
            var hidden = document.AddElement(new Wall() { LevelId = levels[0].Id });
            var wall = document.AddElement(new Wall() { LevelId = levels[0].Id }).WithBox(XYZ.Zero, new XYZ(5, 1, 15));

            var table = AddLevelSectionRows(document, (hidden, ""), (wall, ""));

            Assert.Equal(new[] { "1 L0", "0 L0", "0 L10" }, table.Rows.Cast<DataRow>().Select(x => (x[0] == hidden ? 1 : 0) + " " + x[1]));
        }
    }
}
