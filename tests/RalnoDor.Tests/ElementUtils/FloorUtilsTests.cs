/*
 * Exercises the floor helpers against an in-memory document that holds one level at elevation 0
 * and one floor type with two layers. Tests build floors in one of two ways: through the helper
 * that makes a floor from a closed profile, or directly with a box of geometry. They then check
 * thickness, top-face normal and origin, span directions, transforms to a wall position, edge
 * cantilevers, type listing, sorting and selection. Reading a floor's boundary works only inside a
 * started transaction. One test flips a static switch on the host-object utilities and must
 * restore it in a finally block, so later tests still see the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Floors: their thickness, faces and directions, creating them with the cantilevers of their edges, and the pure
    /// transforms and sums behind them (part 003's FloorUtils).
    /// </summary>
    public class FloorUtilsTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for every test, so each test gets its own document and no
        /// elements leak between tests.
        /// </summary>
        private readonly Document _document = new Document();
        private readonly Level _level;
        private readonly FloorType _floorType;

        public FloorUtilsTests()
        {
            _level = _document.AddElement(new Level() { Elevation = 0 });
            _floorType = _document.AddElement(new FloorType() { Name = "Slab 10" });
            // The layers are 0.1 and 0.2 thick, which sum to 0.3, the thickness the thickness test
            // expects.
            _floorType.Layers.AddRange(new[] { new CompoundStructureLayer(0.1), new CompoundStructureLayer(0.2) });
        }

        /// <summary>
        /// Joins each point to the next and, through the modulo, the last back to the first, so n
        /// points always give a closed loop of n lines.
        /// </summary>
        private static CurveArray Profile(params XYZ[] points)
        {
            var profile = new CurveArray();
            for (var i = 0; i < points.Length; i++)
                profile.Append(Line.CreateBound(points[i], points[(i + 1) % points.Length]));
            return profile;
        }

        /// <summary>
        /// A floor of the shared type on the level, whose only geometry is a 4 by 3 box with its
        /// top face at z 0 and its bottom at z -0.3.
        /// </summary>
        private Floor BoxFloor()
        {
            return _document.AddElement(new Floor() { FloorType = _floorType, LevelId = _level.Id, Category = Model.Category(BuiltInCategory.OST_Floors) })
                .WithBox(new XYZ(0, 0, -0.3), new XYZ(4, 3, 0));
        }

        [Fact]
        public void AFloorIsCreatedAndItsEdgesGetTheirCantilevers()
        {
            // Creating the floor and setting cantilevers both take place inside the started
            // transaction.
            using (var transaction = new Transaction(_document, "Floor"))
            {
                transaction.Start();
                // The four points close into a 4 by 3 rectangle at z 3.
                var floor = FloorUtils.NewFloor(_document, Profile(new XYZ(0, 0, 3), new XYZ(4, 0, 3), new XYZ(4, 3, 3), new XYZ(0, 3, 3)), _level, _floorType, true);
                // Only two cantilevers are given. They lie at z 0 and run from x 4 to x 0, the
                // opposite way from the profile's edges, yet they still have to be matched to the
                // edges along y 0 and y 3.
                var cantilevers = new List<ConcreteCantilever>()
                {
                    new ConcreteCantilever(Line.CreateBound(new XYZ(4, 0, 0), new XYZ(0, 0, 0)), 0.25),
                    new ConcreteCantilever(Line.CreateBound(new XYZ(4, 3, 0), new XYZ(0, 3, 0)), 0.5)
                };

                FloorUtils.SetConcreteCantilever(_document, floor, cantilevers);

                var lines = new FilteredElementCollector(_document).OfClass(typeof(ModelLine)).Cast<ModelLine>().ToList();
                // One model line is expected per edge, in profile order. The y 0 edge gets 0.25,
                // the x 4 edge 0, the y 3 edge 0.5 and the x 0 edge 0, so edges without a
                // cantilever are set to zero.
                Assert.Equal(new[] { 0.25, 0, 0.5, 0 }, lines.Select(x => x.get_Parameter(BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM).AsDouble()));
                Assert.Same(floor, _document.GetElement(floor.Id));
                Assert.Equal(4, FloorUtils.GetFloorBoundaryCurves(floor).Count);
            }
        }

        [Fact]
        public void AFloorIsNotCreatedFromAnOpenProfile()
        {
            // Profile closes the loop, but the third point is raised to z 1, so the loop is not
            // flat; null is expected instead of a floor.
            Assert.Null(FloorUtils.NewFloor(_document, Profile(new XYZ(0, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 3, 1)), _level, _floorType, true));
        }

        [Fact]
        public void TheBoundaryOfAFloorIsFoundOnlyInATransaction()
        {
            // Five points, where (0,0,0)-(2,0,0) and (2,0,0)-(4,0,0) are two collinear lines along
            // y 0.
            var floor = FloorUtils.NewFloor(_document, Profile(new XYZ(0, 0, 0), new XYZ(2, 0, 0), new XYZ(4, 0, 0), new XYZ(4, 3, 0), new XYZ(0, 3, 0)), _level, _floorType, true);
            // Outside a transaction, an empty list is expected.
            Assert.Empty(FloorUtils.GetFloorBoundaryCurves(floor));

            using (var transaction = new Transaction(_document, "Boundary"))
            {
                transaction.Start();
                // The two lines along y = 0 are joined into one.
                var curves = FloorUtils.GetFloorBoundaryCurves(floor);
                // The two collinear lines are merged into one of length 4, so the five lines
                // become four curves.
                Assert.Equal(4, curves.Count);
                Assert.Contains(curves, x => x.Length == 4 && x.GetEndPoint(0).Y == 0);
            }
        }

        [Fact]
        public void AFloorsThicknessNormalAndOriginAreThoseOfItsTopFace()
        {
            var floor = BoxFloor();

            // The thickness is compared to 9 decimal places.
            Assert.Equal(0.3, FloorUtils.GetFloorThickness(floor), 9);
            Model.AssertPoint(XYZ.BasisZ, FloorUtils.GetFloorNormal(floor));
            Model.AssertPoint(XYZ.Zero, FloorUtils.GetFloorOrigin(floor));
            Assert.Single(FloorUtils.GetTopOrBottomFaces(floor, true).Cast<Face>());
        }

        [Fact]
        public void AnEditedShapeIsMeasuredOnTheBottomFaceOnlyWhereThatIsAllowed()
        {
            var floor = BoxFloor();
            // Turning on shape editing alone still leaves the top face as the face measured.
            floor.SlabShapeEditor.IsEnabled = true;
            Assert.Equal(FloorFace.Top, FloorUtils.GetFloorFace(floor));

            // This flag is static and shared by every test, so the finally block below has to
            // reset it.
            HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations = true;
            try
            {
                Assert.Equal(FloorFace.Bottom, FloorUtils.GetFloorFace(floor));
                // When measured on the bottom face, the normal and origin are still those of the
                // top: Z and the origin.
                Model.AssertPoint(XYZ.BasisZ, FloorUtils.GetFloorNormal(floor));
                Model.AssertPoint(XYZ.Zero, FloorUtils.GetFloorOrigin(floor));
            }
            finally
            {
                HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations = false;
            }
        }

        [Fact]
        public void TheOriginOfAFloorAwayFromTheProjectOriginIsFoundAboveItsBox()
        {
            // This floor has no level or category. Its box spans x 10 to 14, y 10 to 13 and z 2.7
            // to 3.
            var floor = _document.AddElement(new Floor() { FloorType = _floorType }).WithBox(new XYZ(10, 10, 2.7), new XYZ(14, 13, 3));

            // The expected origin is the plan centre of the box, ((10+14)/2, (10+13)/2) = (12,
            // 11.5), at the top of the box, z 3.
            Model.AssertPoint(new XYZ(12, 11.5, 3), FloorUtils.GetFloorOrigin(floor));
        }

        /// <summary>
        /// An angle of 0 should give X and π/2 should give Y.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, 0)]
        [InlineData(Math.PI / 2, 0, 1, 0)]
        public void TheSpanDirectionTurnsWithItsAngle(double angle, double x, double y, double z)
        {
            var floor = BoxFloor();
            floor.SpanDirectionAngle = angle;

            // Rounding clears the tiny leftover components, such as cos(π/2) in x, so the result
            // can be compared exactly.
            Model.AssertPoint(new XYZ(x, y, z), FloorUtils.RoundOffMicroValues(FloorUtils.GetFloorSpanDirection(floor)));
            // The start-to-end direction is the span direction crossed with Z: X × Z = (0,-1,0)
            // and Y × Z = (1,0,0).
            Model.AssertPoint(new XYZ(x, y, z).CrossProduct(XYZ.BasisZ), FloorUtils.RoundOffMicroValues(FloorUtils.GetFloorStartToEndDirection(floor)));
        }

        [Fact]
        public void MicroValuesAreRoundedOffBeforeNormalising()
        {
            // The -4.9e-16 in x is dropped and (0,0,2) is scaled to unit length, which gives
            // exactly Z.
            Model.AssertPoint(XYZ.BasisZ, FloorUtils.RoundOffMicroValues(new XYZ(-4.89659375235322E-16, 0, 2)));
        }

        /// <summary>
        /// The transform's inverse takes the floor's bottom-to-top direction to Z and its left-to-right one into the
        /// horizontal plane.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 0, 1, 0, 0)]
        [InlineData(0, 0.6, 0.8, 1, 0, 0)]
        [InlineData(-1, 0, 0, 0, 1, 0)]
        [InlineData(0, 1, 0, 0.8, 0, 0.6)]
        public void AFloorIsTurnedToStandLikeAWall(double bx, double by, double bz, double lx, double ly, double lz)
        {
            var bottomToTop = new XYZ(bx, by, bz);
            var leftToRight = new XYZ(lx, ly, lz);
            // Both transform builders must meet the same two conditions, so each one is checked in
            // turn.
            foreach (var transform in new[] { FloorUtils.GetFloorTransformToWallPossiton(bottomToTop, leftToRight), FloorUtils.GetTransformToWallPossiton(bottomToTop, leftToRight) })
            {
                Model.AssertPoint(XYZ.BasisZ, FloorUtils.RoundOffMicroValues(transform.Inverse.OfVector(bottomToTop)));
                // Only the Z of the mapped left-to-right direction is checked, so it has to land
                // in the horizontal plane.
                Assert.Equal(0, transform.Inverse.OfVector(leftToRight).Z, 9);
            }
        }

        /// <summary>
        /// Top and bottom stay; with spacing other than the panel's width, a neighbour on one side takes the other
        /// side's positive cantilever, negated, and no neighbour means none.
        /// </summary>
        [Theory]
        [InlineData(true, true, 2.0, 0.3, 0.2, 0.3, 0.2)]
        [InlineData(true, true, 2.5, 0.3, 0.2, -0.2, -0.3)]
        [InlineData(true, false, 2.5, 0.3, 0.2, -0.2, 0)]
        [InlineData(true, true, 2.5, -0.3, 0.2, -0.2, 0.2)]
        [InlineData(false, false, 2.5, 0.3, 0.2, 0, 0)]
        public void CantileversFollowTheAdjacentPanels(bool left, bool right, double spacing, double defaultLeft, double defaultRight, double expectedLeft, double expectedRight)
        {
            // The arguments are both neighbour flags, top 0.1, bottom 0.05, the two default
            // cantilevers, panel width 2.0 and spacing. In the second row the spacing of 2.5
            // differs from 2.0, so the left result is the right default 0.2 negated, -0.2, and the
            // right result is 0.3 negated, -0.3. In the first row the spacing equals the width, so
            // the defaults are kept.
            FloorUtils.GetConcreteCantileversByAdjacentPanels(left, right, 0.1, 0.05, defaultLeft, defaultRight, 2.0, spacing,
                out var top, out var bottom, out var resultLeft, out var resultRight);

            // Top and bottom must come back unchanged as 0.1 and 0.05 in every row.
            Assert.Equal(new[] { 0.1, 0.05, expectedLeft, expectedRight }, new[] { top, bottom, resultLeft, resultRight });
        }

        [Fact]
        public void FloorTypesAreListedByNameWithoutFoundationSlabs()
        {
            _document.AddElement(new FloorType() { Name = "Slab 2" });
            // A duplicate name must be listed only once, and the foundation slab type must not be
            // listed at all.
            _document.AddElement(new FloorType() { Name = "Slab 2" });
            _document.AddElement(new FloorType() { Name = "Base", IsFoundationSlab = true });

            // The order is alphanumeric: "Slab 2" comes before "Slab 10".
            Assert.Equal(new[] { "Slab 2", "Slab 10" }, FloorUtils.GetFloorTypesDictionary(_document).Keys);
            // A number too long for the alphanumeric sort: the names are sorted by their characters.
            _document.AddElement(new FloorType() { Name = "Slab 100000000000000000000000000000" });
            // Once the number is too long, plain character order applies, and "Slab 10", "Slab
            // 1000…" and "Slab 2" sort as strings.
            Assert.Equal(new[] { "Slab 10", "Slab 100000000000000000000000000000", "Slab 2" }, FloorUtils.GetFloorTypesDictionary(_document).Keys);
        }

        [Fact]
        public void FloorsAreSortedByLevelThenId()
        {
            var upper = _document.AddElement(new Level() { Elevation = 3 });
            // floors[0] is on the upper level (elevation 3); floors[1] and floors[2] are both on
            // the level at 0.
            var floors = new[] { upper, _level, _level }.Select(x => _document.AddElement(new Floor() { LevelId = x.Id })).ToList();

            // The lower level comes first, ties are broken by id, and the upper-level floor comes
            // last.
            Assert.Equal(new[] { floors[1], floors[2], floors[0] }, FloorUtils.SortByLevelAndId(floors));
            floors.Add(new Floor());
            // After a floor with no level and no document is added, the list is expected back in
            // the exact order it was given.
            Assert.Equal(floors, FloorUtils.SortByLevelAndId(floors));
        }

        [Fact]
        public void TheSelectedFloorsAreTakenElseTheUserPicksOne()
        {
            var floor = BoxFloor();
            var uiDocument = new UIDocument(new UIApplication(), _document);
            // The helper goes through the application's active UI document, so that has to point
            // at this one.
            uiDocument.Application.ActiveUIDocument = uiDocument;
            uiDocument.Selection.SetElementIds(new[] { floor.Id, _level.Id });
            // The level in the selection is left out, and only the floor comes back.
            Assert.Equal(new[] { floor }, FloorUtils.GetSelectedOrPromptIncludingLinked(uiDocument).Select(x => x.Host));

            uiDocument.Selection.SetElementIds(new ElementId[0]);
            // With nothing selected, the helper prompts. The queued picks are the level first,
            // then the floor at (1,1,0).
            uiDocument.Selection.UserPicks.Enqueue(new Reference(_level));
            uiDocument.Selection.UserPicks.Enqueue(new Reference(floor) { GlobalPoint = new XYZ(1, 1, 0) });
            var picked = FloorUtils.GetSelectedOrPromptIncludingLinked(uiDocument).Single();
            Assert.Same(floor, picked.Host);
            // A floor picked in the host document comes with no transform.
            Assert.Null(picked.Transform);

            // Both queued picks are used up, so a further call is expected to return nothing.
            Assert.Empty(FloorUtils.GetSelectedOrPromptIncludingLinked(uiDocument));
        }

        [Fact]
        public void AFaceOfAFloorInALinkIsFoundByThePickedPoint()
        {
            var linked = new Document();
            var floor = linked.AddElement(new Floor() { Category = Model.Category(BuiltInCategory.OST_Floors) }).WithBox(new XYZ(0, 0, -0.3), new XYZ(4, 3, 0));
            // The link shifts the linked document by 100 in x.
            var link = _document.AddElement(new RevitLinkInstance() { LinkDocument = linked, Transform = Transform.CreateTranslation(new XYZ(100, 0, 0)) });
            // The global point (101,1,0) is (1,1,0) in the link's own coordinates, on the floor's
            // top face at z 0.
            var reference = new Reference(link) { LinkedElementId = floor.Id, GlobalPoint = new XYZ(101, 1, 0) };

            var face = FloorUtils.GetFaceAndFloorByReference(_document.GetAllDocuments(), reference, LayerType.Top, out var host, out var transform);

            Assert.Same(floor, host);
            // The returned transform is the link's own translation.
            Model.AssertPoint(new XYZ(100, 0, 0), transform.Origin);
            Model.AssertPoint(XYZ.BasisZ, face.FaceNormal);
        }
    }
}
