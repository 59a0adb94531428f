using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// Where curves, planes and faces meet.
    /// </summary>
    public static class IntersectionUtils
    {
        /// <summary>
        /// Where a line meets the plane; with projection the line counts as endless, else only a point within its ends
        /// counts. Null for a line parallel to the plane, and for curves other than lines.
        /// </summary>
        public static XYZ CurvePlaneIntersection(this Curve curve, Plane plane, bool projection = false)
        {
            if (!(curve is Line line))
                return null;

            var along = line.Direction.DotProduct(plane.Normal);
            if (Math.Abs(along) < 1e-9)
                return null;

            var point = line.Origin + line.Direction * ((plane.Origin - line.Origin).DotProduct(plane.Normal) / along);
            return projection || !line.IsBound || line.Distance(point) < CurveUtils.Tolerance ? point : null;
        }

        /// <summary>
        /// Whether the curves, seen on the plane, cross, touch or overlap.
        /// </summary>
        public static bool IsCurvesIntersectingInAnyWayOnPlane(Curve curve1, Curve curve2, Plane plane)
        {
            var projected1 = ProjectionUtils.CurveProjectionOnPlane(curve1, plane);
            var projected2 = ProjectionUtils.CurveProjectionOnPlane(curve2, plane);
            XYZ commonPoint = null;
            if (CurveUtils.IsCollinearCurves(projected1, projected2, ref commonPoint))
            {
                return new[] { projected2.GetEndPoint(0), projected2.GetEndPoint(1) }.Any(x => projected1.Distance(x) < CurveUtils.Tolerance)
                    || new[] { projected1.GetEndPoint(0), projected1.GetEndPoint(1) }.Any(x => projected2.Distance(x) < CurveUtils.Tolerance);
            }
            return projected1.Intersect(projected2, out _) != SetComparisonResult.Disjoint;
        }

        /// <summary>
        /// The endless line where two planes meet; null for parallel planes.
        /// </summary>
        public static Line PlanePlaneIntersection(Plane plane1, Plane plane2)
        {
            var direction = plane1.Normal.CrossProduct(plane2.Normal);
            if (direction.IsZeroLength())
                return null;

            var cos = plane1.Normal.DotProduct(plane2.Normal);
            var d1 = plane1.Normal.DotProduct(plane1.Origin);
            var d2 = plane2.Normal.DotProduct(plane2.Origin);
            var sin2 = 1 - cos * cos;
            var point = plane1.Normal * ((d1 - d2 * cos) / sin2) + plane2.Normal * ((d2 - d1 * cos) / sin2);
            return Line.CreateUnbound(point, direction);
        }

        /// <summary>
        /// Where the endless lines of the two lines meet; null where they are parallel or pass each other.
        /// </summary>
        public static XYZ GetLinesIntersectionPoint(Line line1, Line line2)
        {
            return LineUtils.MakeLineUnbound(line1).GetIntersectionPoint(LineUtils.MakeLineUnbound(line2));
        }

        /// <summary>
        /// Where the curves meet, seen on the plane where one is given: their first common point; null where they do not
        /// meet.
        /// </summary>
        public static XYZ GetCurvesIntersectionPoint(Curve curve1, Curve curve2, Plane plane)
        {
            if (plane != null)
            {
                curve1 = ProjectionUtils.CurveProjectionOnPlane(curve1, plane);
                curve2 = ProjectionUtils.CurveProjectionOnPlane(curve2, plane);
            }
            return curve1.GetIntersectionPoint(curve2);
        }

        /// <summary>
        /// The points where the curve meets the face: see GetIntersections.
        /// </summary>
        public static List<XYZ> FindIntersectionMethod(Curve curve, Face face) => GetIntersections(curve, face);

        /// <summary>
        /// The points where the curve meets the face.
        /// </summary>
        public static List<XYZ> GetIntersections(Curve curve, Face face)
        {
            return face.Intersect(curve, out var results) == SetComparisonResult.Overlap
                ? results.Cast<IntersectionResult>().Select(x => x.XYZPoint).ToList()
                : new List<XYZ>();
        }

        /// <summary>
        /// The points where the line meets the curves (lines crossing it).
        /// </summary>
        public static List<XYZ> GetIntersectionsWithCurves(List<Curve> curves, Curve line)
        {
            var points = new List<XYZ>();
            foreach (var curve in curves.Where(x => x is Line && line is Line))
            {
                if (curve.Intersect(line, out IntersectionResultArray results) == SetComparisonResult.Overlap)
                    points.AddRange(results.Cast<IntersectionResult>().Select(x => x.XYZPoint));
            }
            return points;
        }

        /// <summary>
        /// The faces the line passes through.
        /// </summary>
        public static List<Face> GetIntersectingFaces(this Line line, List<Face> faces)
        {
            return faces.Where(x => x.Intersect(line, out IntersectionResultArray results) == SetComparisonResult.Overlap).ToList();
        }
    }
}
