/*
 * Checks CalculateCoordinates on a GridModel with a wall and a column. It covers the text given
 * for the shared or project coordinates of a curve's start, middle or end, and the shared point
 * computed, compared with ActiveProjectLocation.GetProjectPosition. With its constructor flag set,
 * the calculation leaves a hidden BID_Tmp_Length parameter on the project information and writes
 * BID_Coordinates.txt. Without the flag, the text is empty.
 */
using System.IO;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands;
using RalnoDor.Tests.ElementUtils;
using RalnoDor.Utilities.AppDomainUtils;
using Xunit;
using PointType = RalnoDor.Revit.Extentions.Common.Controls.Modify2MenuCommands.CalculateCoordinates.CurveCalculationtype;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Shared and project coordinates of elements' points (part 005).
    /// </summary>
    public class CoordinatesTests : AddInTestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own model.
        /// </summary>
        private readonly GridModel _model = new GridModel();

        /// <summary>
        /// The call runs inside a transaction because, with the flag set to true, the calculation
        /// adds a parameter to the document.
        /// </summary>
        private string Coordinates(Element element, PointType pointType)
        {
            using (var transaction = new Transaction(_model.Document, "Coordinates"))
            {
                transaction.Start();
                var coordinates = new CalculateCoordinates(_model.Application, true).CalculateCoordinatess(element, pointType);
                transaction.Commit();
                return coordinates;
            }
        }

        /// <summary>
        /// Builds the expected text with the document's own units, so the assertion holds whatever
        /// those units are.
        /// </summary>
        private string Format(double length) => UnitFormatUtils.Format(_model.Document.GetUnits(), SpecTypeId.Length, length, false);

        [Fact]
        public void TheSharedCoordinatesOfAWallsStartAreShownInTheProjectsUnits()
        {
            // The wall starts at (3, 4, 2), and its east-west and north-south values are joined by
            // a semicolon.
            var shared = _model.Document.ActiveProjectLocation.GetProjectPosition(new XYZ(3, 4, 2));

            Assert.Equal(Format(shared.EastWest) + ";" + Format(shared.NorthSouth), Coordinates(_model.Wall, PointType.SharedStartPoint));
            var length = _model.Document.ProjectInformation.LookupParameter("BID_Tmp_Length");
            Assert.False(((InternalDefinition)length.Definition).Visible);
            Assert.Contains("BID_Coordinates", File.ReadAllText(ApplicationData.GetFileName("BID_Coordinates.txt", false)));
        }

        [Fact]
        public void ProjectCoordinatesAreThePointsOwnAtTheStartMiddleOrEndOfTheCurve()
        {
            // The wall runs from x = 3 to 13 ft at y = 4, so its middle is 8 ft (2438 mm) and its
            // end 3962 mm. The y value of 4 ft is 1219 mm, and the column's x of -3 ft is -914 mm.
            Assert.Equal("2438 mm;1219 mm", Coordinates(_model.Wall, PointType.ProjectMiddlePoint));
            Assert.Equal("3962 mm;1219 mm", Coordinates(_model.Wall, PointType.ProjectEndPoint));
            Assert.Equal("-914 mm;1219 mm", Coordinates(_model.Column, PointType.ProjectStartPoint));
            Assert.Equal("", Coordinates(_model.Wall, PointType.Undefined));
        }

        [Fact]
        public void WithoutTheTemporaryLengthParameterNothingIsShown()
        {
            Assert.Equal("", new CalculateCoordinates(_model.Application).CalculateCoordinatess(_model.Wall, PointType.ProjectStartPoint));
            Assert.Null(_model.Document.ProjectInformation.LookupParameter("BID_Tmp_Length"));
        }

        [Fact]
        public void APointIsTurnedByTheSurveyAngleAndMovedByItsPosition()
        {
            var coordinates = new CalculateCoordinates(_model.Application);
            // East-west 10, north-south 20, elevation 5 and angle 0 only move the point, so (3, 4,
            // 1) becomes (13, 24, 6).
            Model.AssertPoint(new XYZ(13, 24, 6), coordinates.CalculateSharedCoordinates(new XYZ(3, 4, 1), 10, 20, 5, 0));
            // One point in each of the other quadrants checks the signs of the rotation.
            foreach (var point in new[] { new XYZ(3, -4, 1), new XYZ(-3, -4, 1), new XYZ(-3, 4, 1) })
            {
                var shared = _model.Document.ActiveProjectLocation.GetProjectPosition(point);
                Model.AssertPoint(new XYZ(shared.EastWest, shared.NorthSouth, shared.Elevation), coordinates.CalculateSharedCoordinates(point));
            }
            var column = _model.Document.ActiveProjectLocation.GetProjectPosition(new XYZ(-3, 4, 0));
            Model.AssertPoint(new XYZ(column.EastWest, column.NorthSouth, column.Elevation), coordinates.CalculateSharedCoordinates(_model.Column, PointType.SharedStartPoint));
            Model.AssertPoint(new XYZ(-3, 4, 1), coordinates.CalculateProjectCoordinatesColumns(_model.Column));
        }

        [Fact]
        public void APointNearlyOnTheYAxisIsTurnedLikeAnyOther()
        {
            // An x of 0.005 puts the point almost on the Y axis, and it must still match the
            // location's transform.
            var point = new XYZ(0.005, 40, 1);
            var shared = _model.Document.ActiveProjectLocation.GetProjectPosition(point);
            Model.AssertPoint(new XYZ(shared.EastWest, shared.NorthSouth, shared.Elevation), new CalculateCoordinates(_model.Application).CalculateSharedCoordinates(point));
        }
    }
}
