/*
 * Tests how a planar wall face is split into left, right, top and bottom curves, how inner loops,
 * door notches and side cut-outs are closed into loops, how openings inside or across an outline
 * become inner loops or reshape it, and how host openings are built from elements. Most tests
 * share one face from WallFace, drawn in the plane y = 0, with BasisX as the left-to-right
 * direction and BasisZ as bottom-to-top. Results are checked by curve counts, end points, lengths
 * and loop equality, with a plain wall box at the end read through CalculateProfile.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Analyzers;
using RalnoDor.GeometryAnalyzer.DataClasses;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using Xunit;
using static RalnoDor.Tests.ElementUtils.Model;
using Shapes = RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class HostProfileTests
    {
        /// <summary>
        /// Points lie in the plane y = 0, so x runs along the wall, z runs up it, and the face
        /// normal lies along Y.
        /// </summary>
        private static XYZ P(double x, double z) => new XYZ(x, 0, z);

        /// <summary>
        /// A wall's face 10 long, 3 high: a door 3 to 4 at its foot, a window 6 to 8 by 1 to 2.
        /// </summary>
        private static PlanarFace WallFace() => new PlanarFace(Shapes.Loop(P(0, 0), P(3, 0), P(3, 2), P(4, 2), P(4, 0), P(10, 0), P(10, 3), P(0, 3)), Shapes.Loop(P(6, 1), P(6, 2), P(8, 2), P(8, 1)));

        private static List<XYZ> Ends(IEnumerable<Curve> curves) => curves.SelectMany(x => new[] { x.GetEndPoint(0), x.GetEndPoint(1) }).ToList();

        [Fact]
        public void WallFaceIsSplitIntoSidesWithItsWindowLoopDoorLoopAndTopPoints()
        {
            var face = WallFace();

            var model = ProfileCurveUtils.GetFaceProfileModel(face, XYZ.BasisX, XYZ.BasisZ);

            // The bottom side gets 5 curves because the door notch breaks it: (0,0)-(3,0), up the
            // jamb to (3,2), across the head to (4,2), down to (4,0), then on to (10,0). The other
            // three sides are each one straight edge.
            Assert.Equal(new[] { 1, 1, 1, 5 }, new[] { model.LeftSideCurves, model.RightSideCurves, model.TopCurves, model.BottomCurves }.Select(x => x.Count));
            // The right side starts at the bottom right corner, so its curve runs up from (10,0).
            AssertPoint(P(10, 0), model.RightSideCurves[0].GetEndPoint(0));
            // The window comes from the face's second loop and keeps its own corner order.
            Assert.True(Shapes.Loop(P(6, 1), P(6, 2), P(8, 2), P(8, 1)).ToList().AreEqual(BaseProfileManager.CalculateInnerLoopsFromFace(face).Single()));
            // The door is closed by a virtual edge along the foot, so its four corners (3,0),
            // (3,2), (4,2) and (4,0) form one closed loop.
            var door = ProfileCurveUtils.CalculateDoorVirtualClosedLoops(model).Single();
            Assert.True(Shapes.Loop(P(3, 0), P(3, 2), P(4, 2), P(4, 0)).ToList().AreEqual(door));
            // Every highest point of the outline lies on the top edge at z = 3.
            Assert.All(BaseProfileManager.GetMaxZProfilePoints(BaseProfileManager.CalculateProfileFromFace(face)), x => Assert.Equal(3, x.Z));
        }

        [Fact]
        public void AnalyzerTracesTheFaceOutlineBySidesAlongItsLeftToRightLine()
        {
            var face = WallFace();
            // The analyzer gets the face and its frame directions, with the face's own normal as
            // Normal.
            var analyzer = new HostBaseProfileAnalyzer(new Document(), new FaceInfo() { F = face }, new FrameVectorBase() { LeftToRight = XYZ.BasisX, BottomToTop = XYZ.BasisZ, Normal = face.FaceNormal });

            analyzer.Analyze();

            Assert.Equal(5, analyzer.Profile.BottomCurves.Count);
            // The analyzer's left side runs up from the foot and ends at the top left corner
            // (0,3).
            AssertPoint(P(0, 3), analyzer.Profile.LeftSideCurves.Single().GetEndPoint(1));
            // The left-to-right line ends at the bottom right corner (10,0).
            AssertPoint(P(10, 0), analyzer.LeftToRightLine.GetEndPoint(1));
        }

        [Fact]
        public void SegmentsOnOneLineJoinIntoARectangleButANotchedOutlineIsNone()
        {
            // The bottom edge is split at x = 4 into two collinear pieces, which must join into
            // one 10-long edge.
            var split = Shapes.Loop(P(0, 0), P(4, 0), P(10, 0), P(10, 3), P(0, 3)).Cast<Line>().ToList();
            // The door notch leaves the bottom pieces off one line, so this outline cannot be
            // joined into a rectangle.
            var notched = Shapes.Loop(P(0, 0), P(3, 0), P(3, 2), P(4, 2), P(4, 0), P(10, 0), P(10, 3), P(0, 3)).Cast<Line>().ToList();

            Assert.True(BaseProfileManager.IsCurveArrayRectangleAndJoinSegments(split, out CurveArray rectangle));
            Assert.Contains(rectangle.ToList(), x => x.Length == 10);
            Assert.False(BaseProfileManager.IsCurveArrayRectangleAndJoinSegments(notched, out rectangle));
        }

        [Fact]
        public void SideCutOutIsClosedAlongTheSideItIsCutFrom()
        {
            var outline = BaseProfileManager.CalculateProfileFromFace(WallFace()).ToList();

            // The cut-out is taken along the foot from x = 0 to x = 1.
            var loop = ProfileCurveUtils.CalculateSideCutOutLoops(outline, Line.CreateBound(P(0, 0), P(1, 0))).Single();

            Assert.True(loop.CheckIfLoopIsClosed());
            // The loop holds the 1-long cut edge lying on the foot at z = 0.
            Assert.Contains(loop, x => x.Length == 1 && x.GetEndPoint(0).Z == 0);
        }

        [Fact]
        public void OpeningInsideBecomesAnInnerLoopAndOneAcrossTheEdgeReshapesTheOutline()
        {
            var document = new Document();
            // The contour analyzer starts from a 10 by 3 rectangle in the plane through the origin
            // with normal -Y, and needs its boundings and profile set before openings are
            // evaluated.
            var analyzer = ContourAnalyzerByVectors.CreateContourAnalyzer(document, Plane.CreateByNormalAndOrigin(-XYZ.BasisY, XYZ.Zero), Shapes.Loop(P(0, 0), P(10, 0), P(10, 3), P(0, 3)).ToList(), XYZ.BasisX, XYZ.BasisZ);
            analyzer.DefineGeneralBoundings();
            analyzer.CalculateProfileFromCurves();
            var window = new HostOpening(-XYZ.BasisY, Shapes.Loop(P(6, 1), P(6, 2), P(8, 2), P(8, 1)).ToList());
            // This opening runs from z = -1 to 2, so it crosses the bottom edge between x = 2 and
            // 3.
            var across = new HostOpening(-XYZ.BasisY, Shapes.Loop(P(2, -1), P(2, 2), P(3, 2), P(3, -1)).ToList());

            var result = analyzer.EvaluateOpeningsToIncludeOrRemakeProfileToGoInsideByOpening(document, new List<HostOpening>() { window, across }).Single();

            Assert.True(window.ProfileCurves.AreEqual(result.InnerLoops.Single()));
            // The crossing opening adds a notch to the rectangle: (0,0)-(2,0), up to (2,2), across
            // to (3,2), down to (3,0), on to (10,0), then the right, top and left edges make 8
            // curves.
            Assert.Equal(8, result.ContourLoop.Count);
            Assert.Contains(result.ContourLoop, x => x.GetEndPoint(0).IsAlmostEqualTo(P(2, 2)));
            // The notch changes only the bottom, so the left side stays on x = 0.
            Assert.All(result.LeftSide, x => Assert.Equal(0, x.GetEndPoint(0).X));
        }

        [Fact]
        public void OpeningTakesItsOutlineOrientationAndCategory()
        {
            var document = new Document();
            var wall = document.AddElement(new Wall());
            var curves = new CurveArray();
            Shapes.Loop(P(1, 1), P(1, 2), P(2, 2), P(2, 1)).ToList().ForEach(curves.Append);
            var opening = document.AddElement(new Opening() { Host = wall, BoundaryCurves = curves, Category = Category(BuiltInCategory.OST_SWallRectOpening) });
            // The door's box spans x = 3 to 4, so its width along the 0-10 line is 1, compared to
            // 9 decimals.
            var door = document.AddElement(new FamilyInstance(Symbol(document, "Door", "D")) { Host = wall, Category = Category(BuiltInCategory.OST_Doors) }).WithBox(new XYZ(3, 0, 0), new XYZ(4, 0.2, 2));
            // This opening's rectangle is only 0.001 across, and CreateOpening gives null for it.
            var tiny = document.AddElement(new Opening() { IsRectBoundary = true, BoundaryRect = new List<XYZ>() { P(0, 0), P(0.001, 0.001) }, BoundaryCurves = curves });

            var hostOpening = HostOpening.CreateOpening(opening);
            var doorOpening = HostOpening.CreateOpening(door);

            Assert.Equal((InsertCategory.Opening, InsertCategory.Door), (hostOpening.Category, doorOpening.Category));
            // A zero cross product means the orientation is parallel to Y, the wall's normal.
            Assert.True(hostOpening.Orientation.CrossProduct(XYZ.BasisY).IsZeroLength());
            // The middle of the square from (1,1) to (2,2) is (1.5, 0, 1.5).
            AssertPoint(new XYZ(1.5, 0, 1.5), hostOpening.GetMiddlePointOfOutline());
            Assert.Equal(1, doorOpening.GetWidthByOutlineInRegardToLine(Line.CreateBound(P(0, 0), P(10, 0))), 9);
            Assert.Null(HostOpening.CreateOpening(tiny));
        }

        [Fact]
        public void HostProfileIsReadFromItsFaceAndWhereTheKernelIsNeededRolledBackEmpty()
        {
            var document = new Document();
            // The wall's box is 10 long, 0.2 thick and 3 high.
            var wall = document.AddElement(new Wall()).WithBox(new XYZ(0, 0, 0), new XYZ(10, 0.2, 3));
            new Transaction(document, "Profile").Start();

            // Without a plane, the profile is the wall face's outline: edges of 10, 3, 10 and 3.
            Assert.Equal(new[] { 10.0, 3, 10, 3 }, BaseProfileManager.CalculateProfile(wall, null, null).ToList().Select(x => x.Length));
            // Given the plane at z = 1, the profile comes back empty.
            Assert.Equal(0, BaseProfileManager.CalculateProfile(wall, null, null, Shapes.PlaneZ(1)).Size);
            var door = document.AddElement(new FamilyInstance(Symbol(document, "Door", "D")) { Host = wall });
            // Once a door is hosted by the wall, the same call also gives an empty profile.
            Assert.Equal(0, BaseProfileManager.CalculateProfile(wall, null, null).Size);
            // The door is still in the document after the profile call.
            Assert.Same(door, document.GetElement(door.Id));
        }
    }
}
