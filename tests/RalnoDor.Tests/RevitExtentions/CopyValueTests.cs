/*
 * Checks CopyValue.CopyValueGetDataFromDataGrid through GridModel.Read. Read selects the given
 * (row, column) cells and returns whether the data was taken, together with its category,
 * parameter and elements. Row 0 is the wall and row 1 the beam. When a cell gives no editable
 * parameter, a dialog offers one and DialogCloser picks it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// The parameter and elements a value is copied to, read from the grid's selection (part 005).
    /// </summary>
    public class CopyValueTests : AddInTestBase
    {
        private readonly GridModel _model = new GridModel();

        private (bool Taken, string Category, string Parameter, List<Element> Elements) Read(params (int Row, string Column)[] cells) =>
            _model.Read(CopyValue.CopyValueGetDataFromDataGrid, cells);

        [Fact]
        public void AnEditableCellGivesItsParameterAndElement()
        {
            var read = Read((0, "Comments"));
            Assert.Equal((true, "Walls", "Comments"), (read.Taken, read.Category, read.Parameter));
            Assert.Equal(new[] { _model.Wall }, read.Elements);
        }

        [Fact]
        public void AReadOnlyCellHasAnEditableParameterOfTheCategoryChosen()
        {
            // A read-only Comments makes the reader ask. Creating a new shared parameter is
            // offered first, then Elevation.
            _model.Beam.LookupParameter("Comments").IsReadOnly = true;
            var offered = new List<string>();
            using (new DialogCloser(form => GridModel.Choose(form, "Elevation", offered)))
            {
                var read = Read((1, "Comments"));
                Assert.Equal((true, "Elevation"), (read.Taken, read.Parameter));
                Assert.Equal(new[] { _model.Beam }, read.Elements);
            }
            Assert.Equal(new[] { "<Create a new shared parameter>", "Elevation" }, offered);
        }

        [Fact]
        public void CellsOfSeveralColumnsOnElementsOfTwoCategoriesAreRefused()
        {
            // Two columns on elements of two categories give no single parameter, so nothing is
            // taken.
            Assert.False(Read((0, "Comments"), (1, "Elevation")).Taken);
        }

        [Fact]
        public void CellsOfOneRowGiveTheRowsElement()
        {
            using (new DialogCloser(form => GridModel.Choose(form, "Comments")))
            {
                // The beam is listed once even though two cells of its row are selected.
                var read = Read((1, "Elevation"), (1, "Comments"));
                Assert.Equal((true, "Comments"), (read.Taken, read.Parameter));
                Assert.Equal(new[] { _model.Beam }, read.Elements);
            }
        }
    }
}
