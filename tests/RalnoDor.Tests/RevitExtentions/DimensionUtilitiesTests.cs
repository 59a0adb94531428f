/*
 * Exercises DimensionUtilities on dimensions along _along, a line at y = -1 from x = -1 to 10.
 * Their references come from model lines that cross this line at chosen x values. The constructor
 * adds a section view and a type named Linear, and starts a transaction that Dispose rolls back
 * after each test. Segment values are rounded to 9 decimals so that floating-point error does not
 * upset exact comparisons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.Utilities;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Part 005's dimension utilities on straight dimensions along X between lines across it.
    /// </summary>
    public class DimensionUtilitiesTests : IDisposable
    {
        private readonly Document _document = new Document();
        private readonly View _view;
        private readonly DimensionType _linear;
        private readonly Transaction _transaction;
        /// <summary>
        /// All reference lines run from y = 0 to 1, so they cross this line at right angles.
        /// </summary>
        private readonly Line _along = Line.CreateBound(new XYZ(-1, -1, 0), new XYZ(10, -1, 0));

        public DimensionUtilitiesTests()
        {
            _view = _document.AddElement(new ViewSection());
            _linear = _document.AddElement(new DimensionType() { Name = "Linear" });
            _transaction = new Transaction(_document, "Dimensions");
            _transaction.Start();
        }

        public void Dispose() => _transaction.RollBack();

        /// <summary>
        /// The reference of a line across the dimension's line at x.
        /// </summary>
        private Reference At(double x)
        {
            var line = Line.CreateBound(new XYZ(x, 0, 0), new XYZ(x, 1, 0));
            _document.AddElement(new ModelLine()).SetGeometry(new GeometryElement(new[] { line }));
            return line.Reference;
        }

        /// <summary>
        /// The xs keep the order given, which does not have to be sorted.
        /// </summary>
        private ReferenceArray At(params double[] xs) => DimensionUtilities.ToRefreneceArray(xs.Select(At).ToList());

        private static IEnumerable<double> Segments(Dimension dimension) => dimension.Segments.Cast<DimensionSegment>().Select(x => Math.Round(x.Value.Value, 9));

        [Fact]
        public void ADimensionIsCreatedWithoutZeroSegmentsAndFlippedByItsType()
        {
            var dimension = DimensionUtilities.CreateDimension(_view, _along, At(5, 0, 2, 2), _linear);

            // References given out of order are ordered along the line; the one giving a zero segment is left out.
            Assert.Equal(new[] { 2.0, 3 }, Segments(dimension));
            Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(Dimension)));

            // References at 0, 2 and 5 give segments 2 and 3, and the Linear Flipped type returns
            // them reversed.
            var flipped = DimensionUtilities.CreateDimension(_view, _along, At(0, 2, 5), _document.AddElement(new DimensionType() { Name = "Linear Flipped" }));
            Assert.Equal(new[] { 3.0, 2 }, Segments(flipped));
            Assert.Equal(2, new FilteredElementCollector(_document).OfClass(typeof(Dimension)).GetElementCount());
            // References not across the line make no dimension.
            var lengthwise = _document.AddElement(new ModelLine());
            // This line runs along X from the origin, parallel to the dimension line.
            lengthwise.SetGeometry(new GeometryElement(new[] { Line.CreateBound(XYZ.Zero, XYZ.BasisX) }));
            Assert.Null(DimensionUtilities.CreateDimension(_view, _along, DimensionUtilities.ToRefreneceArray(new List<Reference>() { At(3), ((Line)lengthwise.get_Geometry(null).Single()).Reference }), _linear));
        }

        [Fact]
        public void OfTwoReferencesTheOneNearerAnEndIsRemoved()
        {
            // Lines at 0, 1, 4 and 6 give segments 1, 3 and 2.
            var references = At(0, 1, 4, 6);
            var dimension = _document.Create.NewDimension(_view, _along, references, _linear);

            // The line at 1 is 1 from the end at 0, and the one at 4 is 2 from the end at 6, so
            // the line at 1 goes. That leaves segments 4 and 2 in a new dimension, and the old
            // dimension is deleted.
            var result = DimensionUtilities.RemoveOneOfPassedReferences(dimension, references[2], references[1]);

            Assert.Equal(new[] { 4.0, 2 }, Segments(result));
            Assert.Null(_document.GetElement(dimension.Id));
            // A line at 8 is not in the dimension, so the same dimension comes back.
            Assert.Same(result, DimensionUtilities.RemoveOneOfPassedReferences(result, references[3], At(8)));
        }

        [Fact]
        public void DimensionsEqualFromTheirSecondSegmentAreDeletedAsDuplicates()
        {
            // The segments are 2 and 3 for kept, 1 and 3 for duplicate, and 2 and 4 for other.
            // Only duplicate matches kept from the second segment on.
            var kept = _document.Create.NewDimension(_view, _along, At(0, 2, 5), _linear);
            var duplicate = _document.Create.NewDimension(_view, _along, At(1, 2, 5), _linear);
            var other = _document.Create.NewDimension(_view, _along, At(0, 2, 6), _linear);
            var list = new List<Dimension>() { duplicate, other };

            // The deleted dimension is also taken out of the list passed in.
            DimensionUtilities.DeleteEqualDimensions(list, new List<Dimension>() { kept });

            Assert.Equal(new[] { other }, list);
            Assert.Null(_document.GetElement(duplicate.Id));
        }

        [Fact]
        public void SingleSegmentDimensionsAreDuplicatesOnlyOfTheSameLength()
        {
            // With only one segment, the lengths decide. Duplicate, from 1 to 3, is 2 long like
            // kept, while longer is 3 and stays.
            var kept = _document.Create.NewDimension(_view, _along, At(0, 2), _linear);
            var duplicate = _document.Create.NewDimension(_view, _along, At(1, 3), _linear);
            var longer = _document.Create.NewDimension(_view, _along, At(0, 3), _linear);
            var list = new List<Dimension>() { duplicate, longer };

            DimensionUtilities.DeleteEqualDimensions(list, new List<Dimension>() { kept });

            Assert.Equal(new[] { longer }, list);
            Assert.Null(_document.GetElement(duplicate.Id));
        }

        [Fact]
        public void AGridsReferenceIsTakenFromItsLine()
        {
            // The grid at x = 3 coincides with the line at 3, which gives a zero segment.
            var grid = _document.AddElement(new Grid() { Curve = Line.CreateBound(new XYZ(3, 0, 0), new XYZ(3, 1, 0)) });
            grid.SetGeometry(new GeometryElement(new[] { grid.Curve }));
            var dimension = _document.Create.NewDimension(_view, _along, DimensionUtilities.ToRefreneceArray(new List<Reference>() { At(0), new Reference(grid), At(3), At(5) }), _linear);

            // Segments 3, 0 and 2 become 3 and 2. The grid is kept, the line at 3 is dropped, and
            // the grid is now referred to through its curve.
            var fixedDimension = Assert.Single(DimensionUtilities.RemoveZeroSegments(new List<Dimension>() { dimension }, _view));

            Assert.Equal(new[] { 3.0, 2 }, Segments(fixedDimension));
            Assert.Same(grid.Curve.Reference, fixedDimension.References.Cast<Reference>().Single(x => x.ElementId == grid.Id));
        }
    }
}
