/*
 * Static helpers for Revit floors: they read a floor's thickness, normal, origin, span direction
 * and boundary, pick floors and faces from the host model or a linked model, create floors and
 * slabs, and set cantilever and shared parameter values. GetFloorNormal, GetFloorOrigin and
 * GetFloorSpanDirection all call GetFloorFace, so an edited slab shape switches each of them to
 * the bottom face. The two public static flags change how the span direction is computed for every
 * caller in the process. Most methods catch every exception and return null, zero, identity or an
 * empty value instead, so callers must check results. The cantilever helpers temporarily delete
 * the floor inside a rolled-back sub-transaction, so they need an open transaction on the
 * document.
 */
using Ac.Mui;
using RalnoDor.CollectionExtensions;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Comparers;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.ElementUtils
{
    public class FloorUtils
    {
        /// <summary>
        /// Process-wide switch read only by GetFloorSpanDirection; when true, a hosted family
        /// instance of family "Roof Span Direction" replaces the angle-based direction with the
        /// direction of its location curve.
        /// </summary>
        public static bool SearchForHostedLineBasedSpanDirectionElement = false;

        /// <summary>
        /// Process-wide switch read only by GetFloorSpanDirection; when true, the final span
        /// direction is turned a quarter turn clockwise about the floor normal.
        /// </summary>
        public static bool RotateRoofSpanDirection90DegreeClockwise = false;

        /// <summary>
        /// Calculates the floor thickness by counting the composite layer width, not the floor shape.
        /// </summary>
        /// <param name="floor"></param>
        /// <returns>FloorThickness</returns>
        public static double GetFloorThickness(Autodesk.Revit.DB.Floor floor)
        {
            // Uses the type's layers only, so slab shape edits or sloped geometry never change the
            // result.
            return GetFloorThickness(floor.FloorType);
        }

        /// <summary>
        /// Sums the widths of the type's compound structure layers; for example, layers of 0.05,
        /// 0.5 and 0.05 give 0.6, and a null type or a type with no layers gives 0.
        /// </summary>
        public static double GetFloorThickness(Autodesk.Revit.DB.FloorType floor)
        {
            double thickness = 0;
            if (floor != null)
            {
                foreach (CompoundStructureLayer layer in CompoundStructureLayerUtils.GetCompoundStructureLayers(floor))
                {
                    thickness += layer.Width;
                }
            }
            return thickness;
        }

        /// <summary>
        /// Floor Normal by default is upward but if Floor is in Edit mode and any change above is there like shape then it will be downward.
        /// faceFloor default is top and in cases like Edit mode is bottom.
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public static XYZ GetFloorNormal(Autodesk.Revit.DB.Floor floor)
        {
            try
            {
                // The face choice here and inside GetFloorOrigin comes from the same GetFloorFace
                // call, so the origin and the normal always refer to the same face.
                FloorFace faceOption = GetFloorFace(floor);
                XYZ floorOrigin = GetFloorOrigin(floor);
                XYZ normal = floor.GetNormalAtVerticalProjectionPoint(floorOrigin, faceOption);
                if (faceOption == FloorFace.Bottom)
                {
                    // The bottom face normal points down out of the slab; negating it makes both
                    // cases report the same upward sense.
                    normal = normal.Negate();
                }

                // Near-zero components are dropped and the vector is normalized, so exact
                // comparisons such as against XYZ.BasisZ behave as expected.
                return RoundOffMicroValues(normal);
            }
            catch { }

            // Any failure, such as no projection point on the face, ends here; callers get a zero
            // vector rather than an exception.
            return XYZ.Zero;
        }

        public static Autodesk.Revit.DB.FloorFace GetFloorFace(Autodesk.Revit.DB.Floor floor)
        {
            // The bottom face is chosen only when the slab shape editor is enabled and the shared
            // HostObjectUtilities flag allows the bottom face in vector calculations.
            if (IsFloorSlabShapeEdited(floor))
            {
                return FloorFace.Bottom;
            }
            return FloorFace.Top;
        }

        public static bool IsFloorSlabShapeEdited(Autodesk.Revit.DB.Floor floor)
        {
            try
            {
                // All three conditions must hold; an exception while reading the editor counts as
                // not edited.
                if (floor.SlabShapeEditor != null && floor.SlabShapeEditor.IsEnabled && HostObjectUtilities.Is_BottomFaceAllowedInVectorCalculations)
                {
                    return true;
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Floor Origin by default is inside floor so in that case we negate the normal and scale
        /// to floor thickness so that it is always on outer face.
        /// faceFloor default is top and in cases like Edit mode is bottom.
        /// </summary>
        /// <param name="floor"></param>
        /// <returns></returns>
        public static XYZ GetFloorOrigin(Autodesk.Revit.DB.Floor floor)
        {
            // Tries up to three seed points in order: the world origin, the bounding box centre,
            // then any point on the chosen face, stopping at the first that projects onto the
            // floor.
            FloorFace faceOption = GetFloorFace(floor);
            XYZ origin = XYZ.Zero;
            XYZ floorOrigin = floor.GetVerticalProjectionPoint(origin, faceOption);
            if (floorOrigin == null)
            {
                BoundingBoxXYZ boundingBox = floor.get_BoundingBox(null);
                // The centre of the model bounding box lies inside the floor's plan extent for
                // most convex outlines, so it is the second guess after the origin.
                origin = (boundingBox.Min + boundingBox.Max) / 2;
                floorOrigin = floor.GetVerticalProjectionPoint(origin, faceOption);

                if (floorOrigin == null)
                {
                    // Last fallback for outlines whose bounding box centre falls in a hole or
                    // outside an L-shaped or similar footprint.
                    origin = GetAnyPointOnFloorFace(floor, faceOption);

                    if (origin != null)
                    {
                        floorOrigin = floor.GetVerticalProjectionPoint(origin, faceOption);
                    }
                }
            }

            if (faceOption == FloorFace.Bottom)
            {
                // Moves the bottom-face point by the type thickness against the bottom normal, so
                // the returned origin is on the top side like the unedited case; for a thickness
                // of 0.6 and a bottom normal of (0,0,-1) the point rises by 0.6.
                floorOrigin += floor.GetNormalAtVerticalProjectionPoint(floorOrigin, faceOption).Negate()
                    * GetFloorThickness(floor);
            }
            return floorOrigin;
        }

        private static XYZ GetAnyPointOnFloorFace(Autodesk.Revit.DB.Floor floor, FloorFace floorFace)
        {
            try
            {
                Reference faceReference = null;
                if (floorFace == FloorFace.Top)
                {
                    // Only the first reference is used; a floor with several top or bottom faces
                    // gives whichever the API lists first.
                    faceReference = HostObjectUtils.GetTopFaces(floor).FirstOrDefault();
                }
                else
                {
                    faceReference = HostObjectUtils.GetBottomFaces(floor).FirstOrDefault();
                }

                if (faceReference != null)
                {
                    // Returns null when the reference does not resolve to a Face, and also when
                    // any call in this block throws.
                    if ((floor.GetGeometryObjectFromReference(faceReference) as Face) is Face face)
                    {
                        return FaceUtils.GetAnyPointOnFace(face);
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Round off to 6 deciman digit since API returns very close value (-4.89659375235322E-16)
        /// due to floating point error. These values digits are very small that I used as it is.
        /// One option to work around this issue is to use XYZ.AlmostEqual instead of ==
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static XYZ RoundOffMicroValues(XYZ p)
        {
            // Each component below 0.000001 in absolute value becomes 0 before normalizing; for
            // example (-4.89659375235322E-16, 0, 1) becomes (0, 0, 1).
            return new XYZ(RoundOffMicroDouble(p.X), RoundOffMicroDouble(p.Y), RoundOffMicroDouble(p.Z)).Normalize();
        }

        private static double RoundOffMicroDouble(double x)
        {
            double result = x;
            // The threshold is strict, so a component of exactly 0.000001 is kept.
            if (Math.Abs(x) < 0.000001)
            {
                result = 0.0;
            }
            else
            {
                result = x;
            }
            return result;
        }

        public static void GetSpanSymbols(Autodesk.Revit.DB.Floor floor)
        {
            try
            {
                if (floor != null)
                {
                    foreach (ElementId elementId in floor.GetSpanDirectionSymbolIds() as List<ElementId>)
                    {
                        CollectorUtils.GetElement(floor.Document, elementId);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Only roof span direction symbol rotate around Z.
        /// </summary>
        /// <param name="floor">Floor</param>
        /// <returns></returns>
        public static XYZ GetFloorSpanDirection(Autodesk.Revit.DB.Floor floor)
        {
            try
            {
                // Rotates the X axis about Z by the floor's span direction angle; an angle of π/2
                // gives (0, 1, 0), and an angle of 0 gives (1, 0, 0).
                XYZ spanDirSymVector = Transform.CreateRotationAtPoint(XYZ.BasisZ, floor.SpanDirectionAngle, XYZ.Zero)
                    .OfVector(XYZ.BasisX).Normalize();

                // This inner try keeps the angle-based vector if anything in the optional steps
                // below throws, for example when no hosted element of that family exists.
                try
                {
                    if (SearchForHostedLineBasedSpanDirectionElement)
                    {
                        XYZ verticalPlaneVector = HostUtils.GetHostedFamilyInstanceElementsSimple(floor)
                            .FirstOrDefault(x => x.Symbol.FamilyName == "Roof Span Direction")
                            .GetVectorOfElementLocationCurve();
                        if (verticalPlaneVector != null)
                        {
                            // Projecting onto the floor plane removes any component along the
                            // normal, so the hosted curve direction lies in the slab surface.
                            verticalPlaneVector = verticalPlaneVector.VectorProjectionOnPlane(GetFloorNormal(floor));
                            if (verticalPlaneVector != null)
                            {
                                // The curve direction can point either way along the line; it is
                                // flipped when it does not lie on the same side as the angle-based
                                // vector, so the sign follows the floor's own span angle.
                                if (VectorUtils.IsVectorPointingToSide(verticalPlaneVector, spanDirSymVector, 0d) == false)
                                    verticalPlaneVector = verticalPlaneVector.Negate();

                                spanDirSymVector = verticalPlaneVector;
                            }
                        }
                    }

                    if (RotateRoofSpanDirection90DegreeClockwise)
                    {
                        // A rotation of -π/2 about the upward normal is clockwise seen from above;
                        // for a normal of (0,0,1), (1,0,0) becomes (0,-1,0).
                        spanDirSymVector = Transform.CreateRotation(GetFloorNormal(floor), -System.Math.PI / 2).OfVector(spanDirSymVector);
                    }
                }
                catch { }

                return spanDirSymVector;
            }
            catch { }

            // Reached only if building the first rotation throws, for example on a null floor.
            return XYZ.Zero;
        }

        /// <summary>
        /// Floor StartToEnd Direction is calculated based on FloorDirection and Floor Normal.
        /// Flooris start at bottom and end at top similler to wall and startpoint is left and endpoint is right.
        /// </summary>
        /// <param name="floor">Floor</param>
        /// <returns></returns>
        public static XYZ GetFloorStartToEndDirection(Autodesk.Revit.DB.Floor floor)
        {
            try
            {
                XYZ floorNormal = GetFloorNormal(floor);
                // Crosses the in-plane span direction with the normal; for span (1,0,0) and normal
                // (0,0,1) the result is (0,-1,0). Any failure returns XYZ.Zero.
                return GetFloorSpanDirection(floor).VectorProjectionOnPlane(floorNormal)
                    .CrossProduct(floorNormal).Normalize();
            }
            catch { }

            return XYZ.Zero;
        }

        /// <summary>
        /// Rotate and align downtotop and lefttoright vector of slab to Basis XYZ coordinates.
        /// </summary>
        /// <param name="bottomToTop"></param>
        /// <param name="leftToRight"></param>
        /// <returns></returns>
        public static Transform GetFloorTransformToWallPossiton(XYZ bottomToTop, XYZ leftToRight)
        {
            try
            {
                // Tolerance passed to IsVectorsEqual when deciding which sign of each rotation
                // angle is correct.
                double degreeDif = 0.008;

                // left to right coordinates match to lefttoright vector and get angle.
                XYZ xyzWithZ0 = leftToRight.GetXYZWithZ(0);
                // Angle between leftToRight and its projection onto the XY plane, which is 0 when
                // leftToRight is already horizontal and makes the first rotation the identity.
                double angle = leftToRight.AngleTo(xyzWithZ0);

                // rotate once at bottomtotop point
                Transform transform = Transform.CreateRotationAtPoint(bottomToTop, angle, XYZ.Zero);

                // in case not match rotate to negative angle
                if (transform.Inverse.OfVector(leftToRight).Normalize().IsVectorsEqual(xyzWithZ0, degreeDif) == false)
                    transform = Transform.CreateRotationAtPoint(bottomToTop, -angle, XYZ.Zero);

                // After first rotation bottomtotop vector.negate from perspective of first rotation matches to vertical vector.negate
                // Get bottomtotop vecotor after first dubble rotation
                XYZ bottomTopAfterFirstRotation = transform.Inverse.OfVector(bottomToTop).Normalize();

                // How much leftorright vector make angle with verical vector
                double angle2 = bottomToTop.AngleTo(XYZ.BasisZ);

                // If we rotate the X axis with said angle, the lefttoright vector will be be on positive Vectical direction of coordinate.
                Transform transform2 = Transform.CreateRotationAtPoint(transform.Inverse.OfVector(leftToRight).Normalize(), angle2, XYZ.Zero);
                // AngleTo always returns a positive angle, so the direction of rotation is
                // unknown; the positive angle is tried and replaced by the negative one when the
                // inverse does not bring bottomToTop onto Z. For leftToRight (1,0,0) and
                // bottomToTop (0,1,0), +π/2 about X maps (0,1,0) to (0,0,-1) under the inverse, so
                // -π/2 is kept.
                if (transform2.Inverse.OfVector(bottomTopAfterFirstRotation).Normalize().IsVectorsEqual(XYZ.BasisZ, degreeDif) == false)
                    transform2 = Transform.CreateRotationAtPoint(transform.Inverse.OfVector(leftToRight).Normalize(), -angle2, XYZ.Zero);

                // The combined transform applies the first rotation after the second; its inverse
                // carries the slab's vectors onto the basis axes. Any exception returns
                // Transform.Identity.
                transform2 = transform * transform2;

                return transform2;
            }
            catch
            {
            }

            return Transform.Identity;
        }

        public static Dictionary<string, FloorType> GetFloorTypesDictionary(Document doc)
        {
            // Stays null when the document has no floor types or when collecting them throws, so
            // callers must handle null as well as an empty result.
            Dictionary<string, FloorType> dictionary = null;
            try
            {
                List<Element> elementRoofs = FloorTypes(doc);
                if (elementRoofs != null && elementRoofs.Count > 0)
                {
                    dictionary = new Dictionary<string, FloorType>();
                    foreach (FloorType item in elementRoofs)
                    {
                        // Foundation slab types are skipped, and for duplicate names the first
                        // type met is kept.
                        if (!item.IsFoundationSlab && !dictionary.ContainsKey(item.Name))
                        {
                            dictionary.Add(item.Name, item);
                        }
                    }

                    if (dictionary != null && dictionary.Count > 0)
                    {
                        try
                        {
                            var acomp = new AlphanumComparatorIvariantCultureInfo<string>();
                            // Rebuilds the dictionary in alphanumeric key order, so "Floor 2"
                            // comes before "Floor 10".
                            dictionary = dictionary.OrderBy(x => x.Key, acomp).ToDictionary(x => x.Key, y => y.Value);
                        }
                        catch
                        {
                            // Where the alphanumeric sort fails, the keys are sorted by their
                            // characters' codes, which cannot fail.
                            dictionary = dictionary.OrderBy(x => x.Key, StringComparer.Ordinal).ToDictionary(x => x.Key, y => y.Value);
                        }

                    }
                }
            }
            catch
            {
            }
            return dictionary;
        }

        public static List<Autodesk.Revit.DB.Element> FloorTypes(Autodesk.Revit.DB.Document doc)
        {
            List<Autodesk.Revit.DB.Element> elementFloors = null;
            try
            {
                // Collects every FloorType in the document, including foundation slab types.
                elementFloors = new FilteredElementCollector(doc).WhereElementIsElementType()
                    .OfClass(typeof(FloorType)).ToElements().ToList();
            }
            catch
            {
            }

            // Guarantees a non-null list, so an exception during collection gives an empty list.
            if (elementFloors == null)
            {
                elementFloors = new List<Autodesk.Revit.DB.Element>();
            }
            return elementFloors;
        }

        public static Autodesk.Revit.DB.Floor CreateDummyFloor(Document doc)
        {
            try
            {
                // A closed square of side 0.1 internal units at the origin, traced
                // counter-clockwise by its four lines.
                CurveArray footPrint = new CurveArray();
                Line l1 = LineUtils.NewLineBound(new XYZ(0, 0, 0), new XYZ(0, 0.1, 0));
                Line l2 = LineUtils.NewLineBound(new XYZ(0, 0.1, 0), new XYZ(0.1, 0.1, 0));
                Line l3 = LineUtils.NewLineBound(new XYZ(0.1, 0.1, 0), new XYZ(0.1, 0, 0));
                Line l4 = LineUtils.NewLineBound(new XYZ(0.1, 0, 0), new XYZ(0, 0, 0));
                footPrint.Append(l1);
                footPrint.Append(l2);
                footPrint.Append(l3);
                footPrint.Append(l4);

                // Guards against a line that failed to append; only a complete four-edge loop is
                // passed on.
                if (footPrint.Size == 4)
                {
                    // Uses the document's default floor type and level, created as structural; any
                    // failure returns null.
                    return doc.Create.NewFloor(footPrint, true);
                }
            }
            catch
            {
            }
            return null;
        }

        public static List<Autodesk.Revit.DB.Curve> GetFloorBoundaryCurves(Autodesk.Revit.DB.Floor floor)
        {
            List<Curve> lines = new List<Curve>();
            try
            {
                Options op = floor.Document.Application.Create.NewGeometryOptions();
                op.DetailLevel = ViewDetailLevel.Fine;

                // The analytical model's actual curves are the first candidate boundary.
                Autodesk.Revit.DB.Structure.AnalyticalModel analyticalModel = floor.GetAnalyticalModel();
                if (analyticalModel != null)
                {
                    lines = analyticalModel.GetCurves(AnalyticalCurveType.ActualCurves).ToList();
                }

                if (lines == null)
                {
                    lines = new List<Curve>();
                }

                // Second candidate: curves from GetBoundaryCurvesByDeletingElement, ordered into a
                // chain by GetContinuosLinesFromCurveList.
                List<Curve> remainingCurves = GeometryUtils.ElementGeometryBoundaryUtils.GetBoundaryCurvesByDeletingElement(floor);
                if (!CollectionUtils.IsNullOrEmptyIList(remainingCurves))
                {
                    remainingCurves = CurveArrayUtils.GetContinuosLinesFromCurveList(remainingCurves);
                }

                // The second candidate replaces the analytical curves when there are none, or when
                // both lists have the same count; when the counts differ the analytical curves are
                // kept. If this list is null while analytical curves exist, the Count call throws
                // and the catch returns the analytical curves.
                if (CollectionUtils.IsNullOrEmptyIList(lines) || (!CollectionUtils.IsNullOrEmptyIList(lines) && lines.Count == remainingCurves.Count))
                {
                    lines = remainingCurves;
                }
            }
            catch
            {
            }

            return lines;
        }

        /// <summary>
        /// Resolves a picked reference to a floor and, when the floor is in a linked model, the
        /// link transform; the face is returned only when it belongs to the requested layer type,
        /// so LayerType.Undifiend yields a floor with a null face.
        /// </summary>
        public static PlanarFace GetFaceAndFloorByReference(List<Document> allDocs, Reference r, LayerType layerType, out HostObject floor, out Transform t)
        {
            PlanarFace selectedFace = null;
            floor = null;
            t = null;
            try
            {
                bool poitionedAtLinkeDoc = false;
                RevitLinkInstance hostedLink = null;
                Autodesk.Revit.DB.Element element = CollectorUtils.GetElement(allDocs, r);
                // A reference that does not directly resolve to an element of category id -2000032
                // may be a pick through a link instance, whose own element is the
                // RevitLinkInstance.
                if (element == null || element.Category == null || element.Category.Id.IntegerValue != -2000032)
                {
                    // This is needed because a hosted Floor on link has an additional doc reference
                    // although reference was not selection of Floor directly.But i intend to start from
                    // top which is hosted element.

                    if (r.LinkedElementId != ElementId.InvalidElementId)
                    {
                        // This is null when the first element is not a link instance, which leaves
                        // t null below.
                        hostedLink = element as RevitLinkInstance;

                        element = CollectorUtils.GetElement(allDocs, r.LinkedElementId);
                        if (element != null)
                            poitionedAtLinkeDoc = true;
                    }
                }

                if (element != null && element.Category != null && element.Category.Id.IntegerValue == -2000032)
                {
                    floor = element as Floor;

                    // The transform maps linked-model coordinates into host coordinates; it stays
                    // null for floors in the host model.
                    if (hostedLink != null)
                        t = hostedLink.GetTransform();

                    if (layerType != LayerType.Undifiend)
                    {
                        if (poitionedAtLinkeDoc)
                        {
                            try
                            {
                                // The picked point is in host coordinates, so it is mapped back
                                // through the inverse link transform before testing the linked
                                // floor's faces. If t is null this throws and the inner catch
                                // leaves the face null.
                                XYZ gPT = t.Inverse.OfPoint(r.GlobalPoint);
                                var pf = HostObjectUtilities.GetPlanarFaces(element as HostObject, layerType);

                                if (!CollectionUtils.IsNullOrEmptyIList(pf))
                                {
                                    // Picks the first face of the requested layer that contains
                                    // the point within 0.0001.
                                    selectedFace = pf.Find(x => PointUtils.IsPointOnFaceByPointDoubleCompare(x, gPT, 0.0001));
                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                        {
                            var allFaces = HostObjectUtilities.GetPlanarFaces(element as HostObject, layerType);
                            var selectedGeometry = element.GetGeometryObjectFromReference(r);
                            // In the host model the reference names the face directly; it is
                            // accepted only when it equals one of the faces of the requested layer
                            // type.
                            if (selectedGeometry != null && selectedGeometry is PlanarFace && allFaces.Any(tf => tf.IsFacesEqual(selectedGeometry as PlanarFace)))
                            {
                                selectedFace = selectedGeometry as PlanarFace;
                            }
                        }
                    }

                }
            }
            catch
            {
            }
            return selectedFace;
        }

        public static Autodesk.Revit.DB.FaceArray GetTopOrBottomFaces(Autodesk.Revit.DB.HostObject objfloor, bool top)
        {
            Autodesk.Revit.DB.FaceArray planarFaces = new Autodesk.Revit.DB.FaceArray();
            try
            {
                IList<Reference> hfReferences = null;

                if (top == false)
                {
                    // Returns an empty array if the references cannot be read, and the faces
                    // gathered so far if a later reference fails.
                    hfReferences = HostObjectUtils.GetBottomFaces(objfloor);
                }
                else
                {
                    hfReferences = HostObjectUtils.GetTopFaces(objfloor);
                }

                foreach (Reference hfReference in hfReferences)
                {
                    GeometryObject g = objfloor.GetGeometryObjectFromReference(hfReference);
                    if (g is Face)
                    {
                        Face f = g as Face;
                        // Zero-area faces are skipped, so every returned face has a positive area.
                        if (f != null && f.Area > 0)
                            planarFaces.Append(f);
                    }
                }
            }
            catch
            {
            }

            return planarFaces;
        }

        public static Autodesk.Revit.DB.FamilyInstance GetNearestFamilyInstance(Autodesk.Revit.DB.Floor floor,
            Autodesk.Revit.DB.FamilySymbol holeSymbol, Autodesk.Revit.DB.XYZ holePoint,
            Autodesk.Revit.DB.XYZ bottomToTop, Autodesk.Revit.DB.XYZ leftToRight, double length)
        {

            // All reference inputs must be non-null; bottomToTop and leftToRight are checked here
            // but not used in the search.
            if (floor == null || holeSymbol == null || holePoint == null || bottomToTop == null || leftToRight == null)
                return null;

            // Returns the first insert of the floor that has the same symbol, a location point
            // almost equal to holePoint and a length parameter equal to length; there is no
            // distance ranking.
            foreach (Autodesk.Revit.DB.Element element in HostUtils.GetInserts(floor))
            {
                Autodesk.Revit.DB.FamilyInstance hole = element as Autodesk.Revit.DB.FamilyInstance;
                if (hole != null)
                {
                    // Check for right symbol
                    if (holeSymbol.Id == hole.Symbol.Id)
                    {
                        // Check for sight location
                        if ((hole.Location as Autodesk.Revit.DB.LocationPoint).Point.IsAlmostEqualTo(holePoint))
                        {
                            // The length parameter is looked up under three names, in the order
                            // "Lenght", "Length", "lengte", taking the first that exists.
                            Autodesk.Revit.DB.Parameter p = hole.GetParameter("Lenght");
                            if (p == null)
                                p = hole.GetParameter("Length");
                            if (p == null)
                                p = hole.GetParameter("lengte");
                            // Compared with ==, so the stored value must match length exactly,
                            // with no tolerance.
                            if (p != null && p.AsDouble() == length)
                                return hole;
                        }
                    }
                }
            }

            return null;
        }

        public static List<StorageClasses.HostAndTransform> GetSelectedOrPromptIncludingLinked(Autodesk.Revit.UI.UIDocument uiDoc)
        {
            List<StorageClasses.HostAndTransform> Floors = new List<StorageClasses.HostAndTransform>();
            //get floors selected by user if any
            List<Element> selection = uiDoc.GetElementsFromSelection(new List<int>() { -2000032 });
            if (selection.Count == 0)
            {
                List<Autodesk.Revit.DB.Document> allDocs = uiDoc.Document.GetAllDocuments();
                // LayerType.Undifiend is passed to the filter, while the resolution below asks for
                // LayerType.Top; only the floor and transform are used, and the face returned is
                // ignored.
                Autodesk.Revit.UI.Selection.ISelectionFilter selFilter = new FloorFaceSelectionFilter(allDocs, LayerType.Undifiend);
                // Prompts for a point on an element, so the reference carries a global point that
                // GetFaceAndFloorByReference can map into a linked model.
                Reference r = SelectionUtils.PromptUserToSelectAndGetReference(uiDoc.Application, ObjectType.PointOnElement, selFilter, Localization.GetString("messageSelectFloor", "Please select floor"));
                if (r != null)
                {
                    Transform t = null;
                    HostObject floor = null;
                    GetFaceAndFloorByReference(allDocs, r, LayerType.Top, out floor, out t);
                    if (floor != null && floor.Category != null && floor.Category.Id.IntegerValue == -2000032)
                    {
                        Floors.Add(new StorageClasses.HostAndTransform(floor, t));
                    }
                }
            }
            else
            {
                selection.ForEach(r =>
                {
                    // Selected elements come from the active document, so their transform is null;
                    // each element is cast to Floor.
                    Floors.Add(new StorageClasses.HostAndTransform(r as Floor, null));
                });
            }

            return Floors;
        }

        public static List<Floor> SortByLevelAndId(List<Floor> selectedFloors)
        {
            try
            {
                // Ascending by level elevation, ties broken by element id; if GetLevel or any read
                // throws, the catch returns the input list in its original order.
                selectedFloors = selectedFloors.OrderBy(x => x.GetLevel(false).Elevation).ThenBy(y => y.Id.IntegerValue).ToList();
            }
            catch
            {
            }

            return selectedFloors;
        }

        /// <summary>
        /// Follows the same two-rotation steps as GetFloorTransformToWallPossiton: a rotation about
        /// bottomToTopDir that makes leftToRightDir horizontal, then a rotation about that rotated
        /// direction that brings bottomToTopDir onto Z, each sign chosen by testing with tolerance
        /// 0.008.
        /// </summary>
        public static Transform GetTransformToWallPossiton(XYZ bottomToTopDir, XYZ leftToRightDir)
        {
            try
            {
                double degreeDif = 0.008;

                // left to right coordinates match to lefttoright vector and get angle.
                XYZ xyzWithZ0 = leftToRightDir.GetXYZWithZ(0);
                double angle = leftToRightDir.AngleTo(xyzWithZ0);

                // rotate once at bottomtotop point
                Transform transform = Transform.CreateRotationAtPoint(bottomToTopDir, angle, XYZ.Zero);

                // in case not match rotate to negative angle
                if (transform.Inverse.OfVector(leftToRightDir).Normalize().IsVectorsEqual(xyzWithZ0, degreeDif) == false)
                    transform = Transform.CreateRotationAtPoint(bottomToTopDir, -angle, XYZ.Zero);

                // After first rotation bottomtotop vector.negate from perspective of first rotation matches to vertical vector.negate
                // Get bottomtotop vecotor after first dubble rotation
                XYZ bottomTopAfterFirstRotation = transform.Inverse.OfVector(bottomToTopDir).Normalize();

                // How much leftorright vector make angle with verical vector
                double angle2 = bottomToTopDir.AngleTo(XYZ.BasisZ);

                // If we rotate the X axis with said angle, the lefttoright vector will be be on positive Vectical direction of coordinate.
                Transform transform2 = Transform.CreateRotationAtPoint(transform.Inverse.OfVector(leftToRightDir).Normalize(), angle2, XYZ.Zero);
                // For leftToRightDir (1,0,0) and bottomToTopDir (0,0,1), angle2 is 0 and both
                // rotations are the identity.
                if (transform2.Inverse.OfVector(bottomTopAfterFirstRotation).Normalize().IsVectorsEqual(XYZ.BasisZ, degreeDif) == false)
                    transform2 = Transform.CreateRotationAtPoint(transform.Inverse.OfVector(leftToRightDir).Normalize(), -angle2, XYZ.Zero);

                transform2 = transform * transform2;

                return transform2;
            }
            catch
            {
            }

            return Transform.Identity;
        }

        /// <summary>
        /// Wrapper that returns null instead of throwing when the API rejects the footprint, type
        /// or level.
        /// </summary>
        public static Floor NewFloor(Document doc, CurveArray footPrint, Level level, FloorType floorType, bool structural)
        {
            try
            {
                return doc.Create.NewFloor(footPrint, floorType, level, structural);
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Creates a sloped slab from a profile and slope arrow; any failure returns null.
        /// </summary>
        public static Floor NewSlab(Document doc, CurveArray profile, Level level, Line slopeArrow,
            double slope, bool isStructural)
        {
            try
            {
                return doc.Create.NewSlab(profile, level, slopeArrow, slope, isStructural);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// This overload takes a floor type and no slope, and creates an ordinary floor through
        /// NewFloor; failure returns null.
        /// </summary>
        public static Floor NewSlab(Document doc, CurveArray profile, Level level, FloorType floorType, bool isStructural)
        {
            try
            {
                return doc.Create.NewFloor(profile, floorType, level, isStructural);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Needs an open transaction, because GetBoundaryModelLines deletes and restores the floor
        /// inside a sub-transaction.
        /// </summary>
        public static void SetConcreteCantilever(Document doc, Floor floor, List<ConcreteCantilever> cantilevers)
        {
            List<ModelLine> modelLines = GetBoundaryModelLines(doc, floor);
            foreach (ModelLine ml in modelLines)
            {
                Line line = ml.GeometryCurve as Line;
                if (line != null)
                {
                    // Boundary lines are moved to Z = 0 before matching, so cantilever lines must
                    // also be given at Z = 0 to match.
                    Curve projectedLine = line.GetHorizontalLineZ0();
                    // Matching ignores line direction and uses a 0.0001 tolerance; the first
                    // matching cantilever wins, and lines with no match keep their current value.
                    ConcreteCantilever cc = cantilevers.Find((c) => c.Line.IsCurvesEqualAnyDirection(projectedLine, 0.0001));
                    if (cc != null)
                    {
                        ml.SetParameterValue(BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM, cc.Offset);
                    }
                }
            }
        }

        public static void GetConcreteCantileversByAdjacentPanels(bool leftAdjacentPanelExists, bool rightAdjacentPanelExists,
            double defaultConcreteCantileverTop, double defaultConcreteCantileverBottom,
            double defaultConcreteCantileverLeft, double defaultConcreteCantileverRight,
            double panelWidth, double spacing,
            out double recalculatedConcreteCantileverTop, out double recalculatedConcreteCantileverBottom,
            out double recalculatedConcreteCantileverLeft, out double recalculatedConcreteCantileverRight)
        {
            // Top and bottom cantilevers always pass through unchanged; only left and right depend
            // on neighbours.
            recalculatedConcreteCantileverTop = defaultConcreteCantileverTop;
            recalculatedConcreteCantileverBottom = defaultConcreteCantileverBottom;
            // When the spacing equals the panel width, left and right also pass through unchanged
            // and neighbours are ignored.
            if (DoubleUtilities.IsDoublesEqual(spacing, panelWidth))
            {
                recalculatedConcreteCantileverLeft = defaultConcreteCantileverLeft;
                recalculatedConcreteCantileverRight = defaultConcreteCantileverRight;
                return;
            }

            if (leftAdjacentPanelExists)
            {
                if (defaultConcreteCantileverRight > 0)
                {
                    // With a left neighbour and a positive right cantilever, the left side becomes
                    // the negated right value; for left 0, right 0.2, only a left neighbour and
                    // spacing differing from width, the result is left -0.2 and right 0.
                    recalculatedConcreteCantileverLeft = defaultConcreteCantileverRight * -1;
                }
                else
                {
                    recalculatedConcreteCantileverLeft = defaultConcreteCantileverLeft;
                }
            }
            else
            {
                // With no neighbour on a side, that side's cantilever becomes 0.
                recalculatedConcreteCantileverLeft = 0;
            }

            if (rightAdjacentPanelExists)
            {
                if (defaultConcreteCantileverLeft > 0)
                {
                    // Mirror of the left case: a positive left cantilever becomes the negated
                    // right value when a right neighbour exists.
                    recalculatedConcreteCantileverRight = defaultConcreteCantileverLeft * -1;
                }
                else
                {
                    recalculatedConcreteCantileverRight = defaultConcreteCantileverRight;
                }
            }
            else
            {
                recalculatedConcreteCantileverRight = 0;
            }
        }

        private static List<Autodesk.Revit.DB.ModelLine> GetBoundaryModelLines(Document doc, Autodesk.Revit.DB.Floor floor)
        {
            // Keeps only model lines that carry the slab cantilever parameter, which are the ones
            // SetConcreteCantilever can write.
            return GetModelLines(doc, floor).Where(ml => ml.HasParameter(BuiltInParameter.STRUCTURAL_SLAB_ADD_CANTILEVER_PARAM)).ToList();
        }

        private static List<ModelLine> GetModelLines(Document doc, Autodesk.Revit.DB.Floor floor)
        {
            List<ModelLine> contourModelLines = new List<ModelLine>();

            ICollection<ElementId> relatedElementIds = GetRelatedElementIds(doc, floor);

            if (!CollectionUtils.IsNullOrEmpty(relatedElementIds))
            {
                foreach (ElementId id in relatedElementIds)
                {
                    // Ids belonging to elements other than model lines are skipped.
                    ModelLine ml = doc.GetElement(id) as ModelLine;
                    if (ml != null)
                    {
                        contourModelLines.Add(ml);
                    }
                }
            }

            return contourModelLines;
        }

        private static ICollection<ElementId> GetRelatedElementIds(Document doc, Autodesk.Revit.DB.Floor floor)
        {
            ICollection<ElementId> relatedElementIds = null;
            // Deleting the floor reports every element removed with it, and rolling back restores
            // the document, so the ids are found without changing the model; this needs an
            // enclosing transaction to be open.
            using (SubTransaction t = new SubTransaction(doc))
            {
                t.Start();
                // The returned ids include the floor itself as well as elements that depend on it;
                // after the rollback they refer to live elements again.
                relatedElementIds = doc.Delete(floor.Id);
                t.RollBack();
            }
            return relatedElementIds;
        }

        public static void SetSharedParameters(Autodesk.Revit.DB.Floor createdFloor, List<Tuple<string, double>> parameterinfos)
        {
            // Names the floor does not have are skipped; for the rest, the value is written only
            // when the parameter is shared, writable and user-modifiable.
            foreach (var parameterInfo in parameterinfos)
            {
                if (createdFloor.HasParameter(parameterInfo.Item1))
                {
                    Parameter slabModelParam = createdFloor.GetParameter(parameterInfo.Item1);
                    if (slabModelParam.IsShared && !slabModelParam.IsReadOnly && slabModelParam.UserModifiable)
                    {
                        slabModelParam.SetParameterValue(parameterInfo.Item2);
                    }
                }
            }
        }
    }
}
