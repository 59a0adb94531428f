/*
 * Reads a wall's location line and measures it against the plane z = 0. It then builds two faces
 * of a 4 by 2 by 1 box that share an edge and asks where and at what angle they meet.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 011: a wall's location line against a floor plane, and two faces of a box meeting at an edge.
    /// </summary>
    public static class Example011
    {
        public static void Run(string[] args)
        {
            var document = new Document();
            var wall = document.AddElement(new Wall() { Location = new LocationCurve(new XYZ(0, 0, 3).NewLine(new XYZ(8, 6, 3))), Orientation = XYZ.BasisY });
            var floor = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);

            var location = LocationUtils.GetLocationCurveLine(wall);
            // The line from (0, 0, 3) to (8, 6, 3) is 10 long, with its middle at (4, 3, 3) and
            // its direction (0.8, 0.6, 0), about 36.87° from X; it lies 3 above the floor, and its
            // end projects onto the floor at (8, 6, 0).
            Console.WriteLine($"Wall from {location.GetEndPoint(0)} to {location.GetEndPoint(1)}, {location.Length} long");
            Console.WriteLine($"Middle {LocationUtils.GelLocationMiddlePoint(wall)}, direction {LocationUtils.GetVectorOfElementLocationCurve(wall)}");
            Console.WriteLine($"Height above the floor {floor.DistanceTo(location.GetEndPoint(0))}; on the floor it runs to {floor.Project(location).GetEndPoint(1)}");
            Console.WriteLine($"Angle to the X axis on the floor: {AngleUtils.GetAngleOnPlane(XYZ.BasisX, location.Direction, floor.Normal) * 180 / Math.PI:F2}°");

            // The corner order sets the outward side: the bottom's first edges give (0, 2, 0) ×
            // (4, 0, 0) = (0, 0, -8), pointing down out of the box, as the front's give (0, -4,
            // 0); the two share the edge from (0, 0, 0) to (4, 0, 0).
            var bottom = Face(XYZ.Zero, new XYZ(0, 2, 0), new XYZ(4, 2, 0), new XYZ(4, 0, 0));
            var front = Face(XYZ.Zero, new XYZ(4, 0, 0), new XYZ(4, 0, 1), new XYZ(0, 0, 1));
            var edge = bottom.GetConnectionEdge(front).Single().AsCurve();
            Console.WriteLine($"Box bottom: normal {bottom.GetNormal()}, centre {bottom.GetFaceCenter()}");
            Console.WriteLine($"Bottom and front meet along {edge.GetEndPoint(0)}-{edge.GetEndPoint(1)} at {bottom.GetAngleBetweenConnectedFaces(front) * 180 / Math.PI:F2}° outside the box");
        }

        private static PlanarFace Face(params XYZ[] points)
        {
            // The modulo joins the last point back to the first, closing the loop.
            return new PlanarFace(CurveLoop.Create(points.Select((p, i) => (Curve)p.NewLine(points[(i + 1) % points.Length])).ToList()));
        }
    }
}
