/*
 * Checks the plane and line helpers of the geometry library against the Revit API types. Each test
 * builds its planes through Shapes.PlaneZ and compares points with Shapes.AssertPoint to a
 * tolerance of 1e-9. Together the tests cover distance and projection to a plane, which side of a
 * plane a line or point lies on, and where lines and planes meet. They also cover angles measured
 * about a normal, moving and copying planes, and measuring and comparing lines. Every test builds
 * its own geometry, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.Geometry
{
    /// <summary>
    /// Plane and line math of part 011.
    /// </summary>
    public class PlaneAndLineTests
    {
        [Fact]
        public void APointIsMeasuredAndProjectedToAPlane()
        {
            var plane = PlaneZ();
            var point = new XYZ(1, 2, 3);

            Assert.Equal(3, plane.DistanceTo(point), 9);
            AssertPoint(new XYZ(1, 2, 0), plane.Project(point));
            // The signed distance is negative for a point on the normal's side: (1,2,3) lies above
            // the +Z plane and gives -3, while (1,2,-3) lies below it and gives +3.
            Assert.Equal(-3, plane.DistanceToPlaneWithRegardOfPlaneNormal(point), 9);
            Assert.Equal(3, plane.DistanceToPlaneWithRegardOfPlaneNormal(new XYZ(1, 2, -3)), 9);
            // IsOnPlane takes an offset of 0.00001 as on the plane but not one of 0.001, so its
            // tolerance lies between the two.
            Assert.True(plane.IsOnPlane(new XYZ(5, 5, 0.00001)));
            Assert.False(plane.IsOnPlane(new XYZ(5, 5, 0.001)));
            // ClosestPoint picks the given point nearest the plane: distances of 5, 1 and 2 select
            // (0,0,1).
            AssertPoint(new XYZ(0, 0, 1), plane.ClosestPoint(new[] { new XYZ(0, 0, 5), new XYZ(0, 0, 1), new XYZ(0, 0, -2) }));
        }

        [Fact]
        public void LinesAndCurvesAreProjectedToAPlane()
        {
            var plane = PlaneZ();
            // Projecting (0,0,1)-(4,0,3) onto z = 0 keeps the X and Y of each end, giving
            // (0,0,0)-(4,0,0).
            var line = new XYZ(0, 0, 1).NewLine(new XYZ(4, 0, 3));
            var projected = plane.Project(line);
            AssertPoint(XYZ.Zero, projected.GetEndPoint(0));
            AssertPoint(new XYZ(4, 0, 0), projected.GetEndPoint(1));

            // A line along the normal would collapse to a point.
            var upright = XYZ.Zero.NewLine(new XYZ(0, 0, 1));
            Assert.Null(plane.Project(upright));
            // With the second argument true, a line that would collapse comes back as the same
            // instance instead of null.
            Assert.Same(upright, plane.Project(upright, true));

            // A half arc of radius 1 at height 2. After projection its ends sit at z = 0, and
            // IsOnPlane on curves tells the projected arc from the raised one.
            var arc = Arc.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, 2)), 1, 0, Math.PI);
            Assert.Equal(0, plane.Project((Curve)arc).GetEndPoint(0).Z, 9);
            Assert.True(plane.IsOnPlane(plane.Project((Curve)arc)));
            Assert.False(plane.IsOnPlane(arc));
        }

        [Fact]
        public void TheSideOfAPlaneFollowsItsNormal()
        {
            var plane = PlaneZ();
            // The segment from z = 0 to z = 1 crosses the plane z = 0.5, while one from z = 1 to z
            // = 2 stays above z = 0 and does not cross it.
            Assert.True(XYZ.Zero.NewLine(new XYZ(0, 0, 1)).IsIntersectingPlane(PlaneZ(0.5)));
            Assert.False(new XYZ(0, 0, 1).NewLine(new XYZ(0, 0, 2)).IsIntersectingPlane(plane));
            // IsInFront holds for this line, whose end at z = 1 lies on the normal's side, and
            // fails for one with both ends below the plane, at z = -1 and z = -2.
            Assert.True(plane.IsInFront(new XYZ(0, 0, -1).NewLine(new XYZ(1, 0, 1))));
            Assert.False(plane.IsInFront(new XYZ(0, 0, -1).NewLine(new XYZ(1, 0, -2))));
            // A point on the plane is on neither side.
            Assert.Equal(0, PlaneUtils.PointSideOfPlane(plane, new XYZ(3, 3, 0)));
        }

        [Fact]
        public void LinesAndPlanesMeet()
        {
            var plane = PlaneZ();
            var line = new XYZ(1, 1, 2).NewLine(new XYZ(1, 1, 1));

            // Extended past its end, the line meets the plane; within its ends it does not.
            AssertPoint(new XYZ(1, 1, 0), plane.Intersect(line));
            // The segment runs from z = 2 down to z = 1, so passing false keeps the search within
            // its ends and finds nothing. A horizontal line at z = 1 gives null as well.
            Assert.Null(plane.Intersect(line, false));
            Assert.Null(plane.Intersect(new XYZ(0, 0, 1).NewLine(new XYZ(1, 0, 1))));

            // The planes z = 0 and x = 2 meet in an unbound line along ±Y through (2, y, 0), so
            // (2,7,0) lies on it at distance 0. The parallel planes z = 0 and z = 3 give null.
            var meeting = plane.Intersect(Plane.CreateByNormalAndOrigin(XYZ.BasisX, new XYZ(2, 0, 0)));
            Assert.False(meeting.IsBound);
            Assert.True(meeting.Direction.AreEqualInAnyDirection(XYZ.BasisY));
            Assert.Equal(0, meeting.Distance(new XYZ(2, 7, 0)), 9);
            Assert.Null(plane.Intersect(PlaneZ(3)));

            // The gap between parallel planes is measured along the given direction: along +Z the
            // planes z = 0 and z = 5 are 5 apart, while along X, which runs parallel to both, the
            // result is 0.
            Assert.Equal(5, plane.DistanceTo(PlaneZ(5), new XYZ(0, 0, 1)), 9);
            Assert.Equal(0, plane.DistanceTo(PlaneZ(5), XYZ.BasisX));
        }

        [Fact]
        public void TheAngleOnAPlaneTurnsAboutItsNormal()
        {
            var x = Plane.CreateByNormalAndOrigin(XYZ.BasisX, XYZ.Zero);
            var minusY = Plane.CreateByNormalAndOrigin(XYZ.BasisY.Negate(), XYZ.Zero);
            var z = PlaneZ();

            // Turning from +X to -Y about +Z is three quarters of a turn, 1.5π. Passing true, or
            // revert, gives the quarter turn of 0.5π, and lessZero gives it as -0.5π.
            Assert.Equal(1.5 * Math.PI, x.GetAngleOnPlane(minusY, z), 9);
            Assert.Equal(0.5 * Math.PI, x.GetAngleOnPlane(minusY, z, true), 9);
            Assert.Equal(0.5 * Math.PI, AngleUtils.GetAngleOnPlane(XYZ.BasisX, XYZ.BasisY.Negate(), XYZ.BasisZ, revert: true), 9);
            Assert.Equal(-0.5 * Math.PI, AngleUtils.GetAngleOnPlane(XYZ.BasisX, XYZ.BasisY.Negate(), XYZ.BasisZ, lessZero: true), 9);
        }

        [Fact]
        public void PlanesAreMovedAndCopied()
        {
            // Translating by (0,0,2) moves the origin to z = 2 and leaves the normal at +Z. Copy
            // then gives a separate origin object that holds the same point.
            var moved = PlaneZ().ApplyTransform(Transform.CreateTranslation(new XYZ(0, 0, 2)));
            AssertPoint(new XYZ(0, 0, 2), moved.Origin);
            AssertPoint(XYZ.BasisZ, moved.Normal);
            var copy = moved.Copy();
            Assert.NotSame(moved.Origin, copy.Origin);
            AssertPoint(moved.Origin, copy.Origin);
            // Making a face of a plane needs the host's geometry kernel.
            Assert.Null(PlaneZ().ConvertToPlanarFace());
        }

        [Fact]
        public void LinesAreMovedMeasuredAndExtended()
        {
            var line = XYZ.Zero.NewLine(new XYZ(10, 0, 0));

            // The ends come out as if the midpoint (5,0,0) were moved onto (5,5,0), so both ends
            // shift by (0,5,0).
            var moved = line.MoveTo(new XYZ(5, 5, 0));
            AssertPoint(new XYZ(0, 5, 0), moved.GetEndPoint(0));
            AssertPoint(new XYZ(10, 5, 0), moved.GetEndPoint(1));
            AssertPoint(new XYZ(5, 0, 0), line.Center());
            Assert.Equal(new[] { XYZ.Zero.ToString(), new XYZ(10, 0, 0).ToString() }, line.GetEnds().Select(p => p.ToString()));

            // An unbound line stays unbound when moved, with its origin placed at the target.
            var unbound = LineUtils.NewLineUnbound(XYZ.Zero, XYZ.BasisX).MoveTo(new XYZ(0, 3, 0));
            Assert.False(unbound.IsBound);
            AssertPoint(new XYZ(0, 3, 0), unbound.Origin);

            // Unsigned: 2.5 ahead of the start and 2.5 behind it both give 0.25.
            Assert.Equal(0.25, line.EvaluatePoint(new XYZ(2.5, 0, 0)), 9);
            Assert.Equal(0.25, line.EvaluatePoint(new XYZ(-2.5, 0, 0)), 9);
            // IsPointLine accepts a point 0.00001 off the line within its ends. It rejects
            // (11,0,0), which lies along the line but past its end at x = 10.
            Assert.True(line.IsPointLine(new XYZ(7, 0.00001, 0)));
            Assert.False(line.IsPointLine(new XYZ(11, 0, 0)));
        }

        [Fact]
        public void EqualLinesRunBetweenTheSameEndsInOrder()
        {
            var line = XYZ.Zero.NewLine(new XYZ(1, 0, 0));
            // LineComparer counts lines as equal only when they share the same ends in the same
            // order. The two copies of (0,0,0)-(1,0,0) collapse into one and the reversed line
            // stays separate, giving 2.
            var lines = new HashSet<Line>(new LineComparer()) { line, XYZ.Zero.NewLine(new XYZ(1, 0, 0)), new XYZ(1, 0, 0).NewLine(XYZ.Zero) };
            Assert.Equal(2, lines.Count);

            // This comparer treats the reversed line as equal to the original, leaving a single
            // line.
            var ignoringDirection = new HashSet<Line>(new RalnoDor.Geometry.Comparers.IgnoreDirectionLineEqualityComparer()) { line, new XYZ(1, 0, 0).NewLine(XYZ.Zero) };
            Assert.Single(ignoringDirection);
        }
    }
}
