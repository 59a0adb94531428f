/*
 * Tests the common sort-mark helpers on a GridModel. They create the hidden element-data
 * parameter, take a category from the selection and read the grid's selected cells into a
 * parameter name and elements. When a selected cell's column cannot hold marks, the grid read
 * opens a picker, which DialogCloser answers with Comments.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses;
using RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Sort and mark's common helpers: the category chosen, the hidden data parameter, the grid read (part 005).
    /// </summary>
    public class SortMarkCommonTests : AddInTestBase
    {
        /// <summary>
        /// A fresh model per test, since the first test changes the framing category of the beam.
        /// </summary>
        private readonly GridModel _model = new GridModel();

        [Fact]
        public void TheHiddenDataParameterIsBoundToEveryCategoryThatTakesParameters()
        {
            // Turning off bound parameters for the framing category is what leaves the beam
            // without the data parameter.
            _model.Beam.Category.AllowsBoundParameters = false;
            SortMarkCommon.CreateSharedParameters(new SMConfig(_model.Wall.Category, "SortMark"), _model.Application);

            // The wall, the column and the project information all receive the parameter as text.
            foreach (var element in new Element[] { _model.Wall, _model.Column, _model.Document.ProjectInformation })
                Assert.Equal(SpecTypeId.String.Text, element.LookupParameter(SMConfig.ElementDataParameterName).Definition.GetDataType());
            Assert.Null(_model.Beam.LookupParameter(SMConfig.ElementDataParameterName));
            // The data parameter is bound, yet it is kept out of the list that the pickers offer.
            Assert.False(InstaceTextParametersGetter.GetAllVisibleInstanceParameters(_model.Document, _model.Wall.Category, SpecTypeId.String.Text).ContainsKey(SMConfig.ElementDataParameterName));
        }

        [Fact]
        public void TheCategoryIsTheLastSelectedElementsAndItsElementsAreItsInstances()
        {
            // The level is last in the selection, yet the category comes from the beam before it.
            _model.Application.ActiveUIDocument.Selection.SetElementIds(new List<ElementId>() { _model.Wall.Id, _model.Beam.Id, _model.Level1.Id });

            var category = SortMarkCommon.GetCategoryFromSelectedElement(_model.Application.ActiveUIDocument);

            Assert.Equal("StructuralFraming", category.Name);
            // Only the beam instance is returned for that category.
            Assert.Equal(new[] { _model.Beam }, SortMarkCommon.GetElementsByCategory(_model.Document, category));
        }

        [Fact]
        public void ACellOfAParameterThatCannotHoldMarksHasATextParameterChosen()
        {
            // A cell in the text column is taken as it is, with no dialog.
            var read = _model.Read(SortMarkCommon.SortMarkGetDataFromDataGrid, (0, "Comments"));
            Assert.Equal((true, "Comments"), (read.Taken, read.Parameter));

            // The Elevation cell holds a length, so the picker opens and Comments is chosen; the
            // row still gives the wall.
            using (new DialogCloser(form => GridModel.Choose(form, "Comments")))
                read = _model.Read(SortMarkCommon.SortMarkGetDataFromDataGrid, (0, "Elevation"));
            Assert.Equal((true, "Comments"), (read.Taken, read.Parameter));
            Assert.Equal(new[] { _model.Wall }, read.Elements);
        }

        [Fact]
        public void CellsOfOneRowGiveTheRowsElement()
        {
            using (new DialogCloser(form => GridModel.Choose(form, "Comments")))
            {
                // Two cells of row 0 yield the wall once.
                var read = _model.Read(SortMarkCommon.SortMarkGetDataFromDataGrid, (0, "Elevation"), (0, "Comments"));
                Assert.Equal((true, "Comments"), (read.Taken, read.Parameter));
                Assert.Equal(new[] { _model.Wall }, read.Elements);
            }
        }
    }
}
