/*
 * Tests how PartProfileByVectorsProvider traces a part's contour from the faces of its solid: the
 * outline is split into left, right, bottom and top sides by fixed position vectors, holes that
 * cut through become inner loops, and a roof as host changes the plane the contour is read on.
 * Parts are built in memory from planar faces with the Shapes helpers, and Parse wraps a sheet in
 * ParsedSheat before setting its ProfileContour. Each run uses a new Document given to the
 * provider through DocumentContainer.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.ElementExtentions;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.PartParsers.PartProfileProvider;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;
using static RalnoDor.Tests.GeometryAnalyzer.Framing;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class PartContourTests
    {
        /// <summary>
        /// Right is +X, top is +Y and front is +Z, each side's opposite being the negated vector,
        /// so contours are read in the XY plane.
        /// </summary>
        private static readonly PositionVectors Vectors = new PositionVectors() { Right = XYZ.BasisX, Left = -XYZ.BasisX, Top = XYZ.BasisY, Bottom = -XYZ.BasisY, Front = XYZ.BasisZ, Back = -XYZ.BasisZ };

        /// <summary>
        /// A sheet 4 by 2, 0.1 thick, with a hole 1 to 2 by 0.5 to 1.5: through it, or a pocket from the top.
        /// </summary>
        private static Part Sheet(Document document, bool through)
        {
            // The hole's corners lie on the bottom plane z = 0, counter-clockwise seen from above.
            var hole = new[] { P(1, 0.5, 0), P(2, 0.5, 0), P(2, 1.5, 0), P(1, 1.5, 0) };
            XYZ Up(XYZ p) => p + XYZ.BasisZ * 0.1;
            var bottom = Loop(P(0, 0, 0), P(0, 2, 0), P(4, 2, 0), P(4, 0, 0));
            // The top face at z = 0.1 takes the hole in reverse order as its inner loop; the
            // bottom face has the hole only when it goes through; the other four faces close the
            // outer edges.
            var faces = new List<Face>()
            {
                new PlanarFace(Loop(P(0, 0, 0.1), P(4, 0, 0.1), P(4, 2, 0.1), P(0, 2, 0.1)), Loop(hole.Reverse().Select(Up).ToArray())),
                through ? new PlanarFace(bottom, Loop(hole)) : new PlanarFace(bottom),
                Face(P(0, 0, 0), P(4, 0, 0), P(4, 0, 0.1), P(0, 0, 0.1)), Face(P(0, 2, 0), P(0, 2, 0.1), P(4, 2, 0.1), P(4, 2, 0)),
                Face(P(0, 0, 0), P(0, 0, 0.1), P(0, 2, 0.1), P(0, 2, 0)), Face(P(4, 0, 0), P(4, 2, 0), P(4, 2, 0.1), P(4, 0, 0.1))
            };
            // Each hole wall joins a corner to the next one, wrapping with % 4, so i = 3 joins
            // (1,1.5) back to (1,0.5).
            faces.AddRange(hole.Select((p, i) => Face(p, Up(p), Up(hole[(i + 1) % 4]), hole[(i + 1) % 4])));
            var part = document.AddElement(new Part());
            part.SetGeometry(new GeometryElement(new[] { new Solid(faces) }));
            return part;
        }

        private static ParsedSheat Parse(Element host, bool through)
        {
            var document = new Document();
            var sheet = new ParsedSheat(Sheet(document, through));
            // The part is parsed with no further flags set, against the datum plane PlaneZ().
            sheet.ProfileContour = new PartProfileByVectorsProvider(new DocumentContainer(document)).Provide(new PartParserArgs((Part)sheet.E, host, Vectors, PlaneZ(), false, false, false));
            return sheet;
        }

        [Fact]
        public void PartContourIsTracedFromItsFacesBySidesWithItsHole()
        {
            var sheet = Parse(null, true);

            var contour = sheet.ProfileContour;
            Assert.Equal(sheet.E.UniqueId, sheet.ElementUID);
            // The left and right sides are each one 2-long edge, the bottom and top each one
            // 4-long edge.
            Assert.Equal(new[] { 2.0, 2, 4, 4 }, new[] { contour.LeftSide, contour.RightSide, contour.BottomSide, contour.TopSide }.Select(x => x.Single().Length));
            // A plain part's contour lies on z = 0, its bottom side starting at the origin.
            AssertPoint(P(0, 0, 0), contour.BottomSide[0].GetEndPoint(0));
            Assert.True(Loop(P(1, 0.5, 0), P(2, 0.5, 0), P(2, 1.5, 0), P(1, 1.5, 0)).ToList().AreEqual(contour.InnerLoops.Single()));
            Assert.True(contour.ContourLoop.CheckIfLoopIsClosed());
        }

        [Fact]
        public void PocketCoveredByTheFaceBelowIsNoOpening()
        {
            // Without a hole in the bottom face the pocket is closed from below and gives no inner
            // loop.
            Assert.Empty(Parse(null, false).ProfileContour.InnerLoops);
        }

        /// <summary>
        /// A panel 0.16 thick, its top on the datum plane a trapezoid with a hip edge at the left: as a roof's part and
        /// as a plain part, left is the hip edge, then bottom, right and top edges.
        /// </summary>
        [Fact]
        public void TrapezoidPanelSplitsIntoItsFourSides()
        {
            // The bottom edge runs from (0,0) to (5,0), the top from (5,2.4) to (1.2,2.4), and the
            // slanted left edge from (1.2,2.4) back to (0,0) is the hip.
            var outline = new[] { P(0, 0, 0), P(5, 0, 0), P(5, 2.4, 0), P(1.2, 2.4, 0) };
            XYZ Down(XYZ p) => p - XYZ.BasisZ * 0.16;
            var faces = new List<Face>() { Face(outline), Face(outline.Reverse().Select(Down).ToArray()) };
            // Each side face joins two neighbouring corners of the top outline to the matching
            // corners 0.16 below.
            faces.AddRange(outline.Select((p, i) => Face(Down(p), Down(outline[(i + 1) % 4]), outline[(i + 1) % 4], p)));
            // The same faces are parsed once with a roof as host and once with none, and both must
            // give the same sides.
            foreach (var host in new Element[] { new RoofBase(), null })
            {
                var document = new Document();
                var part = document.AddElement(new Part());
                part.SetGeometry(new GeometryElement(new[] { new Solid(faces) }));

                var contour = new PartProfileByVectorsProvider(new DocumentContainer(document)).Provide(new PartParserArgs(part, host, Vectors, PlaneZ(), false, false, false));

                var sides = new[] { contour.LeftSide, contour.BottomSide, contour.RightSide, contour.TopSide };
                // Side i is expected to be the edge from corner (i + 3) % 4 to corner i: i = 0
                // gives the hip (1.2,2.4)-(0,0), i = 1 the bottom (0,0)-(5,0), i = 2 the right
                // (5,0)-(5,2.4), i = 3 the top (5,2.4)-(1.2,2.4), in either direction.
                Assert.Equal(new[] { true, true, true, true }, sides.Select((x, i) => x.Count == 1 && x[0].IsCurvesEqualAnyDirection(Line.CreateBound(outline[(i + 3) % 4], outline[i]))));
            }
        }

        [Fact]
        public void RoofPartIsTracedFromItsCleanCutsOnItsTopPlane()
        {
            var contour = Parse(new RoofBase(), true).ProfileContour;

            Assert.Equal(4, contour.ContourLoop.Count);
            // With a roof as host the contour is taken on the top face at z = 0.1 instead of z =
            // 0, checked to 9 decimals.
            Assert.All(contour.ContourLoop, x => Assert.Equal(0.1, x.GetEndPoint(0).Z, 9));
            Assert.Single(contour.InnerLoops);
        }
    }
}
