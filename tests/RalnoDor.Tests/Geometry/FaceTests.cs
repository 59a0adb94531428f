/*
 * Checks face helpers on planar faces of the unit cube from Shapes. It covers normals, centres,
 * edges and planes; whether points and other faces lie on a face; the shared edge and angle of
 * connected faces; a cylinder's axis and radius; and finding a face from a reference through its
 * element's geometry.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using Xunit;
using static RalnoDor.Tests.Geometry.Shapes;

namespace RalnoDor.Tests.Geometry
{
    /// <summary>
    /// The face helpers of part 011, on planar faces of the unit cube.
    /// </summary>
    public class FaceTests
    {
        [Fact]
        public void APlanarFaceHasItsNormalCentreEdgesAndPlane()
        {
            var bottom = Bottom();

            // The bottom face looks down, so its normal is -Z.
            AssertPoint(XYZ.BasisZ.Negate(), bottom.GetNormal());
            AssertPoint(new XYZ(0.5, 0.5, 0), bottom.GetFaceCenter());
            Assert.Equal(4, bottom.GetEdgesAsCurves().Count());
            // The square face gives four points, one per edge.
            Assert.Equal(4, bottom.GetPointsOfFaceEadges().Count);
            var plane = bottom.GetPlane();
            AssertPoint(XYZ.Zero, plane.Origin);
            AssertPoint(XYZ.BasisZ.Negate(), plane.Normal);
            Assert.True(plane.IsOnPlane(bottom));
            // The plane z = 1 is parallel to the bottom face but does not contain it.
            Assert.False(PlaneZ(1).IsOnPlane(bottom));
        }

        [Fact]
        public void APointIsOnAFaceWhereItProjectsInsideIt()
        {
            var bottom = Bottom();

            Assert.True(bottom.IsOnFace(new XYZ(0.3, 0.3, 0)));
            // The point lies 0.5 above the plane, so it is not on the face, yet it projects to
            // (0.3, 0.3, 0) inside the face.
            Assert.False(bottom.IsOnFace(new XYZ(0.3, 0.3, 0.5)));
            AssertPoint(new XYZ(0.3, 0.3, 0), bottom.GetOnFace(new XYZ(0.3, 0.3, 0.5)));
            // The point (2, 0.3) projects outside the unit square, which gives null.
            Assert.Null(bottom.GetOnFace(new XYZ(2, 0.3, 0.5)));

            var inner = Face(new XYZ(0.2, 0.2, 0), new XYZ(0.2, 0.8, 0), new XYZ(0.8, 0.8, 0), new XYZ(0.8, 0.2, 0));
            // The inner square from 0.2 to 0.8 lies within the bottom face. The reverse check
            // fails unless the true argument is given.
            Assert.True(bottom.IsOnFace(inner));
            Assert.False(inner.IsOnFace(bottom));
            Assert.True(inner.IsOnFace(bottom, true));
        }

        [Fact]
        public void ConnectedFacesShareAnEdgeAndAnAngle()
        {
            // The bottom and front faces share the edge from (0, 0, 0) to (1, 0, 0).
            var edge = Bottom().GetConnectionEdge(Front()).Single();
            Assert.True(new[] { XYZ.Zero, new XYZ(1, 0, 0) }.All(p => edge.AsCurve().Distance(p) < 1e-9));

            // The cube's edge is convex: the faces' normals part, and the larger one-way angle, 270°, is given.
            Assert.Equal(1.5 * Math.PI, Bottom().GetAngleBetweenConnectedFaces(Front()).Value, 9);

            // The centre of the front face does not lie above the middle of the edge.
            var slanted = Face(XYZ.Zero, new XYZ(1, 0, 0), new XYZ(3, 0, 1), new XYZ(2, 0, 1));
            Assert.Equal(1.5 * Math.PI, Bottom().GetAngleBetweenConnectedFaces(slanted).Value, 9);

            // A triangle at z = 1 shares no edge with the bottom, so the edge list is empty and
            // the angle is null.
            Assert.Empty(Bottom().GetConnectionEdge(Face(new XYZ(0, 0, 1), new XYZ(1, 0, 1), new XYZ(1, 1, 1))));
            Assert.Null(Bottom().GetAngleBetweenConnectedFaces(Face(new XYZ(0, 0, 1), new XYZ(1, 0, 1), new XYZ(1, 1, 1))));
        }

        [Fact]
        public void ACylindricalFaceHasItsAxisAndRadius()
        {
            // The axis passes through (1, 1, 0) along Z, and the radius vector has length 3.
            var face = new CylindricalFace(new XYZ(1, 1, 0), XYZ.BasisZ, new XYZ(0, 3, 0));
            Assert.Equal(3, face.CylindricalFaceRadius(), 9);
            // The point (1, 1, 50) lies on the axis line, so its distance is 0.
            Assert.Equal(0, face.CylindricalFaceAxis().Distance(new XYZ(1, 1, 50)), 9);
        }

        [Fact]
        public void AFaceIsFoundFromItsReference()
        {
            var document = new Document();
            var bottom = Bottom();
            var element = document.AddElement(new Element());
            element.SetGeometry(new GeometryElement(new[] { new Solid(new Face[] { bottom, Front() }) }));

            // The reference pairs the element with the bottom face, and the same face object comes
            // back.
            Assert.Same(bottom, new Reference(element, bottom).GetFaceFromReference(document));
            // A reference to the element alone names no face and gives null.
            Assert.Null(new Reference(element).GetFaceFromReference(document));
        }
    }
}
