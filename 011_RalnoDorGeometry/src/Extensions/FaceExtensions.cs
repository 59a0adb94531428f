using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.Utilities;
using System;

namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// The FaceExtensions class provides extension methods that allow you to perform various operations on objects of type Face.
    /// </summary>
    public static class FaceExtensions
    {
        /// <summary>
        /// Gets the normal of a face.
        /// </summary>
        /// <param name="face">The face object.</param>
        public static XYZ GetNormal(this Autodesk.Revit.DB.Face face)
        {
            return FaceUtils.GetNormal(face);
        }

        /// <summary>
        /// Calculates the face center of a Revit face.
        /// </summary>
        /// <param name="f">The Revit face.</param>
        /// <returns>The coordinates of the face center in XYZ.</returns>
        public static XYZ GetFaceCenter(this Face f)
        {
            return FaceUtils.GetFaceCenter(f, null);
        }

        /// <summary>
        /// Gets the edges of a face as curves.
        /// </summary>
        /// <param name="face">The face to get the edges from.</param>
        /// <returns>Returns the edges of the face as an IEnumerable of Curve.</returns>
        public static IEnumerable<Curve> GetEdgesAsCurves(this Face face)
        {
            // Evaluated lazily. It yields the edges of every loop, inner loops included, in
            // EdgeLoops order.
            foreach (EdgeArray eArray in face.EdgeLoops)
            {
                foreach (Edge e in eArray)
                {
                    yield return e.AsCurve();
                }
            }
        }


        /// <summary>
        /// Gets the plane of a Revit face.
        /// </summary>
        /// <param name="face">The Revit face.</param>
        /// <returns>The plane of the face.</returns>
        public static Autodesk.Revit.DB.Plane GetPlane(this Autodesk.Revit.DB.Face face)
        {
            // The plane combines the face normal with the origin taken without a transform, so for
            // instance geometry it lies in the face's own coordinates.
            return PlaneUtils.NewPlane(face.GetNormal(), FaceUtils.GetNotTransformedOrigin(face));
        }

        /// <summary>
        /// Checks if a given face is on the main face.
        /// </summary>
        /// <param name="mainFace">The main face.</param>
        /// <param name="face">The given face.</param>
        /// <param name="checkInOppositeOrder">True if to check if the given face is on the main face in opposite order; otherwise, False.</param>
        /// <param name="treshold">The tolerance value which represents the minimal distance between a point and the edges of the face.</param>
        /// <returns>True if the given face is on the main face; otherwise, False.</returns>
        public static bool IsOnFace(this Autodesk.Revit.DB.Face mainFace, Autodesk.Revit.DB.Face face, bool checkInOppositeOrder = false, double treshold = 0.0001)
        {
            var d = FaceUtils.IsOnFaceByPointDoubleCompare(mainFace, face, treshold);
            // The reverse check runs only when the first one fails, so with the flag set the test
            // is symmetric.
            if (checkInOppositeOrder && !d)
            {
                d = FaceUtils.IsOnFaceByPointDoubleCompare(face, mainFace, treshold);
            }
            return d;
        }

        /// <summary>
        /// Checks if the given point is on the face.
        /// </summary>
        /// <param name="f">The face</param>
        /// <param name="p">The point</param>
        /// <param name="treshold">The tolerance value which represents the minimal distance between a point and the edges of the face.</param>
        /// <returns>True if the point is on the face; otherwise, False</returns>
        public static bool IsOnFace(this Autodesk.Revit.DB.Face f, XYZ p, double treshold = 0.0001)
        {
            return PointUtils.IsPointOnFaceByPointDoubleCompare(f, p, treshold);
        }

        /// <summary>
        /// Gets the point on the face.
        /// </summary>
        /// <param name="f">The Face</param>
        /// <param name="p">The XYZ point</param>
        /// <returns>The point on the face</returns>
        public static XYZ GetOnFace(this Face f, XYZ p)
        {
            return ProjectionUtils.GetPointProjected(f, p);
        }

        /// <summary>
        /// Draws the faces.
        /// </summary>
        public static void DrawFaces(this IEnumerable<Face> faces, Document doc)
        {
            // An exception on one face stops the loop. Lines already drawn for earlier faces stay
            // in the model.
            try
            {
                foreach (Face f in faces)
                {
                    DrawUtils.DrawFaceEadges(doc, f, false, 1d);

                }
            }
            catch { }

        }
        /// <summary>
        /// Draws the specified face.
        /// </summary>
        /// <param name="face">The face.</param>
        /// <param name="doc">The document.</param>
        public static List<ModelLine> DrawFace(this Face face, Document doc, bool regenerateDoc = false)
        {
            var lines = DrawUtils.DrawFaceEadges(doc, face, false, 1d);
            if (regenerateDoc)
            {
                // Regenerating makes the new model lines visible to later geometry queries in the
                // same transaction.
                doc.Regenerate();
            }
            return lines;
        }

        /// <summary>
        /// Gets the angle between connected faces.
        /// </summary>
        /// <param name="f">The face.</param>
        /// <param name="other">The other face.</param>
        /// <returns>
        /// The angle between connected faces, or null if the faces are not connected.
        /// </returns>
        public static double? GetAngleBetweenConnectedFaces(this Face f, Face other)
        {
            try
            {
                // Edges count as shared when AreEqual matches them. A null result or anything
                // other than exactly one edge yields null.
                var connectee = f.GetConnectionEdge(other);
                if (connectee != null)
                {
                    if (connectee.Count == 1)
                    {
                        var line = connectee[0].AsCurve();
                        var point = line.MiddlePoint();
                        var lineDir = line.Direction();
                        // The edge is made unbound only after its midpoint and direction are read,
                        // so later projections onto it are not clipped at the edge ends.
                        line.MakeUnbound();                                               
                        var fCenter = f.GetFaceCenter();
                        var oCenter = other.GetFaceCenter();
                        if (fCenter != null)
                        {
                            if (oCenter != null)
                            {
                                var pointOnLine1 = fCenter.GetOnCurve(line);
                                var pointOnLine2 = fCenter.GetOnCurve( line);
                                var main_vector = pointOnLine1.GetVector(fCenter);
                                var comparer_vector = pointOnLine2.GetVector(oCenter);
                                // The plane passes through the edge midpoint, perpendicular to the
                                // edge. Both direction vectors are measured in it.
                                var centerPlane = point.GetPlane(lineDir);
                                var f1 = fCenter.GetOnPlane(centerPlane);
                                var f2 = oCenter.GetOnPlane(centerPlane);
                                // Lines 100000 units long run from each centre's projection along
                                // the face normal. Whether they meet decides between the minimum
                                // angle and the larger of the two one-way angles.
                                var line1 = f1.NewLine(fCenter + (f.GetNormal() * 100000));
                                var line2 = f2.NewLine(oCenter + (other.GetNormal() * 100000));
                                if (line1.GetIntersectionPoint(line2) != null)
                                {
                                    return main_vector.GetAngleOnPlane(comparer_vector, centerPlane, true);
                                }
                                else
                                {
                                    return new List<double>() { main_vector.GetAngleOnPlane(comparer_vector, centerPlane),
                            comparer_vector.GetAngleOnPlane(main_vector,centerPlane)}.Max();
                                }
                            }
                        }

                    }
                }
            }
            catch { }
            // Reached on any exception, a missing face centre, or a shared-edge count other than
            // one.
            return null;


        }

        /// <summary>
        /// Gets the connection edge between two connected faces.
        /// </summary>
        /// <param name="f">The face.</param>
        /// <param name="connectedFace">The connected face.</param>
        /// <returns>
        /// The connection edge between the two connected faces, or null if the faces are not connected.
        /// </returns>
        public static List<Edge> GetConnectionEdge(this Face f, Face connectedFace)
        {
            try
            {
                var fEdges = FaceUtils.GetEdges(f);
                var connectedFaceEdges = FaceUtils.GetEdges(connectedFace);
                // FindAll returns an empty list, not null, when no edges are shared. Null comes
                // only from an exception.
                return fEdges.FindAll(fe => connectedFaceEdges.Any(cfe => cfe.AreEqual(fe)));
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Gets the points of face eadges.
        /// </summary>
        /// <param name="f">The face.</param>
        public static List<XYZ> GetPointsOfFaceEadges(this Face f)
        {
            return FaceUtils.GetPointsOfFaceEadges(f);
        }

      

        /// <summary>
        /// Gets the axis of a cylindrical face.
        /// </summary>
        /// <param name="f">The cylindrical face.</param>
        public static Autodesk.Revit.DB.Line CylindricalFaceAxis(this CylindricalFace f)
        {
            return LineUtils.NewLineUnbound(f.Origin, f.Axis);
        }

        /// <summary>
        /// Gets the radius of a cylindrical face.
        /// </summary>
        /// <param name="f">The cylindrical face.</param>
        /// <returns>The radius of the cylindrical face.</returns>
        public static double CylindricalFaceRadius(this CylindricalFace f)
        {
            // get_Radius(0) is the radius vector of the first direction. Its length is the radius,
            // for example (0,3,0) gives 3.
            XYZ ep1 = f.get_Radius(0);
            return f.Origin.DistanceTo(f.Origin + ep1);
        }

        /// <summary>
        /// Gets the intersection curve of two faces.
        /// </summary>
        /// <param name="f">The face.</param>
        /// <param name="withFace">The face to intersect with.</param>
        public static Autodesk.Revit.DB.Curve GetIntersectionCurve(this Face f, Face withFace)
        {
            Autodesk.Revit.DB.Curve intersectionCurve = null;
            try
            {
                // Intersect runs only when some edge of either face hits the other face. Otherwise
                // the result stays null and the full face intersection is skipped.
                if (f.GetEdgesAsCurves().Any(fc => !CollectionUtils.IsNullOrEmptyIList((System.Collections.IList)IntersectionUtils.GetIntersections(fc, withFace)))
                   || withFace.GetEdgesAsCurves().Any(fc => !CollectionUtils.IsNullOrEmptyIList((System.Collections.IList)IntersectionUtils.GetIntersections(fc, f))))
                {
                    // The result code is discarded. When the faces do not intersect, the curve
                    // stays null.
                    f.Intersect(withFace, out intersectionCurve);
                }
            }
            catch { }

            return intersectionCurve;
        }



        /// <summary>
        /// Gets the Face object from a Reference object and a Document object.
        /// </summary>
        /// <param name="r">The Reference object.</param>
        /// <param name="doc">The Document object.</param>
        /// <returns>The Face object.</returns>
        public static Face GetFaceFromReference(this Reference r, Document doc)
        {
            Face face = null;
            try
            {
                // A reference that resolves to no element, or to geometry that is not a face,
                // gives null. So does any exception.
                var element = doc.GetElement(r);
                if (element != null)
                {
                    face = element?.GetGeometryObjectFromReference(r) as Face;
                }
            }
            catch (Exception)
            {
            }
            return face;
        }
    }
}
