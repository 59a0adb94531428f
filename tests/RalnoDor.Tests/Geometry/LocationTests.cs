/*
 * Checks reading and setting element locations. It covers wall curves with copies, unbound lines
 * and updates only when the curve differs; the tangent and midpoint of an arc; points of instances
 * through a link transform, text notes, rebar and grids; collinear walls and their shared point;
 * the left end of a wall by orientation; faces on another face's inner loop; and the survey
 * position of a point. NewWall builds a wall on a straight line with orientation +Y unless another
 * orientation is passed.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.Geometry
{
    /// <summary>
    /// Reading and setting where elements are (part 011's LocationUtils and ElementExtensions).
    /// </summary>
    public class LocationTests
    {
        private readonly Document _document = new Document();

        private Wall NewWall(XYZ start, XYZ end, XYZ orientation = null)
        {
            return _document.AddElement(new Wall() { Location = new LocationCurve(start.NewLine(end)), Orientation = orientation ?? XYZ.BasisY });
        }

        [Fact]
        public void ALocationCurveIsReadAndSet()
        {
            var wall = NewWall(XYZ.Zero, new XYZ(10, 0, 0));

            Assert.True(LocationUtils.IsElementLineBased(wall));
            Assert.False(LocationUtils.IsElementPointBased(wall));
            AssertPoint(XYZ.Zero, LocationUtils.GetLocationCurvesStartPoint(wall));
            // The midpoint of the line from 0 to 10 along X is (5, 0, 0).
            AssertPoint(new XYZ(5, 0, 0), LocationUtils.GelLocationMiddlePoint(wall));
            AssertPoint(XYZ.BasisX, LocationUtils.GetVectorOfElementLocationCurve(wall));
            // A straight line tessellates into just its two end points.
            Assert.Equal(2, LocationUtils.GetPointsTessellatedOfLocationLine(wall).Count);
            // A wall placed on a location curve has no location point.
            Assert.Null(wall.GetLocationPoint());

            // Copies and endless lines leave the element's own curve as it is.
            var copy = LocationUtils.GetLocationCurveLineAsCopy(wall);
            Assert.NotSame(wall.GetLocationCurve(), copy);
            Assert.False(LocationUtils.GetLocationCurveCurveAsLineUnbound(wall).IsBound);
            Assert.True(wall.GetLocationCurve().IsBound);

            var longer = XYZ.Zero.NewLine(new XYZ(20, 0, 0));
            // Setting a curve equal to the current one reports false, meaning nothing changed. The
            // longer line reports true and becomes the location's own curve object.
            Assert.False(LocationUtils.SetLocationCurveCurveIfCurvesDiffers(wall, copy));
            Assert.True(LocationUtils.IsLocationCurveEqualToCurve(wall, copy));
            Assert.True(LocationUtils.SetLocationCurveCurveIfCurvesDiffers(wall, longer));
            Assert.Same(longer, LocationUtils.GetLocationCurveCurve(wall));
            // This sets the 10-long copy back as the location.
            Assert.True(LocationUtils.SetLocationCurveCurve(wall, copy));
            // Lengths 10 and 3 differ. Lengths 10 and 10 match, even though the second wall is
            // shifted to y = 5.
            Assert.False(LocationUtils.IsLocationCurvesOfEqualLength(wall, NewWall(XYZ.Zero, new XYZ(3, 0, 0))));
            Assert.True(LocationUtils.IsLocationCurvesOfEqualLength(wall, NewWall(new XYZ(0, 5, 0), new XYZ(10, 5, 0))));
        }

        [Fact]
        public void AnArcLocationRunsAlongItsTangent()
        {
            // The arc runs from (1, 0, 0) through (0, 1, 0) to (-1, 0, 0), a half circle of radius
            // 1 around the origin.
            var arc = Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0));
            var wall = _document.AddElement(new Wall() { Location = new LocationCurve(arc) });

            Assert.False(LocationUtils.IsElementLineBased(wall));
            // The curve vector matches the tangent at the start (1, 0, 0), heading toward (0, 1,
            // 0), which is +Y.
            AssertPoint(XYZ.BasisY, LocationUtils.GetVectorOfElementLocationCurve(wall));
            // The line vector runs from start to end: (-1, 0, 0) - (1, 0, 0) normalised is -X.
            AssertPoint(XYZ.BasisX.Negate(), LocationUtils.GetVectorOfElementLocationLine(wall));
            // The curve's midpoint is the top of the half circle.
            AssertPoint(new XYZ(0, 1, 0), LocationUtils.GetMiddlePointOfElementLocationCurve(wall));
        }

        [Fact]
        public void ALocationPointIsReadSetAndTakenIntoALinkedModel()
        {
            var instance = _document.AddElement(new Instance() { Location = new LocationPoint(new XYZ(1, 2, 3)) });
            var link = new Instance() { Transform = Transform.CreateTranslation(new XYZ(100, 0, 0)) };

            AssertPoint(new XYZ(1, 2, 3), LocationUtils.GelLocationMiddlePoint(instance));
            // The link's transform moves (1, 2, 3) by 100 along X, giving (101, 2, 3).
            AssertPoint(new XYZ(101, 2, 3), LocationUtils.GetLocationPointPoint(instance, link));
            Assert.True(instance.SetLocationPoint(new XYZ(4, 5, 6)));
            AssertPoint(new XYZ(4, 5, 6), instance.GetLocationPoint());
            // A curve-based wall rejects a location point and returns false.
            Assert.False(NewWall(XYZ.Zero, new XYZ(1, 0, 0)).SetLocationPoint(XYZ.Zero));
        }

        [Fact]
        public void OtherElementsGiveTheirOwnPoints()
        {
            // A text note's point is its Coord, unless it has no location at all.
            Assert.Null(LocationUtils.GetLocationPointPoint(new TextNote() { Coord = XYZ.BasisX }));
            AssertPoint(XYZ.BasisX, LocationUtils.GetLocationPointPoint(new TextNote() { Coord = XYZ.BasisX, Location = new Location() }));

            // The rebar's midpoint comes from its centerline, which runs from 0 to 4 along Z, so
            // it is (0, 0, 2).
            var rebar = new Rebar() { Location = new Location() };
            rebar.Centerlines.Add(new Curve[] { XYZ.Zero.NewLine(new XYZ(0, 0, 4)) });
            AssertPoint(new XYZ(0, 0, 2), LocationUtils.GelLocationMiddlePoint(rebar));

            var gridLine = XYZ.Zero.NewLine(XYZ.BasisY);
            // A grid gives back its own curve object, and a non-grid element gives null.
            Assert.Same(gridLine, LocationUtils.GetGridCurve(new Grid() { Curve = gridLine }));
            Assert.Null(LocationUtils.GetGridCurve(new Wall()));
        }

        [Fact]
        public void CollinearLocationsShareOneLine()
        {
            XYZ commonPoint = null;
            // The walls meet end to start at (5, 0, 0), which is returned as the common point.
            Assert.True(LocationUtils.IsCollinearLocationCurveCurves(NewWall(XYZ.Zero, new XYZ(5, 0, 0)), NewWall(new XYZ(5, 0, 0), new XYZ(9, 0, 0)), ref commonPoint));
            AssertPoint(new XYZ(5, 0, 0), commonPoint);

            // A gap from 5 to 7 still leaves the walls collinear but gives no common point, so the
            // ref value is reset to null.
            Assert.True(LocationUtils.IsCollinearLocationCurveCurves(NewWall(XYZ.Zero, new XYZ(5, 0, 0)), NewWall(new XYZ(7, 0, 0), new XYZ(9, 0, 0)), ref commonPoint));
            Assert.Null(commonPoint);
            // The lines are parallel and one unit apart, so they are not collinear. This overload
            // takes no common-point argument.
            Assert.False(LocationUtils.IsCollinearLocationCurveCurves(NewWall(XYZ.Zero, new XYZ(5, 0, 0)), NewWall(new XYZ(0, 1, 0), new XYZ(5, 1, 0))));
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 1)]
        public void TheLeftEndOfAWallFollowsItsOrientation(bool flipped, int leftEnd)
        {
            // The orientation flips together with the wall. Unflipped, the left end is the start
            // (0); flipped, it is the end (1).
            var wall = NewWall(XYZ.Zero, new XYZ(10, 0, 0), flipped ? -XYZ.BasisY : XYZ.BasisY);
            wall.Flipped = flipped;
            XYZ leftPoint = null;

            Assert.Equal(leftEnd, LocationUtils.GetLeftPointOfLocationLineOfCurtainWallByItsOrientation(wall, ref leftPoint));
            AssertPoint(wall.GetLocationCurve().GetEndPoint(leftEnd), leftPoint);
        }

        [Fact]
        public void FacesOnTheInnerLoopOfAnotherFaceAreInside()
        {
            // The face is a 3×3 square with a 1×1 hole. The reveal face stands on the hole's edge
            // at x = 1 and drops to z = -1.
            var wallFace = new PlanarFace(Shapes.Loop(XYZ.Zero, new XYZ(3, 0, 0), new XYZ(3, 3, 0), new XYZ(0, 3, 0)),
                Shapes.Loop(new XYZ(1, 1, 0), new XYZ(1, 2, 0), new XYZ(2, 2, 0), new XYZ(2, 1, 0)));
            var reveal = Shapes.Face(new XYZ(1, 1, 0), new XYZ(1, 2, 0), new XYZ(1, 2, -1), new XYZ(1, 1, -1));
            var wall = _document.AddElement(new Wall());
            wall.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { wallFace, reveal }) }));

            var outside = wall.OutsideFaces(out var inside, null);

            // The main face counts as outside. The reveal touches the inner loop, so it lands in
            // the inside list together with its owning element.
            Assert.Same(wallFace, Assert.Single(outside).Face);
            Assert.Same(reveal, Assert.Single(inside).Face);
            Assert.Same(wall, inside[0].Element);
        }

        [Fact]
        public void APointIsGivenInSurveyCoordinates()
        {
            // The location is offset by 1000 east-west, 2000 north-south and 300 in elevation, and
            // turned a quarter turn.
            _document.ActiveProjectLocation.OriginPosition = new ProjectPosition(1000, 2000, 300, Math.PI / 2);
            // A quarter turn takes (10, 0, 5) to (0, 10, 5), and adding the offsets gives 1000,
            // 2010 and 305.
            var position = LocationUtils.GetProjectPositionForPoint(_document, new XYZ(10, 0, 5));

            Assert.Equal(1000, position.EastWest, 9);
            Assert.Equal(2010, position.NorthSouth, 9);
            Assert.Equal(305, position.Elevation, 9);
        }
    }
}
