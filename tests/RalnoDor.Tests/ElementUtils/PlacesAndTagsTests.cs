/*
 * Checks the project base point and conversions into survey coordinates, tag creation in a view,
 * ordering levels by elevation and doubling a text type's leader offset. The position test sets
 * the active location to 100 east-west, 50 north-south and a quarter turn, then reads the base
 * point from its non-shared base point element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// The project base point and survey coordinates, tags, levels in order and text note offsets (part 003's
    /// ProjectBasePointUtils, IndependentTagUtils, LevelListSorter and TextNoteTypeExt).
    /// </summary>
    public class PlacesAndTagsTests
    {
        private readonly Document _document = new Document();

        [Fact]
        public void TheProjectBasePointIsPlacedInSurveyCoordinates()
        {
            _document.ActiveProjectLocation.OriginPosition = new ProjectPosition(100, 50, 0, System.Math.PI / 2);
            // Before any base point element exists, the base point is expected at the origin.
            Model.AssertPoint(XYZ.Zero, ProjectBasePointUtils.GetProjectBasePoint(_document));

            // A shared base point without values is added first. The values read later come from
            // the non-shared one added after it.
            _document.AddElement(new BasePoint() { IsShared = true, Category = Model.Category(BuiltInCategory.OST_ProjectBasePoint) });
            var basePoint = _document.AddElement(new BasePoint() { Category = Model.Category(BuiltInCategory.OST_ProjectBasePoint) });
            basePoint.AddParameter(new Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM, 10.0));
            basePoint.AddParameter(new Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM, 20.0));
            basePoint.AddParameter(new Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM, 3.0));

            // The offsets are added: (10 + 100, 20 + 50, 3) = (110, 70, 3).
            Model.AssertPoint(new XYZ(110, 70, 3), ProjectBasePointUtils.GetProjectBaseCoordinate(_document));
            Model.AssertPoint(new XYZ(10, 20, 3), ProjectBasePointUtils.GetProjectBasePoint(_document));
            // A quarter turn takes (1, 2, 0) to (-2, 1, 0), and shifting by (100, 50) gives (98,
            // 51, 0).
            Model.AssertPoint(new XYZ(98, 51, 0), ProjectBasePointUtils.GetTransformedByProjectSurveyPoint(_document, new XYZ(1, 2, 0)));
            // An elevation of 7 comes back as 7, because the location's elevation is 0.
            Assert.Equal(7, ProjectBasePointUtils.GetElevationByProjectSurveyPoint(_document, 7), 9);
        }

        [Fact]
        public void AnElementIsTaggedInAViewOnly()
        {
            var view = _document.AddElement(new View());
            var wall = _document.AddElement(new Wall());

            // The true argument asks for a leader, which the tag then reports.
            var tag = IndependentTagUtils.CreateTag(_document, view, wall, true, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, new XYZ(1, 2, 0));

            Assert.Equal(wall.Id, tag.TaggedLocalElementId);
            Assert.True(tag.HasLeader);
            // A view that was never added to the document gives null instead of a tag.
            Assert.Null(IndependentTagUtils.CreateTag(_document, new View(), wall, true, TagMode.TM_ADDBY_CATEGORY, TagOrientation.Horizontal, XYZ.Zero));
        }

        [Fact]
        public void LevelsAreSortedByElevationAndTextNotesOffsetTwice()
        {
            var levels = new List<Level>() { new Level() { Name = "2", Elevation = 3 }, new Level() { Name = "0", Elevation = -3 }, new Level() { Name = "1", Elevation = 0 } };
            // Sorting by the elevations 3, -3 and 0 gives the order -3, 0, 3, so the names read 0,
            // 1, 2.
            levels.Sort(new LevelListSorter());
            var textType = new TextNoteType();
            textType.AddParameter(new Parameter(BuiltInParameter.LEADER_OFFSET_SHEET, 0.01));

            Assert.Equal("012", string.Concat(levels.Select(x => x.Name)));
            // A leader offset of 0.01 doubled gives 0.02.
            Assert.Equal(0.02, textType.LeaderOffsetSheet2x(), 9);
            // A type without the leader offset parameter gives 0.
            Assert.Equal(0, new TextNoteType().LeaderOffsetSheet2x());
        }
    }
}
