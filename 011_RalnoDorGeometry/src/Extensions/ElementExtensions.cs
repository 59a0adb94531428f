using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Extension methods for the Autodesk.Revit.DB.Element class.
/// </summary>
namespace RalnoDor.Geometry.Extensions
{
    /// <summary>
    /// Extension methods that read and move element locations and split an element's faces into
    /// outer and inner ones.
    /// </summary>
    public static class ElementExtensions
    {


        /// <summary>
        /// 
        /// Gets the location curve of a Revit element.
        /// 
        /// Null if the element location is empty or not a location curve.
        /// </summary>
        /// <param name="element">Revit element</param>
        /// <returns>Autodesk.Revit.DB.Curve</returns>

        public static Autodesk.Revit.DB.Curve GetLocationCurve(this Element element)
        {
            // A point-based element or one with no location does not match the pattern, so it
            // returns null instead of throwing.
            if (element.Location is LocationCurve locationCurve)
            {
                return locationCurve.Curve;
            }
            else
            {
                return null;
            }
        }



        /// <summary>
        /// 
        /// Gets the location point of a 
        /// 
        /// Revit element.
        /// 
        /// Returns null if the element location is empty or not of the required type.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.XYZ GetLocationPoint(this Element element)
        {
            if (element.Location is LocationPoint locationPoint)
            {
                return locationPoint.Point;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Sets the location point for an element.
        /// </summary>
        /// <param name="element">The element to set the location for.</param>
        /// <param name="lp">The new location point.</param>
        /// <returns>True if the location was set successfully, false otherwise.</returns>
        public static bool SetLocationPoint(this Element element, XYZ lp)
        {
            // The 'as' cast leaves lpoint null for line-based or unlocated elements, so those
            // return false without touching the model.
            var lpoint = element.Location as LocationPoint;
            try
            {
                if (lpoint != null)
                {
                    // Assigning Point moves the element. Any exception the API raises here, for
                    // example outside a transaction, is caught and reported as false.
                    lpoint.Point = lp;
                    return true;
                }

            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Gets the outside faces of an element. The view is used for stacked walls.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="view">The view.</param>
        /// <returns>
        /// A list of faces that are on the outside of the element
        /// </returns>
        public static IList<FaceAndTransfom> OutsideFaces(this Element element, View view)
        {
            IList<FaceAndTransfom> internalFaces;
            return OutsideFaces(element, out internalFaces, view);
        }
      
        /// <summary>
        /// Gets the faces that are potentially outside of the given element. It also returns
        /// the faces that are considered 'inside' of the element as an out parameter.
        /// </summary>
        /// <param name="element">The element that the faces are being retrieved from.</param>
        /// <param name="insideFaces">An out parameter that will be set to a list of faces
        /// that are considered 'inside' of the element, i.e. faces whose outer loop shares
        /// a line with an inner loop of the element's faces.</param>
        /// <param name="view">The view used for stacked walls.</param>
        /// <returns>A list of faces that are potentially outside of the element.</returns>
        public static IList<FaceAndTransfom> OutsideFaces(this Element element, out IList<FaceAndTransfom> insideFaces, View view)
        {

            // Fine detail level with references computed, so the returned faces can be used as
            // references later.
            var options = new Options()
            {
                ComputeReferences = true,
                DetailLevel = ViewDetailLevel.Fine
            };
            // Stacked walls use default detail and the given view instead. A null element or
            // category compares unequal and keeps the fine options.
            if (element?.Category?.Id?.IntegerValue == (int)BuiltInCategory.OST_StackedWalls)
            {
                options = new Options()
                {
                    ComputeReferences = true,                   
                    View = view,
                };                
            }


            var faces = FaceUtils.GetFacesAll(element, options, true);



            // Lines from the inner loops of every face, compared ignoring direction, so an edge
            // that two faces run in opposite directions still matches.
            HashSet<Line> innerCurves = GetInnerCurveLoops(faces.Select(f => f.Face));

            var outFaces = new List<FaceAndTransfom>();
            insideFaces = new List<FaceAndTransfom>();
            foreach (var elementFace in faces)
            {
                // The normal at UV zero is the winding reference: a closed loop that is
                // counterclockwise about it is taken as the face's outer loop.
                XYZ normal = elementFace.Face.ComputeNormal(UV.Zero);
                IList<CurveLoop> loops = elementFace.Face.GetEdgesAsCurveLoops();
                bool face_is_outside = false;
                foreach (CurveLoop loop in loops)
                {
                    try
                    {
                        // Only the outer loop is tested. The face goes to insideFaces when any
                        // straight edge of that loop also lies on some face's inner loop. Curved
                        // edges never match.
                        if (!loop.IsOpen() && loop.IsCounterclockwise(normal))
                        {
                            face_is_outside = loop.Where(c => c is Line).Any(c => innerCurves.Contains(c as Line));
                            if (face_is_outside)
                            {
                                insideFaces.Add(elementFace);
                                // One shared line is enough, so the remaining loops are skipped.
                                break;

                            }
                        }
                    }
                    catch { }

                }
                // Element is set on every face, inside or outside, so callers of either list can
                // trace the face back.
                elementFace.Element = element;
                if (!face_is_outside)
                {
                    outFaces.Add(elementFace);
                }

            }
            return outFaces;
        }
    

        /// <summary>
        /// Gets a HashSet of Line objects that represent the inner curves of the given faces.
        /// </summary>
        /// <param name="faces">A list of Face objects.</param>
        /// <returns>A HashSet of Line objects that represent the inner curves of the given faces.</returns>
        private static HashSet<Line> GetInnerCurveLoops(IEnumerable<Face> faces)
        {
            // The set uses a direction-ignoring comparer, so a line and its reverse count as one
            // entry.
            var edgeLoops = new HashSet<Line>(new Comparers.IgnoreDirectionLineEqualityComparer());
            foreach (Face face in faces)
            {
                var normal = face.ComputeNormal(UV.Zero);
                var loops = face.GetEdgesAsCurveLoops();
                foreach (CurveLoop loop in loops)
                {
                    try
                    {
                        // Closed loops that are not counterclockwise about the normal are treated
                        // as holes. A loop that throws is skipped.
                        if (!loop.IsOpen() && !loop.IsCounterclockwise(normal))
                        {
                            foreach (var l in loop.Where(c => c is Line))
                            {
                                edgeLoops.Add(l as Line);

                            }
                        }
                    }
                    catch { }

                }

            }

            return edgeLoops;

        }
    }
}
