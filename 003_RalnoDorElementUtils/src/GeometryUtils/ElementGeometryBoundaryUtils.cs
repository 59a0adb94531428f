/*
 * Finds extreme points, boundary curves and point sets of Revit element geometry. It gathers edge
 * curves, and optionally mesh vertices, into point lists, orders them with direction comparers,
 * and takes the first or last entry. The element overloads collect points and hand them to the
 * list-based overloads. Many methods catch every exception and leave null or empty results instead
 * of throwing. Several sort the list they are given in place, so the caller's list is reordered.
 */
using RalnoDor.Geometry;
using RalnoDor.Geometry.Comparers;
using RalnoDor.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.ElementUtils.GeometryUtils
{
    public static class ElementGeometryBoundaryUtils
    {
        /// <summary>
        /// Only the four endpoints of the first and last curve after the curve sort are candidates;
        /// these are reordered with the point comparer and the first is returned. An element
        /// without edges makes First throw, which is swallowed and gives null.
        /// </summary>
        public static XYZ GetMostDistantPointOfElement(Element element, XYZ vector)
        {
            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                CurveByDirectionComparer comparer = new CurveByDirectionComparer(vector);
                edgeCurves.Sort(comparer);

                List<XYZ> points2 = new List<XYZ>() { CurveUtils.GetEndPoint(edgeCurves.First(), 0), CurveUtils.GetEndPoint(edgeCurves.First(), 1), CurveUtils.GetEndPoint(edgeCurves.Last(), 0), CurveUtils.GetEndPoint(edgeCurves.Last(), 1) };

                XYZ_ByDirectionComparer pointComparer = new XYZ_ByDirectionComparer(vector);

                points2.Sort(pointComparer);

                return points2.First();
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Outputs stay null when the element has no edges or anything throws; otherwise the work
        /// is delegated to GetMostDistantPointsOfCurves.
        /// </summary>
        public static void GetMostDistantPointsOfElement(Element element, XYZ vector, out XYZ firstPoint, out XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;

            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                if (!edgeCurves.IsNullOrEmptyIList())
                {
                    GetMostDistantPointsOfCurves(element.Document, edgeCurves, vector, ref firstPoint, ref lastPoint);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts the caller's edgeCurves in place. Candidates are again only the endpoints of the
        /// first and last curve. firstPoint is what the vector comparer puts first; lastPoint is
        /// what the comparer for the negated vector puts first, so both come from the same four
        /// candidates. An empty list throws in First, which is caught, leaving both outputs null.
        /// </summary>
        public static void GetMostDistantPointsOfCurves(Document doc, List<Curve> edgeCurves, XYZ vector, ref XYZ firstPoint, ref XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;

            try
            {
                CurveByDirectionComparer comparer = new CurveByDirectionComparer(vector);
                edgeCurves.Sort(comparer);

                List<XYZ> points = new List<XYZ>() { CurveUtils.GetEndPoint(edgeCurves.First(), 0), CurveUtils.GetEndPoint(edgeCurves.First(), 1), CurveUtils.GetEndPoint(edgeCurves.Last(), 0), CurveUtils.GetEndPoint(edgeCurves.Last(), 1) };

                XYZ_ByDirectionComparer pointComparer = new XYZ_ByDirectionComparer(vector);

                points.Sort(pointComparer);
                firstPoint = points.First();

                pointComparer = new XYZ_ByDirectionComparer(vector.Negate());

                points.Sort(pointComparer);
                lastPoint = points.First();
            }
            catch
            {
            }
        }

        /// <summary>
        /// There is no exception handling here: if GetDistinctPoints yields no points, First throws
        /// to the caller. lastPoint is the last entry of the same ordering rather than the result
        /// of a negated comparer.
        /// </summary>
        public static void GetMostDistantPointsInDirection(List<XYZ> points, XYZ direction, ref XYZ firstPoint, ref XYZ lastPoint)
        {
            List<XYZ> points2 = points.GetDistinctPoints();

            XYZ_ByDirectionComparer pointComparer = new XYZ_ByDirectionComparer(direction);
            points2.Sort(pointComparer);

            firstPoint = points2.First();
            lastPoint = points2.LastOrDefault();
        }

        /// <summary>
        /// Unlike the single-vector overload, every endpoint of every edge is a candidate, so
        /// shared vertices appear several times. Only mainVector is negated for lastPoint;
        /// secondaryVector and thirdVector keep their sign, so their part in the ordering is the
        /// same for both ends.
        /// </summary>
        public static void GetMostDistantPointsOfElement(Element element, XYZ mainVector, XYZ secondaryVector, XYZ thirdVector, out XYZ firstPoint, out XYZ lastPoint)
        {
            firstPoint = null;
            lastPoint = null;

            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();
                XYZ_ByTripleDirectionComparer comparer = new XYZ_ByTripleDirectionComparer(mainVector, secondaryVector, thirdVector);

                List<XYZ> points = new List<XYZ>();
                edgeCurves.ForEach(x =>
                {
                    points.Add(CurveUtils.GetEndPoint(x, 0));
                    points.Add(CurveUtils.GetEndPoint(x, 1));
                });

                points.Sort(comparer);
                firstPoint = points.First();

                comparer = new XYZ_ByTripleDirectionComparer(mainVector.Negate(), secondaryVector, thirdVector);
                points.Sort(comparer);
                lastPoint = points.First();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collects every edge endpoint, duplicates included, and passes them on; an element
        /// without edges makes the callee throw before assigning anything, so all four outputs stay
        /// null.
        /// </summary>
        public static void GetMostDistantPointsOfElement
         (Element element, XYZ leftVector, XYZ frontVector, XYZ topVector,
         out XYZ bottomLeft, out XYZ bottomRight, out XYZ topLeft, out XYZ topRight)
        {
            bottomLeft = null;
            bottomRight = null;
            topLeft = null;
            topRight = null;

            try
            {
                List<Curve> edgeCurves = element.GetEdgesAsCurves();

                List<XYZ> points = new List<XYZ>();
                edgeCurves.ForEach(x =>
                {
                    points.Add(CurveUtils.GetEndPoint(x, 0));
                    points.Add(CurveUtils.GetEndPoint(x, 1));
                });

                GetMostDistantPoints(points, leftVector, frontVector, topVector,
                    out bottomLeft, out bottomRight, out topLeft, out topRight);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sorts the caller's list in place four times and takes the first entry each time. The
        /// four corners use the four sign combinations of leftVector and topVector; frontVector is
        /// never negated. An empty list throws at the first First call, with no catch here.
        /// </summary>
        public static void GetMostDistantPoints
         (List<XYZ> points, XYZ leftVector, XYZ frontVector, XYZ topVector,
         out XYZ bottomLeft, out XYZ bottomRight, out XYZ topLeft, out XYZ topRight)
        {
            XYZ_ByTripleDirectionComparer comparer = new XYZ_ByTripleDirectionComparer(leftVector, frontVector, topVector);
            points.Sort(comparer);
            bottomLeft = points.First();

            comparer = new XYZ_ByTripleDirectionComparer(leftVector.Negate(), frontVector, topVector);
            points.Sort(comparer);
            bottomRight = points.First();

            comparer = new XYZ_ByTripleDirectionComparer(leftVector, frontVector, topVector.Negate());
            points.Sort(comparer);
            topLeft = points.First();

            comparer = new XYZ_ByTripleDirectionComparer(leftVector.Negate(), frontVector, topVector.Negate());
            points.Sort(comparer);
            topRight = points.First();
        }

        /// <summary>
        /// Learns which elements depend on elem by deleting it in a SubTransaction and rolling
        /// back, which requires an open Transaction on the document. Only ModelLine elements among
        /// the deleted ids contribute curves; anything that throws yields an empty list.
        /// </summary>
        public static List<Curve> GetBoundaryCurvesByDeletingElement(Element elem)
        {
            List<Curve> boundaryCurves = new List<Curve>();

            try
            {
                ICollection<ElementId> deleteList = null;
                using (SubTransaction st = new SubTransaction(elem.Document))
                {
                    st.Start();
                    deleteList = elem.Document.DeleteElement(elem.Id);
                    // Rolling back restores elem and everything deleted with it, so the ids in
                    // deleteList resolve to live elements below.
                    st.RollBack();
                }

                if (deleteList != null && deleteList.Count > 0)
                {
                    foreach (ElementId delId in deleteList)
                    {
                        try
                        {
                            Element delElem = CollectorUtils.GetElement(elem.Document, delId);

                            if (delElem != null && delElem is ModelLine)
                            {
                                boundaryCurves.Add((delElem as ModelLine).GeometryCurve);
                            }
                        }
                        catch
                        {
                        }
                    }

                    if (!boundaryCurves.IsNullOrEmptyIList())
                    {
                        // Drops each curve for which GetConnectedCurvesOnEndsOfCurve, with
                        // tolerance 0.0001, returns null or empty.
                        boundaryCurves.RemoveAll(x => boundaryCurves.GetConnectedCurvesOnEndsOfCurve(x, 0.0001).IsNullOrEmptyIList());
                    }
                }
            }
            catch
            {
            }

            return boundaryCurves;
        }

        /// <summary>
        /// Calls the Element overload with extractHiddenSolid left false; null is returned if that
        /// throws.
        /// </summary>
        public static XYZ GetFirstPointByDirection(List<FamilyInstance> elements, XYZ dir)
        {
            try
            {
                return ElementGeometryBoundaryUtils.GetFirstPointByDirection(elements.Cast<Element>().ToList(), dir);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Edge points of all elements are pooled, made distinct, ordered by the dir comparer, and
        /// the first is returned. With extractHiddenSolid set, an element whose default geometry
        /// has no edges is read again with IncludeNonVisibleObjects. A null or empty list, or no
        /// points at all, gives null.
        /// </summary>
        public static XYZ GetFirstPointByDirection(List<Element> elements, XYZ dir, bool extractHiddenSolid = false)
        {
            if (!elements.IsNullOrEmptyIList())
            {
                List<XYZ> pts = new List<XYZ>();

                foreach (Element elem in elements)
                {
                    List<Curve> edgeCurves = elem.GetEdgesAsCurves();

                    if (extractHiddenSolid && edgeCurves.IsNullOrEmptyIList())
                    {
                        Options opt = new Options();
                        opt.IncludeNonVisibleObjects = true;
                        edgeCurves = elem.GetEdgesAsCurves(opt);
                    }

                    if (!edgeCurves.IsNullOrEmptyIList())
                    {
                        List<XYZ> tempGeo = edgeCurves.GetPointsOfCurves(true);
                        if (!tempGeo.IsNullOrEmptyIList())
                        {
                            pts.AddRange(tempGeo);
                        }
                    }
                }

                if (!pts.IsNullOrEmptyIList())
                {
                    pts = pts.GetDistinctPoints();

                    XYZ_ByDirectionComparer comparer = new XYZ_ByDirectionComparer(dir);
                    pts.Sort(comparer);

                    return pts.First();
                }
            }

            return null;
        }

        /// <summary>
        /// Writes through out arguments straight into the fields of a new MostDistantPointsInView;
        /// on failure those fields stay null.
        /// </summary>
        public static MostDistantPointsInView GetFourMostDistantPointsDirections<T>(List<T> elements, XYZ bottomToTop, XYZ leftToRight) where T : Element
        {
            MostDistantPointsInView view = new MostDistantPointsInView();
            ElementGeometryBoundaryUtils.GetFourMostDistantPointsDirections(elements, bottomToTop, leftToRight,
                out view.Left, out view.Right, out view.Bottom, out view.Top);
            return view;
        }

        /// <summary>
        /// Left and right are the first and last points under the leftToRight comparer; bottom and
        /// top are the first and last under the bottomToTop comparer, all from one pool of distinct
        /// edge points. The parameter order bottomToTop, leftToRight is the reverse of the
        /// list-based GetMostDistantPoints.
        /// </summary>
        public static void GetFourMostDistantPointsDirections<T>(List<T> elements, XYZ bottomToTop, XYZ leftToRight,
            out XYZ left, out XYZ right, out XYZ bottom, out XYZ top) where T : Element
        {
            left = null;
            right = null;
            bottom = null;
            top = null;

            try
            {
                if (!elements.IsNullOrEmptyIList())
                {
                    List<XYZ> pts = new List<XYZ>();

                    foreach (T elem in elements)
                    {
                        List<Curve> edgeCurves = elem.GetEdgesAsCurves();

                        if (!edgeCurves.IsNullOrEmptyIList())
                        {
                            List<XYZ> tempGeo = edgeCurves.GetPointsOfCurves(true);
                            if (!tempGeo.IsNullOrEmptyIList())
                            {
                                pts.AddRange(tempGeo);
                            }
                        }
                    }

                    if (!pts.IsNullOrEmptyIList())
                    {
                        pts = pts.GetDistinctPoints();

                        XYZ_ByDirectionComparer comparer = new XYZ_ByDirectionComparer(leftToRight);
                        pts.Sort(comparer);

                        left = pts.First();
                        right = pts.LastOrDefault();

                        comparer = new XYZ_ByDirectionComparer(bottomToTop);
                        pts.Sort(comparer);
                        bottom = pts.First();
                        top = pts.LastOrDefault();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same first/last scheme on given points, with leftToRight before bottomToTop and no
        /// exception handling, so an empty result from GetDistinctPoints makes First throw.
        /// </summary>
        public static MostDistantPointsInView GetMostDistantPoints(List<XYZ> points, XYZ leftToRight, XYZ bottomToTop)
        {
            MostDistantPointsInView res = new MostDistantPointsInView();

            points = points.GetDistinctPoints();

            XYZ_ByDirectionComparer comparer = new XYZ_ByDirectionComparer(leftToRight);
            points.Sort(comparer);

            res.Left = points.First();
            res.Right = points.LastOrDefault();

            comparer = new XYZ_ByDirectionComparer(bottomToTop);
            points.Sort(comparer);
            res.Bottom = points.First();
            res.Top = points.LastOrDefault();

            return res;
        }

        /// <summary>
        /// A null list yields an empty list; points of different elements are concatenated without
        /// being merged here.
        /// </summary>
        public static List<XYZ> GetAllPointsInGeometry<T>(List<T> elements) where T : Element
        {
            List<XYZ> points = new List<XYZ>();
            if (elements != null)
            {
                foreach (T elem in elements)
                {
                    points.AddRange(GetAllPointsInGeometry(elem));
                }
            }
            return points;
        }

        public static List<XYZ> GetAllPointsInGeometry(Element element)
        {
            List<XYZ> points = new List<XYZ>();

            if (element != null)
            {
                points = element.GetEdgesAsCurves().GetPointsOfCurves(false);
            }

            return points;
        }

        public static List<XYZ> GetAllPointsInGeometryIncludeMesh(Element element)
        {
            List<XYZ> points = new List<XYZ>();

            if (element != null)
            {
                points = element.GetEdgesAsCurves().GetPointsOfCurves(false);
                // Each mesh vertex is passed through Item1.OfPoint, the transform paired with its
                // mesh, and appended after the edge points.
                points.AddRange(element.GetMeshAndTransforms().SelectMany(mt => mt.Item2.Vertices.Select(p => mt.Item1.OfPoint(p))));
            }

            return points;
        }

        public static List<XYZ> GetAllPointsInGeometry(Face face)
        {
            List<XYZ> points = new List<XYZ>();

            if (face != null)
            {
                points = face.GetEdgesAsCurves().GetPointsOfCurves(false);
            }

            return points;
        }

        /// <summary>
        /// Returns 0 when either end point is missing, including for elements without edges,
        /// because the called overload swallows failures. Otherwise the points come from the
        /// endpoints of the first and last sorted curves, and PointUtils.GetDistance receives
        /// direction as well.
        /// </summary>
        public static double GetElementDimensionFromGeometry(Element element, XYZ direction)
        {
            XYZ firstPoint = null;
            XYZ lastPoint = null;

            ElementGeometryBoundaryUtils.GetMostDistantPointsOfElement(element, direction,
                out firstPoint, out lastPoint);

            if (firstPoint != null && lastPoint != null)
            {
                return PointUtils.GetDistance(firstPoint, lastPoint, direction);
            }

            return 0;
        }
    }

    /// <summary>
    /// Holds four extreme points, each null until set; public fields rather than properties let
    /// them be passed as out arguments.
    /// </summary>
    public class MostDistantPointsInView
    {
        public XYZ Bottom = null;
        public XYZ Top = null;
        public XYZ Left = null;
        public XYZ Right = null;

        public MostDistantPointsInView()
        {
        }
    }
}
