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
        [Fact]
        public void AnElementGetsARowForEachFurtherLevelItSpans()
        {
            var document = new Document();
            var levels = new[] { 20.0, 0, 10 }.Select(x => document.AddElement(new Level() { Name = "L" + x, Elevation = x })).ToList();
            document.AddElement(new View3D());
            var low = document.AddElement(new Wall() { LevelId = levels[1].Id }).WithBox(XYZ.Zero, new XYZ(5, 1, 15));
            var high = document.AddElement(new Wall() { LevelId = levels[1].Id }).WithBox(new XYZ(0, 0, 12), new XYZ(5, 1, 25));
            var table = new DataTable();
            table.Columns.Add("ElementObject", typeof(object));
            table.Columns.Add("LevelSection");
            table.Rows.Add(low, "");
            table.Rows.Add(high, "L10");
            var uiApp = new UIApplication();
            uiApp.ActiveUIDocument = new UIDocument(uiApp, document);

            RowAddition.AddLevelSelectionRows(ref table, uiApp);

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
            var table = new DataTable();
            table.Columns.Add("ElementObject", typeof(object));
            table.Columns.Add("LevelSection");
            table.Rows.Add(hidden, "");
            table.Rows.Add(wall, "");
            var uiApp = new UIApplication();
            uiApp.ActiveUIDocument = new UIDocument(uiApp, document);

            RowAddition.AddLevelSelectionRows(ref table, uiApp);

            Assert.Equal(new[] { "1 L0", "0 L0", "0 L10" }, table.Rows.Cast<DataRow>().Select(x => (x[0] == hidden ? 1 : 0) + " " + x[1]));
        }
    }
}
