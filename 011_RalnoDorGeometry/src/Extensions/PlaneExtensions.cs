using Autodesk.Revit.DB;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Measuring, projecting, intersecting, converting and drawing helpers for Revit planes.
    /// </summary>
    public static class PlaneExtensions
    {
        /// <summary>
        /// Gets the closest point to the given plane.
        /// </summary>
        /// <param name="plane">The plane</param>
        /// <param name="points">The points</param>
        /// <returns>The closest point to the plane</returns>
        public static XYZ ClosestPoint(this Plane plane, IEnumerable<XYZ> points)
        {
            // An empty sequence throws in First. On equal distances the earliest point is kept.
            XYZ closestPoint = null;
            double distance = plane.DistanceTo(points.First());
            closestPoint = points.First();
            foreach (XYZ p in points.Skip(1))
            {
                var d = plane.DistanceTo(p);
                if (d < distance)
                {
                    distance = d;
                    closestPoint = p;
                }
            }
            return closestPoint;
        }

        /// <summary>
        /// Gets the closest parallel face to the given plane.
        /// </summary>
        /// <param name="plane">The given plane.</param>
        /// <returns>The closest parallel face to the plane.</returns>
        public static Face ClosestParallelFace(this Plane plane, IEnumerable<Face> faces)
        {
            Face closestFace = null;
            // Each face is measured only at its UV-zero point, so the result depends on where each
            // face's parameter origin lies. An empty sequence throws.
            double distance = plane.DistanceTo(faces.First().Evaluate(UV.Zero));
            closestFace = faces.First();
            foreach (Face f in faces.Skip(1))
            {
                var z = f.Evaluate(UV.Zero);
                var d = plane.DistanceTo(z);
                if (d < distance)
                {
                    distance = d;
                    closestFace = f;
                }
            }
            return closestFace;
        }

        /// <summary>
        /// Gets the distance from a point to a plane.
        /// </summary>
        /// <param name="plane">The plane to measure the distance from.</param>
        /// <param name="point">The point to measure the distance to.</param>
        /// <returns>The distance from the point to the plane.</returns>
        public static double DistanceTo(this Plane plane, XYZ point)
        {
            // Unsigned, so points on either side of the plane give the same value.
            return plane.Project(point).DistanceTo(point);
        }

        public static double DistanceToPlaneWithRegardOfPlaneNormal(this Plane plane, XYZ point, int signInBack = 1, int signIfInFront = -1)
        {
            return PlaneUtils.GetDistanceToPlaneWithRegardOfPlaneNormal(point, plane, signInBack, signIfInFront);
        }
        /// <summary>
        /// Gets the distance from one plane to another.
        /// </summary>
        /// <param name="plane">The first plane.</param>
        /// <param name="other">The second plane.</param>
        /// <returns>The distance from the first plane to the second.</returns>
        public static double DistanceTo(this Plane plane, Plane other)
        {
            // Only the other plane's origin is measured. For planes that are not parallel, the
            // value depends on where that origin lies.
            return plane.Project(other.Origin).DistanceTo(other.Origin);
        }

        /// <summary>
        /// Projects the given line onto the plane.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="line">The line to be projected.</param>
        /// <returns>The projected line.</returns>
        public static Line Project(this Plane plane, Line line)
        {
            return ProjectionUtils.LineProjectationOnPlane(plane, line);
        }
        /// <summary>
        /// Projects the specified line onto the plane.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="line">The line to project.</param>
        /// <param name="checkIfParallel">
        /// Whether or not to check if the line is parallel to the plane before projecting.
        /// </param>
        public static Line Project(this Plane plane, Line line, bool checkIfParallel)
        {
            // A line along the normal is returned unchanged, because projecting it would collapse
            // it to a point.
            if (checkIfParallel && line.Direction.IsParallel(plane.Normal))
            {
                return line;
            }
            return ProjectionUtils.LineProjectationOnPlane(plane, line);
        }

        /// <summary>
        /// Projects the given point onto the plane.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="point">The point to project.</param>
        /// <returns>The projected point.</returns>
        public static XYZ Project(this Plane plane, XYZ point)
        {
            return ProjectionUtils.PointProjectionOnPlane(plane, point);
        }



        /// <summary>
        /// Projects a collection of points onto a plane.
        /// </summary>
        /// <param name="plane">The plane to project the points onto. </param>
        /// <param name="points">A collection of points to project onto the plane.</param>
        /// <returns>A collection of points that have been projected onto the plane.</returns>
        public static List<XYZ> Project(this Plane plane, IEnumerable<XYZ> points)
        {
            return ProjectionUtils.PointsProjectionOnPlane(plane, points);
        }

        /// <summary>
        /// Projects the curves onto the given plane.
        /// </summary>
        /// <param name="plane">The plane to project the curves onto.</param>
        /// <param name="curves">The curves to project.</param>
        /// <returns>A list of projected curves.</returns>
        public static List<Curve> Project(this Autodesk.Revit.DB.Plane plane, IEnumerable<Autodesk.Revit.DB.Curve> curves)
        {
            List<Curve> projectedCurves = new List<Curve>();
            foreach (var c in curves)
            {
                projectedCurves.Add(plane.Project(c));
            }
            return projectedCurves;
        }

        /// <summary>
        /// Checks if a point is on a plane.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="point">The point.</param>
        /// <param name="treshold">The threshold value that determines whether a point is on the plane (the distance between the point and plane).</param>
        public static bool IsOnPlane(this Plane plane, XYZ point, double treshold = 0.0001)
        {
            return PlaneUtils.IsPointOnPlane(point, plane, treshold);
        }
        /// <summary>
        /// Checks if a curve is on a given plane.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="c">The curve.</param>
        /// <param name="treshold">The threshold value that determines whether a curve is on the plane (the distance between the curve and plane).</param>
        /// <returns>True if the curve is on the plane, false otherwise.</returns>
        public static bool IsOnPlane(this Autodesk.Revit.DB.Plane plane, Curve c, double treshold = 0.0001)
        {
            try
            {
                if (c != null)
                {
                    var curvePoints = CurveUtils.GetCurvePoints(c, true, false);
                    if (!CollectionUtils.IsNullOrEmptyIList(curvePoints))
                    {
                        // Every sampled point must be strictly closer than treshold. A null curve,
                        // no sample points, or an exception gives false.
                        return curvePoints.All(x => plane.Project(x).DistanceTo(x) < treshold);
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Checks if a face is on a given plane.
        /// </summary>
        /// <param name="plane">The plane.</param> 
        /// <param name="f">The face.</param>    
        /// <param name="treshold">The threshold value that determines whether a face is on the plane (the distance between the face and plane).</param>   
        /// <returns>True if the face is on the plane, false otherwise.</returns>
        public static bool IsOnPlane(this Autodesk.Revit.DB.Plane plane, Autodesk.Revit.DB.Face f, double treshold = 0.0001)
        {
            try
            {               
                return PlaneUtils.IsFaceOnPlane(f, plane, false, treshold);
            }
            catch
            {
            }
            return false;
        }


        /// <summary>
        /// Gets the distance between 2 planes, using the specified direction to create the intersection points.
        /// </summary>
        /// <param name="plane">The first plane to calculate the distance from.</param>
        /// <param name="planeTo">The second plane to calculate the distance to.</param>
        /// <param name="direction">The direction vector used to create the intersection points.</param>
        /// <returns>The distance between the two planes.</returns>
        public static double DistanceTo(this Plane plane, Plane planeTo, XYZ direction)
        {
            var distance = 0d;
            try
            {
                // The line passes through this plane's origin, so z1 is that origin. A direction
                // parallel to planeTo gives no z2, and the result stays 0, the same value returned
                // on an exception.
                var line = LineUtils.NewLineUnbound(plane.Origin, direction);

                var z1 = IntersectionUtils.CurvePlaneIntersection(line, plane, true);
                var z2 = IntersectionUtils.CurvePlaneIntersection(line, planeTo, true);
                if (z1 != null)
                {
                    if (z2 != null)
                    {
                        distance = z1.DistanceTo(z2);
                    }
                }
            }
            catch (Exception)
            {
            }
            return distance;
        }


        /// <summary>
        /// Gets the angle between two planes, using the specified plane as a reference.
        /// </summary>
        /// <param name="dir">The plane to measure the angle from.</param>
        /// <param name="to">The plane to measure the angle to.</param>
        /// <param name="planeNormal">The reference plane.</param>
        /// <param name="returnMinAngle">Whether to return the minimum angle or the maximum angle.</param>
        /// <returns>The angle between the two planes.</returns>
        public static double GetAngleOnPlane(this Plane dir, Plane to, Plane planeNormal, bool returnMinAngle = false)
        {
            // Only the three normals are used. The planes' origins do not affect the angle.
            return AngleUtils.GetAngleOnPlane(dir.Normal, to.Normal, planeNormal.Normal, returnMinAngle, false, false);
        }



        /// <summary>
        /// Draws a plane from its normal in the 3D space.
        /// </summary>
        /// <param name="plane">The plane to draw</param>
        public static void DrawPlane(this Plane plane, Document doc, bool regenerateDoc = false)
        {
            // Only the normal vector is drawn, starting at the origin, not an outline of the
            // plane.
            DrawUtils.DrawVector(doc, plane.Origin, plane.Normal);
            if (regenerateDoc)
            {
                doc.Regenerate();
            }
        }

        /// <summary>
        /// Gets the intersection line of two planes.
        /// </summary>
        /// <param name="plane">The first plane.</param>
        /// <param name="planeWith">The second plane.</param>
        public static Autodesk.Revit.DB.Line Intersect(this Plane plane, Plane planeWith)
        {
            return IntersectionUtils.PlanePlaneIntersection(plane, planeWith);
        }


        /// <summary>
        /// Gets the intersection point between a plane and a curve.
        /// </summary>
        /// <param name="plane">The plane.</param>
        /// <param name="c">The curve.</param>
        /// <param name="projection">Whether to use projection or not.</param>
        public static XYZ Intersect(this Plane plane, Curve c, bool projection = true)
        {
            return IntersectionUtils.CurvePlaneIntersection(c, plane, projection);
        }

        /// <summary>
        /// Projects a curve on a plane and returns the result.
        /// </summary>
        /// <param name="plane">The plane to project the curve on.</param>
        /// <param name="c">The curve to be projected.</param>
        public static Curve Project(this Plane plane, Curve c)
        {
            return ProjectionUtils.CurveProjectionOnPlane(c, plane);
        }


        /// <summary>
        /// Converts a Plane object to a PlanarFace object.
        /// </summary>
        /// <param name="p">The Plane object to convert.</param>
        /// <returns>Null if the conversion fails. Otherwise returns a PlanarFace object.</returns>
        public static PlanarFace ConvertToPlanarFace(this Plane p, double w = 10000, double h = 10000)
        {
            PlanarFace planarFace = null;
            try
            {
                // A w by h rectangle centred on the origin, with w along XVec and h along YVec.
                // With the defaults each corner lies 5000 from the centre in both directions.
                XYZ farLeft = p.Origin + p.YVec.Negate() * h / 2.0 + p.XVec.Negate() * w / 2.0;
                XYZ farRight = farLeft + p.YVec * h;
                XYZ nearRight = farRight + p.XVec * w;
                XYZ nearLeft = nearRight + p.YVec.Negate() * h;
                var curveloop = CurveLoop.Create(new List<Curve>()
                {
                    farLeft.NewLine(farRight),
                    farRight.NewLine(nearRight),
                    nearRight.NewLine(nearLeft),
                    nearLeft.NewLine(farLeft)
                });
                // The rectangle is extruded 1 unit along the normal. Both caps are parallel to the
                // plane, and the one containing the origin is the cap lying on the plane itself.
                var solidFaces = SolidUtilities.GetSolidFaces(GeometryCreationUtilities.CreateExtrusionGeometry(
           new List<CurveLoop>() { curveloop }, p.Normal, 1));
                if (solidFaces != null)
                {
                    // FindAll never returns null. If no face contains the origin, Find returns
                    // null and so does the method.
                    var planeFaces = solidFaces.FindAll(x => x is PlanarFace && x.GetNormal().AreEqualInAnyDirection(p.Normal));
                    if (planeFaces != null)
                    {
                        planarFace = planeFaces.Find(f => p.Origin.IsOnFace(f)) as PlanarFace;
                    }
                }
            }
            catch { }
            return planarFace;
        }


        /// <summary>
        /// Applies a transformation to a plane and returns the result.
        /// </summary>
        /// <param name="p">The plane to transform.</param>
        /// <param name="t">The transformation to apply.</param>
        public static Plane ApplyTransform(this Plane p, Transform t)
        {
            try
            {
                // The normal goes through OfVector, so the translation part of t moves the origin
                // but not the normal.
                var nn = t.OfVector(p.Normal);
                return t.OfPoint(p.Origin).NewPlane(nn);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Creates a copy of the specified plane.
        /// </summary>
        /// <param name="p">The plane to copy.</param>
        public static Plane Copy(this Plane p)
        {
            try
            {
                // New XYZ instances are built from the components, so the copy shares no point or
                // vector objects with p.
                var o = new XYZ(p.Origin.X, p.Origin.Y, p.Origin.Z);
                var nn = new XYZ(p.Normal.X, p.Normal.Y, p.Normal.Z);
                return o.NewPlane(nn);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Checks if a curve is in front of a plane.
        /// </summary>
        /// <param name="p">The plane</param>
        /// <param name="c">The curve</param>
        /// <param name="treshold">The tolerance value which represents the minimal distance between the point and the plane.</param>
        /// <returns>True if the curve is in front of the plane</returns>
        public static bool IsInFront(this Plane p, Curve c, double treshold = 0.0001)
        {
            var result = false;
            try
            {
                // True as soon as any sampled point of the curve is in front of the plane, not
                // only when all of them are.
                result = CurveUtils.GetPointsOfCurves(new List<Curve>() { c }, false, true, false, true).Any(x => x.IsPointInFrontOfPlane(p, false));
            }
            catch { }
            return result;
        }
    }
}
