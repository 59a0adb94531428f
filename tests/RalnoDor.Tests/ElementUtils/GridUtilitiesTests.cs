/*
 * Checks that the grid planes gathered around an element are complete, that they can be ordered
 * along a line or outward from a point, and that the grids crossing an element's extent are picked
 * out. Each test adds grids to its own document, because xUnit creates a new class instance for
 * every test.
 */
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils.GridUtils;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Grid planes and their order (part 003's GridUtilities).
    /// </summary>
    public class GridUtilitiesTests
    {
        private readonly Document _document = new Document();

        private Grid AddGrid(string name, XYZ start, XYZ end) => _document.AddElement(new Grid() { Name = name, Curve = Line.CreateBound(start, end) });

        [Fact]
        public void GridPlanesAreSortedAlongALineAndFromAPoint()
        {
            // C, A and B are vertical at x = 8, 0 and 3, and grid 1 runs horizontally at y = 2.
            // They are added out of name order, so the expected sequences must come from the sorts
            // and not from insertion order.
            AddGrid("C", new XYZ(8, 0, 0), new XYZ(8, 10, 0));
            AddGrid("A", new XYZ(0, 0, 0), new XYZ(0, 10, 0));
            AddGrid("B", new XYZ(3, 0, 0), new XYZ(3, 10, 0));
            AddGrid("1", new XYZ(-5, 2, 0), new XYZ(20, 2, 0));
            var planes = GridUtilities.CollectGridPlanesNearElement(_document.AddElement(new Wall()));

            Assert.Equal(4, planes.Count);
            Model.AssertPoint(XYZ.BasisX, planes[1].GridsPlane.Normal);
            // The line runs from x = -1 to x = 10 at y = 5. The vertical grids cross it at x = 0,
            // 3 and 8, which gives A, B, C. Grid 1 is parallel to the line and is expected to be
            // left out.
            Assert.Equal("ABC", string.Concat(GridUtilities.SortGridsByVector(planes, Line.CreateBound(new XYZ(-1, 5, 0), new XYZ(10, 5, 0))).Select(x => x.Grid.Name)));
            // From (4, 4) the distances are 1 to B, 2 to grid 1, 4 to C and 4 to A. The expected
            // B1CA keeps C, which was added first, ahead of A at the tie.
            Assert.Equal("B1CA", string.Concat(GridUtilities.SortGridsByVector(planes, new XYZ(4, 4, 0)).Select(x => x.Grid.Name)));
        }

        [Fact]
        public void GridsCrossingAnElementsExtentAreFound()
        {
            AddGrid("A", new XYZ(2, -5, 7), new XYZ(2, 5, 7));
            AddGrid("B", new XYZ(30, -5, 0), new XYZ(30, 5, 0));
            // The wall's box spans x from 0 to 10. Grid A at x = 2 falls inside that span even
            // though it lies at z = 7, above the box. Grid B at x = 30 falls outside.
            var wall = _document.AddElement(new Wall()).WithBox(XYZ.Zero, new XYZ(10, 0.5, 3));

            var crossing = GridUtilities.GetIntersectingGridPlanes(wall, GridUtilities.CollectGridPlanesNearElement(wall));

            // A crosses both the left-to-right and the bottom-to-top line of the wall's extent, and is listed for each.
            Assert.Equal(new[] { "A", "A" }, crossing.Select(x => x.Grid.Name));
            // A null element is expected to give an empty collection rather than throw.
            Assert.Empty(GridUtilities.CollectGridPlanesNearElement(null));
        }
    }
}
