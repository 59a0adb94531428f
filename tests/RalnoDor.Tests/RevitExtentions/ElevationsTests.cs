/*
 * Checks CalculateElevations on a GridModel whose wall, beam and column have an Elevation
 * parameter. A short code picks the point measured, such as the bottom, centre or top, and what it
 * is measured from. The tests pin the value each code gives for this model. The Elevation helper
 * passes no parameter name and returns the value computed, while the other tests write to a
 * parameter and read it back. Recalculation, the menu's document check and the grid reader that
 * picks the target parameter are covered too.
 */
using System.Collections.Generic;
using Ac.ProgressBar;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Elevations of the elements chosen in a grid, written to a length parameter (part 005).
    /// </summary>
    public class ElevationsTests : AddInTestBase
    {
        private readonly GridModel _model = new GridModel();

        private double Elevation(string code, Element element, Level level = null, bool projectElevation = false) =>
            CalculateElevations.CalculateElevationss(code, new List<Element>() { element }, null, _model.Application, false, level, projectElevation, true);

        [Fact]
        public void TheTopElevationsInSharedCoordinatesAreWrittenToTheChosenParameter()
        {
            // The value returned is the last element's, the beam's 59, and the progress bar takes
            // one step per element.
            var last = CalculateElevations.CalculateElevationss("T", new List<Element>() { _model.Wall, _model.Beam }, "Elevation", _model.Application);

            Assert.Equal(55, _model.Elevation(_model.Wall));
            Assert.Equal(59, _model.Elevation(_model.Beam));
            Assert.Equal(59, last);
            Assert.Equal(2, Progress.Step);
            Assert.True(Progress.IsMarquee);
        }

        [Fact]
        public void ABoxIsMeasuredFromTheSurveyOrTheProjectOrigin()
        {
            // The wall's box runs from 2 to 5 in project coordinates and from 52 to 55 in shared
            // ones. Its shared centre is therefore 53.5 and its project centre 3.5.
            Assert.Equal(52, Elevation("SB", _model.Wall));
            Assert.Equal(53.5, Elevation("C", _model.Wall));
            Assert.Equal(5, Elevation("PT", _model.Wall));
            Assert.Equal(3.5, Elevation("PC", _model.Wall));
        }

        [Fact]
        public void AColumnIsMeasuredByItsLevelsAndOffsets()
        {
            // The column's project bottom of 1 and top of 9 put its centre at 5, which is 55 in
            // shared coordinates.
            Assert.Equal(51, Elevation("B", _model.Column));
            Assert.Equal(55, Elevation("SC", _model.Column));
            Assert.Equal(9, Elevation("PT", _model.Column));
        }

        [Fact]
        public void ABoxIsMeasuredFromItsLevelTheLevelAboveOrTheLevelGiven()
        {
            // The wall's level is at 0, so its bottom of 2 stays 2. The level above and Level2 are
            // both at 10, which gives 5 - 10 = -5 and 3.5 - 10 = -6.5.
            Assert.Equal(2, Elevation("LB", _model.Wall));
            Assert.Equal(-5, Elevation("LAT", _model.Wall));
            Assert.Equal(-6.5, Elevation("LC", _model.Wall, _model.Level2));
            // The level's project elevation is taken against the box in shared coordinates, and the level above's from
            // the other side.
            Assert.Equal(52, Elevation("LB", _model.Wall, null, true));
            // The level above, at 10, minus the shared centre of 53.5 gives -43.5.
            Assert.Equal(-43.5, Elevation("LAC", _model.Wall, null, true));
            Assert.Equal(8, Elevation("LAB", _model.Beam, _model.Document.AddElement(new Level())));
        }

        [Fact]
        public void OnlyAnEditableLengthParameterIsWrittenAndAnUnknownCodeWritesZero()
        {
            // Comments is not a length parameter, so nothing is written and the wall keeps its 7.
            _model.Wall.LookupParameter("Elevation").Set(7.0);
            _model.Beam.LookupParameter("Elevation").IsReadOnly = true;
            CalculateElevations.CalculateElevationss("B", new List<Element>() { _model.Beam, _model.Wall }, "Comments", _model.Application);
            Assert.Equal(7, _model.Elevation(_model.Wall));

            // The unknown code X sets both values to 0, including the wall's 7.
            CalculateElevations.CalculateElevationss("X", new List<Element>() { _model.Wall, _model.Beam }, "Elevation", _model.Application);
            Assert.Equal(0, _model.Elevation(_model.Wall));
            Assert.Equal(0, _model.Elevation(_model.Beam));
        }

        [Fact]
        public void RecalculatingKnowsBottomAndTopOnly()
        {
            // Recalculation knows bottom and top only, so PB writes the wall's project bottom of 2
            // and C leaves the beam at 0.
            CalculateElevations.RecalculateElevations("PB", new List<Element>() { _model.Wall }, "Elevation", _model.Application);
            CalculateElevations.RecalculateElevations("C", new List<Element>() { _model.Beam }, "Elevation", _model.Application);

            Assert.Equal(2, _model.Elevation(_model.Wall));
            Assert.Equal(0, _model.Elevation(_model.Beam));
        }

        [Fact]
        public void RecalculatingSkipsAReadOnlyParameterAndGoesOn()
        {
            // The read-only beam is skipped, and the wall after it is still written.
            _model.Beam.LookupParameter("Elevation").IsReadOnly = true;
            CalculateElevations.RecalculateElevations("PB", new List<Element>() { _model.Beam, _model.Wall }, "Elevation", _model.Application);

            Assert.Equal(0, _model.Elevation(_model.Beam));
            Assert.Equal(2, _model.Elevation(_model.Wall));
        }

        [Fact]
        public void TheMenuIsForElementsOfTheActiveDocumentOnly()
        {
            Assert.True(CalculateElevations.SetCalculateElevationsMenu(new List<Element>() { _model.Wall, _model.Beam }, _model.Application));
            // A wall from a second GridModel belongs to another document, so the menu is not
            // offered.
            Assert.False(CalculateElevations.SetCalculateElevationsMenu(new List<Element>() { _model.Wall, new GridModel().Wall }, _model.Application));
        }

        [Fact]
        public void TheGridGivesTheCellsLengthParameterOrOneChosenForTheCategory()
        {
            // An Elevation cell gives that parameter and the row's category directly.
            var read = _model.Read(CalculateElevations.CalculateElevationsGetDataFromDataGrid, (0, "Elevation"));
            Assert.Equal((true, "Walls", "Elevation"), (read.Taken, read.Category, read.Parameter));
            Assert.Equal(new[] { _model.Wall }, read.Elements);

            var offered = new List<string>();
            // A Comments cell gives no length parameter, so a dialog offers the beam category's
            // parameters and Elevation is chosen.
            using (new DialogCloser(form => GridModel.Choose(form, "Elevation", offered)))
                read = _model.Read(CalculateElevations.CalculateElevationsGetDataFromDataGrid, (1, "Comments"));
            Assert.Equal((true, "StructuralFraming", "Elevation"), (read.Taken, read.Category, read.Parameter));
            Assert.Equal(new[] { "<Create a new shared parameter>", "Elevation" }, offered);
        }

        [Fact]
        public void CellsOfOneColumnOnElementsOfTwoCategoriesAreRefused()
        {
            // Both cells are in one column, but the wall and the beam belong to two categories, so
            // nothing is taken.
            Assert.False(_model.Read(CalculateElevations.CalculateElevationsGetDataFromDataGrid, (0, "Elevation"), (1, "Elevation")).Taken);
        }

        [Fact]
        public void CellsOfOneRowGiveTheRowsElement()
        {
            using (new DialogCloser(form => GridModel.Choose(form, "Elevation")))
            {
                // Two cells of the wall row yield the wall once, with the parameter picked in the
                // dialog.
                var read = _model.Read(CalculateElevations.CalculateElevationsGetDataFromDataGrid, (0, "Elevation"), (0, "Comments"));
                Assert.Equal((true, "Elevation"), (read.Taken, read.Parameter));
                Assert.Equal(new[] { _model.Wall }, read.Elements);
            }
        }
    }
}
