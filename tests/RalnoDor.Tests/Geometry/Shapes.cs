using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Xunit;

namespace RalnoDor.Tests.Geometry
{
    /// <summary>
    /// Planar faces to test with, as the host's geometry would hand them over, and a point comparison.
    /// </summary>
    public static class Shapes
    {
        public static CurveLoop Loop(params XYZ[] points)
        {
            return CurveLoop.Create(points.Select((p, i) => (Curve)Line.CreateBound(p, points[(i + 1) % points.Length])).ToList());
        }

        public static PlanarFace Face(params XYZ[] points) => new PlanarFace(Loop(points));

        /// <summary>
        /// The bottom of the unit cube, facing down.
        /// </summary>
        public static PlanarFace Bottom() => Face(new XYZ(0, 0, 0), new XYZ(0, 1, 0), new XYZ(1, 1, 0), new XYZ(1, 0, 0));

        /// <summary>
        /// The front of the unit cube (y = 0), facing -Y; it meets the bottom along (0,0,0)-(1,0,0).
        /// </summary>
        public static PlanarFace Front() => Face(new XYZ(0, 0, 0), new XYZ(1, 0, 0), new XYZ(1, 0, 1), new XYZ(0, 0, 1));

        public static Plane PlaneZ(double z = 0) => Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, z));

        public static void AssertPoint(XYZ expected, XYZ actual) => Assert.True(actual != null && expected.IsAlmostEqualTo(actual, 1e-9), $"{actual} is not {expected}");
    }
}
