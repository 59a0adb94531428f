/*
 * Tests how edges, extreme points and faces are read from element geometry, and how clashes
 * between elements are checked. Beam builds a family instance whose geometry is a GeometryInstance
 * holding a 4×1×2 box at the origin, placed by the given transform. With a translation of
 * (10,0,0), for example, the box spans x 10 to 14, y 0 to 1 and z 0 to 2. The tests compare
 * extreme points along directions, count edges, faces and distinct corners, and check elements
 * without geometry. PointComparer lets corners shared by several edges be counted once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils.GeometryUtils;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// Edges, extreme points and faces of element geometry, and whether elements clash (part 003's
    /// ElementGeometryBoundaryUtils, EdgeExtensionUtils, CopiedGeometryHelper and ElementIntersectionUtils).
    /// </summary>
    public class GeometryBoundaryTests
    {
        private readonly Document _document = new Document();

        private FamilyInstance Beam(Transform transform)
        {
            var symbol = Model.Symbol(_document, "Beam", "100x200");
            var instance = _document.AddElement(new FamilyInstance(symbol) { Transform = transform });
            // The same transform is set on the instance and on its GeometryInstance, so the placed
            // edges are the symbol's box moved by it.
            instance.SetGeometry(new GeometryElement(new[] { new GeometryInstance(symbol, new GeometryElement(new[] { Model.Box(XYZ.Zero, new XYZ(4, 1, 2)) }), transform) }));
            return instance;
        }

        [Fact]
        public void TheExtremePointsOfAnElementAreThoseOfItsPlacedEdges()
        {
            var beam = Beam(Transform.CreateTranslation(new XYZ(10, 0, 0)));

            Assert.Equal(24, beam.GetEdgesAsCurves().Count);
            ElementGeometryBoundaryUtils.GetMostDistantPointsOfElement(beam, XYZ.BasisX, out var first, out var last);
            // Along X the moved box gives a first x of 10, a last x of 14 and a dimension of
            // 14-10=4.
            Assert.Equal(10, first.X, 9);
            Assert.Equal(14, last.X, 9);
            Assert.Equal(4, ElementGeometryBoundaryUtils.GetElementDimensionFromGeometry(beam, XYZ.BasisX), 9);
            var view = ElementGeometryBoundaryUtils.GetFourMostDistantPointsDirections(new List<Element>() { beam }, XYZ.BasisZ, XYZ.BasisX);
            // With Z as the view direction and X as right, left and right come from x (10 and 14)
            // and bottom and top from z (0 and 2).
            Assert.Equal(new[] { 10.0, 14, 0, 2 }, new[] { view.Left.X, view.Right.X, view.Bottom.Z, view.Top.Z });
            // The box has 8 corners; each is reached by several edges, but the comparer counts it
            // once.
            Assert.Equal(8, ElementGeometryBoundaryUtils.GetAllPointsInGeometry(beam).Distinct(new PointComparer()).Count());
        }

        /// <summary>
        /// Each corner is the extreme point along left, then front, then top, with left and top reversed in turn.
        /// </summary>
        [Fact]
        public void TheFourCornersAreFoundWithTiesBrokenByTheOtherDirections()
        {
            var beam = Beam(Transform.Identity);

            // Four corners share x=0 on the left; the Y direction narrows them to y=0, and the Z
            // direction splits bottom (z=0) from top (z=2). The right corners do the same at x=4.
            ElementGeometryBoundaryUtils.GetMostDistantPointsOfElement(beam, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, out var bottomLeft, out var bottomRight, out var topLeft, out var topRight);

            Model.AssertPoint(new XYZ(0, 0, 0), bottomLeft);
            Model.AssertPoint(new XYZ(4, 0, 0), bottomRight);
            Model.AssertPoint(new XYZ(0, 0, 2), topLeft);
            Model.AssertPoint(new XYZ(4, 0, 2), topRight);
        }

        [Fact]
        public void AnElementWithoutGeometryHasNoExtremePoints()
        {
            var empty = _document.AddElement(new Wall());

            // A wall with no geometry gives null for its extreme point and for the first point,
            // and a dimension of 0.
            Assert.Null(ElementGeometryBoundaryUtils.GetMostDistantPointOfElement(empty, XYZ.BasisX));
            Assert.Null(ElementGeometryBoundaryUtils.GetFirstPointByDirection(new List<Element>() { empty }, XYZ.BasisX));
            Assert.Equal(0, ElementGeometryBoundaryUtils.GetElementDimensionFromGeometry(empty, XYZ.BasisX));
        }

        [Fact]
        public void TheFirstPointOfElementsIsTheExtremeOfThemAll()
        {
            // The first beam spans x 0 to 4 and z 5 to 7; the second spans x -3 to 1 and z 1 to 3.
            var beams = new List<FamilyInstance>() { Beam(Transform.CreateTranslation(new XYZ(0, 0, 5))), Beam(Transform.CreateTranslation(new XYZ(-3, 0, 1))) };

            // Along X the first point is the least x over both beams, -3. Along -Z it is the
            // highest point, z 7 on the raised beam.
            Assert.Equal(-3, ElementGeometryBoundaryUtils.GetFirstPointByDirection(beams, XYZ.BasisX).X, 9);
            Assert.Equal(7, ElementGeometryBoundaryUtils.GetFirstPointByDirection(beams, XYZ.BasisZ.Negate()).Z, 9);
        }

        [Fact]
        public void CopiedGeometryKeepsTheFacesAndTheirReferences()
        {
            var beam = Beam(Transform.CreateTranslation(new XYZ(10, 0, 0)));
            var view = _document.AddElement(new View());

            using (var helper = new CopiedGeometryHelper(beam, view))
            {
                // Each of the box's six faces has its own reference beginning with the beam's
                // UniqueId, and T carries the beam's placement, origin (10,0,0).
                Assert.Equal(6, helper.Faces.Count);
                Assert.Equal(6, helper.References.Distinct().Count());
                Assert.StartsWith(beam.UniqueId, helper.References[0]);
                Model.AssertPoint(new XYZ(10, 0, 0), helper.T.Origin);
            }

            // With these flags, a wall given only a box still yields six faces, and T stays null.
            using (var helper = new CopiedGeometryHelper(_document.AddElement(new Wall()).WithBox(XYZ.Zero, new XYZ(1, 1, 1)), view, false, true))
            {
                Assert.Equal(6, helper.Faces.Count);
                Assert.Null(helper.T);
            }
        }

        [Fact]
        public void CopiedGeometryOfAnElementWithoutGeometryHasNoFaces()
        {
            using (var helper = new CopiedGeometryHelper(_document.AddElement(new Wall()), _document.AddElement(new View())))
            {
                // An element with no geometry and no box gives an empty face list rather than
                // failing.
                Assert.Empty(helper.Faces);
            }
        }

        [Fact]
        public void CopiedGeometryTakesTheLinesInsideAnInstance()
        {
            var symbol = Model.Symbol(_document, "Brace", "Line");
            var line = Line.CreateBound(XYZ.Zero, new XYZ(4, 0, 0));
            var instance = _document.AddElement(new FamilyInstance(symbol) { Transform = Transform.Identity });
            instance.SetGeometry(new GeometryElement(new GeometryObject[] { new GeometryInstance(symbol, new GeometryElement(new GeometryObject[] { Model.Box(XYZ.Zero, new XYZ(4, 1, 2)), line }), Transform.Identity) }));

            using (var helper = new CopiedGeometryHelper(instance, _document.AddElement(new View()), true))
            {
                // The instance holds both a box and a line; with the first flag true, the line is
                // collected into Lines as the very same object.
                Assert.Same(line, Assert.Single(helper.Lines));
            }
        }

        /// <summary>
        /// Whether solids meet needs the host's geometry kernel; where it cannot tell, the check counts no clash.
        /// </summary>
        [Fact]
        public void AClashThatCannotBeToldCountsAsNone()
        {
            var beam = Beam(Transform.Identity);
            var other = Beam(Transform.Identity);

            // The two beams occupy the same place, so the false result and the empty list come
            // from the check being unable to tell, not from the beams lying apart.
            Assert.False(ElementIntersectionUtils.CheckIfElementIntersectsElementByElementIntersectionFilter(beam, other));
            Assert.Empty(ElementIntersectionUtils.GetBeamsIntersectingBem(_document, beam, new List<FamilyInstance>() { other }));
        }

        private class PointComparer : IEqualityComparer<XYZ>
        {
            /// <summary>
            /// Two points count as equal when they lie within 1e-9 of each other.
            /// </summary>
            public bool Equals(XYZ x, XYZ y) => x.IsAlmostEqualTo(y, 1e-9);

            /// <summary>
            /// The hash rounds a weighted sum of the coordinates; for example, corner (4,1,2) gives
            /// round(4+7+26)=37.
            /// </summary>
            public int GetHashCode(XYZ obj) => Math.Round(obj.X + 7 * obj.Y + 13 * obj.Z).GetHashCode();
        }
    }
}
