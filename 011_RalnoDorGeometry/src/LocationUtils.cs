/*
 * Static helpers that read and change where Revit elements sit, through their Location object:
 * LocationPoint for point-based elements and LocationCurve for curve-based ones. Most methods
 * build on GetLocationCurveCurve or GetLocationPointPoint, then pass the result to CurveUtils or
 * VectorUtils for tests, vectors, middle points and lengths. Almost every method catches every
 * exception and returns null, false or 0 instead, so callers must check the result rather than
 * expect a throw. The setters change the model and need to run inside an open Revit transaction;
 * the readers do not.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion Namespaces

namespace RalnoDor.Geometry
{
    public static class LocationUtils
    {
        /// <summary>
        /// Gives the project position (shared coordinates) of a model point from the document's
        /// active project location; any exception from that call gives null.
        /// </summary>
        public static ProjectPosition GetProjectPositionForPoint(Document doc, XYZ point)
        {
            try
            {
                return doc.ActiveProjectLocation.GetProjectPosition(point);
            }
            catch
            { }
            return null;
        }

        public static Location GetLocation(Element element)
        {
            return element.Location;
        }

        /// <summary>
        /// Returns the element's LocationCurve, or null when it has no location or a location of
        /// another kind, because the "as" cast then yields null.
        /// </summary>
        public static LocationCurve GetLocationCurve(Element element)
        {
            if (element.Location != null)
            {
                if (element.Location is LocationCurve)
                {
                    return element.Location as LocationCurve;
                }
                else if (element.Location != null)
                {
                    return element.Location as LocationCurve;
                }
            }
            return null;
        }

        /// <summary>
        /// Return the curve of the element's LocationCurve.
        /// </summary>
        public static Curve GetLocationCurveCurve(this Element element)
        {
            // A null element, a location that is not a LocationCurve, or a curve that is missing
            // all give null. This is an extension method, and most other helpers here depend on
            // it.
            if (element != null)
            {
                if (element.Location as LocationCurve is LocationCurve locCurve)
                {
                    if (locCurve.Curve is Curve curv)
                    {
                        return curv;
                    }
                }
            }
            return null;
        }

        public static bool IsElementCurveBased(Element element)
        {
            return element?.Location is LocationCurve;
        }

        public static bool IsElementPointBased(Element element)
        {
            return element?.Location is LocationPoint;
        }

        public static bool IsElementLineBased(Element element)
        {
            // True only for a straight Line location; arcs and other curves are curve-based but
            // not line-based.
            return element?.Location is LocationCurve curve && curve.Curve is Line;
        }

        /// <summary>
        /// Získá hodnotu XYZ startovacího bodu umístění z elementu LocationCurve.
        /// </summary>
        public static XYZ GetLocationCurvesStartPoint(Element element)
        {
            // End index 0 is the start of the curve; a missing curve makes the null-conditional
            // give null.
            return GetLocationCurveCurve(element)?.GetEndPoint(0);
        }

        /// <summary>
        /// Return the ElementLocationPoint as a LocationPoint.
        /// </summary>
        public static LocationPoint GetLocationPoint(Element element)
        {
            try
            {
                var loct = element.Location;
                // A LocationCurve or any other non-point location gives null; a null element
                // throws inside the try and also gives null.
                return loct is LocationPoint ? loct as LocationPoint : null;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the ElementLocationPoint as a XYZ.
        /// </summary>
        public static XYZ GetLocationPointPoint(this Element element)
        {
            try
            {
                if (element != null)
                {
                    // Elements with no Location at all give null at once, before the TextNote
                    // fallback is tried.
                    if (element.Location == null)
                    {
                        return null;
                    }
                    else if (element.Location is LocationPoint)
                    {
                        return (element.Location as LocationPoint).Point;
                    }
                    else if (element is TextNote)
                    {
                        return (element as TextNote).Coord;
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the ElementLocationPoint as a XYZ in link document.
        /// </summary>
        public static XYZ GetLocationPointPoint(Element element, Instance linkedDocInstance)
        {
            // The point is read in the linked document's coordinates; the instance transform maps
            // it into the host model.
            var point = GetLocationPointPoint(element);
            try
            {
                // Without an instance the point is returned unchanged, and so it is when the
                // transform throws.
                if (point != null && linkedDocInstance != null)
                {
                    point = linkedDocInstance.GetTransform().OfPoint(point);
                }
            }
            catch (Exception) { }

            return point;
        }

        /// <summary>
        /// Return if the ElementCurvesLocation curves are collinear.
        ///  Return Bool.
        /// </summary>

        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2, ref XYZ commonPoint)
        {
            try
            {
                // Reset first so the caller never keeps a value from an earlier call; CurveUtils
                // may fill it with the point the two curves share.
                commonPoint = null;
                Curve c1 = GetLocationCurveCurve(element1);
                Curve c2 = GetLocationCurveCurve(element2);
                return CurveUtils.IsCollinearCurves(c1, c2, ref commonPoint);
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Return if the ElementCurvesLocation curves are collinear.
        /// </summary>
        public static bool IsCollinearLocationCurveCurves(Element element1, Element element2)
        {
            // Convenience overload for callers that need only the yes/no answer, not the common
            // point.
            XYZ commonPoint = null;
            return IsCollinearLocationCurveCurves(element1, element2, ref commonPoint);
        }

        /// <summary>
        /// return LeftPoint of locationLine of WallElement by its Orientation,or by the locationline PointOrientation.
        ///  0 for start point, 1 for end point.
        /// </summary>
        public static int GetLeftPointOfLocationLineOfCurtainWallByItsOrientation(Wall wall, ref XYZ leftPoint)
        {
            try
            {
                // If the location is not a curve this stays null and the CurveUtils calls below
                // get a null curve; any exception they throw makes the method return 0.
                Curve locLineCurve = null;
                if (wall.Location is LocationCurve)
                {
                    locLineCurve = (wall.Location as LocationCurve).Curve;
                }

                // from the middle point of location line look to the point 
                // with clock angle of 90 deg to get left point.
                var wallMiddlePoint = (CurveUtils.GetEndPoint(locLineCurve, 0) + CurveUtils.GetEndPoint(locLineCurve, 1)) / 2;
                // BasisZ × Orientation turns the wall's facing direction 90° about Z. Example:
                // Orientation (0,1,0) gives (-1,0,0), so -clockOrientation is (1,0,0).
                var clockOrientation = XYZ.BasisZ.CrossProduct(wall.Orientation);

                // Unit direction from the start point to the midpoint, which for a straight
                // location line is the line's own direction.
                var lookingVec = (wallMiddlePoint - CurveUtils.GetEndPoint(locLineCurve, 0)).Normalize();

                // In both Flipped states the result is the start point (0) when the line runs
                // along -clockOrientation and the end point (1) otherwise. Example: a wall from
                // (0,0,0) to (10,0,0) with Orientation (0,1,0) gives lookingVec (1,0,0), which
                // matches, so 0 and the start point.
                if (wall.Flipped == false)
                {
                    if (lookingVec.IsAlmostEqualTo(-clockOrientation))
                    {
                        leftPoint = CurveUtils.GetEndPoint(locLineCurve, 0);
                        return 0;
                    }
                    else
                    {
                        leftPoint = CurveUtils.GetEndPoint(locLineCurve, 1);
                        return 1;
                    }
                }
                else
                {
                    if (!lookingVec.IsAlmostEqualTo(-clockOrientation))
                    {
                        leftPoint = CurveUtils.GetEndPoint(locLineCurve, 1);
                        return 1;
                    }
                    else
                    {
                        leftPoint = CurveUtils.GetEndPoint(locLineCurve, 0);
                        return 0;
                    }
                }
            }
            catch
            {
                // On failure leftPoint is left as the caller passed it, yet 0 is still returned,
                // so 0 alone does not prove leftPoint was set.
                return 0;
            }
        }

        /// <summary>
        /// Return the ElementCurvesLocation curve as a Line.
        /// </summary>
        public static Line GetLocationCurveLine(Element element)
        {
            try
            {
                Curve crvLine = GetLocationCurveCurve(element);
                // Arcs and other non-line curves give null, not an exception.
                if (crvLine != null && crvLine is Line)
                {
                    return crvLine as Line;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Return the ElementCurvesLocation curve as a LineAsCopy clone.
        /// </summary>
        public static Line GetLocationCurveLineAsCopy(Element element)
        {
            try
            {
                Curve crvLine = GetLocationCurveCurve(element);
                if (crvLine != null && crvLine is Line)
                {
                    // Clone gives a separate Line, so the caller can change it without changing
                    // the element's own location curve.
                    return crvLine.Clone() as Line;
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Return the ElementCurvesLocation curve as a CurveAsCopy clone.
        /// </summary>
        public static Curve GetLocationCurveCurveAsCopy(Element element)
        {
            try
            {
                // A missing curve makes Clone throw on null; that exception is caught and null is
                // returned.
                return GetLocationCurveCurve(element).Clone();
            }
            catch
            {
            }

            return null;
        }

        public static bool SetLocationCurveCurve(Element element, Curve curve)
        {
            try
            {
                // A null element or curve, or an element that is not curve-based, returns false
                // with no change to the model.
                if (element != null && curve != null)
                {
                    if (element.Location is LocationCurve elemLoc)
                    {
                        // Setting the Curve moves the element in the model; Revit needs an open
                        // transaction for this, and without one the exception is swallowed and
                        // false is returned.
                        elemLoc.Curve = curve;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static bool SetLocationCurveCurveIfCurvesDiffers(Element element, Curve curve)
        {
            // Curves that match within this tolerance count as equal, so the element is not
            // rewritten.
            const double tolerance = 1.0E-4;
            try
            {
                if (element != null && curve != null)
                {
                    if (element.Location is LocationCurve elemLoc)
                    {
                        // true means the curve was replaced; false covers equal curves, invalid
                        // input and failures alike, so the caller cannot tell them apart.
                        if (CurveUtils.IsCurvesEqual(elemLoc.Curve, curve, tolerance) == false)
                        {
                            elemLoc.Curve = curve;
                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        public static bool IsLocationCurveEqualToCurve(Element element, Curve curve)
        {
            const double tolerance = 1.0E-4;
            try
            {
                if (element != null && curve != null)
                {
                    if (element.Location is LocationCurve elemLoc)
                    {
                        // Uses the same tolerance as SetLocationCurveCurveIfCurvesDiffers, so both
                        // treat the same pairs of curves as equal.
                        return CurveUtils.IsCurvesEqual(elemLoc.Curve, curve, tolerance);
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Return the ElementLocationCurve Points tessellated as ListOfPoints.
        /// </summary>
        public static List<XYZ> GetPointsTessellatedOfLocationLine(Element element)
        {
            try
            {
                var crvLoc = GetLocationCurveCurve(element);
                if (crvLoc == null)
                {
                    return null;
                }
                // Tessellate gives points along the curve in order from start to end; a straight
                // line gives only its two end points.
                return crvLoc.Tessellate().ToList();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the ElementLocationLine Vector.
        /// </summary>
        public static XYZ GetVectorOfElementLocationLine(Element element)
        {
            try
            {
                // A null curve is passed to VectorUtils as it is; any exception there gives null.
                return VectorUtils.GetVectorOfCurve(GetLocationCurveCurve(element));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the ElementLocationCurve Vector.
        /// </summary>
        public static XYZ GetVectorOfElementLocationCurve(this Element element)
        {
            try
            {
                var curve = GetLocationCurveCurve(element);
                // For an arc a chord-like vector is not useful, so the tangent at end 0 (the
                // start) is used instead.
                if (curve is Arc curveArc)
                {
                    return CurveUtils.GetArcTangetVectorAtEnd(curveArc, 0);
                }
                return VectorUtils.GetVectorOfCurve(curve);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the Middle point of element Location line point.
        /// </summary>
        public static XYZ GetMiddlePointOfElementLocationCurve(Element el)
        {
            try
            {
                return CurveUtils.GetMiddlePointOfCurve(GetLocationCurveCurve(el));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Return the Middle point of element.
        /// </summary>
        public static XYZ GelLocationMiddlePoint(this Element element)
        {
            try
            {
                if (element != null && element.Location != null)
                {
                    // The branch is picked by location type: point-based gives the point itself,
                    // curve-based gives the curve's middle point.
                    if (element.Location is LocationPoint)
                    {
                        return GetLocationPointPoint(element);
                    }
                    else if (element.Location is LocationCurve)
                    {
                        return GetMiddlePointOfElementLocationCurve(element);
                    }
                    else if (element is Rebar)
                    {
                        return CurveUtils.GetMiddlePointOfCurve((element as Rebar).GetCenterlineCurves(false, false, false, MultiplanarOption.IncludeOnlyPlanarCurves, 0).FirstOrDefault());
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Vrátí křivku Element jako nekonečnou přímku.
        /// </summary>
        public static Line GetLocationCurveCurveAsLineUnbound(Element element)
        {
            try
            {
                // Only a straight Line location qualifies; arcs and other curves give null.
                if (GetLocationCurveCurve(element) as Line is Line lineLoc)
                {
                    // The line is cloned before MakeUnbound so the element's own location curve
                    // stays bounded.
                    var line = (lineLoc.Clone() as Line);
                    line.MakeUnbound();
                    return line;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Vrátí křivku Element typu Grid jako křivku.
        /// </summary>
        public static Curve GetGridCurve(Element element)
        {
            try
            {
                // Reads the Grid's own Curve property, not its Location, so it works for grids
                // only; any other element gives null.
                if (element is Grid gr)
                {
                    if (gr.Curve != null)
                    {
                        return gr.Curve;
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// return true if the locationLine of the element are of equal length.
        /// </summary>
        public static bool IsLocationCurvesOfEqualLength(Element first, Element second)
        {
            // No try block here: missing curves are passed to CurveUtils as null, and any
            // exception thrown there reaches the caller.
            Curve curve1 = GetLocationCurveCurve(first);
            Curve curve2 = GetLocationCurveCurve(second);
            return CurveUtils.IsLengthOfCurvesEqual(curve1, curve2);
        }
    }
}
