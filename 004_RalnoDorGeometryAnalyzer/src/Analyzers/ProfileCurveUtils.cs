/*
 * Sorts the curves of a planar face contour into a profile model with left, right, top and bottom
 * sides, and splits ordered contour curve sequences into closed sub-loops bounded by a cutting
 * line. Face overloads build a CurveArray through BaseProfileManager and classify it, and the
 * model's bottom curves can then feed the door loop split. The cut-out methods rotate the contour
 * so it starts at the curve on the cutting line. They then walk it while a countMe flag switches
 * collection on and off, and curves on the top or bottom bounding plane end a corner scan early.
 * The class keeps no state, so the methods can be called in any order.
 */
#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.CollectionExtensions;
using RalnoDor.Utilities;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Geometry.Comparers;
#endregion

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    public static class ProfileCurveUtils
    {
        /// <summary>
        /// Convenience overload for callers that do not need the face's CurveArray; it passes a
        /// discarded out variable to the overload below.
        /// </summary>
        public static RalnoDor.Geometry.DataClasses.ProfileCurveModel GetFaceProfileModel(PlanarFace face, XYZ leftDir, XYZ topDir, bool fixTopBottomDirections = true)
        {
            CurveArray face_profile = null;
            return GetFaceProfileModel(face, leftDir, topDir, out face_profile, fixTopBottomDirections);
        }

        /// <summary>
        /// A null face returns a null model and a null faceProfile. Otherwise the face's boundary
        /// is turned into a CurveArray, which is handed back through faceProfile, and it is then
        /// classified against leftDir and topDir.
        /// </summary>
        public static RalnoDor.Geometry.DataClasses.ProfileCurveModel GetFaceProfileModel(PlanarFace face, XYZ leftDir, XYZ topDir, out CurveArray faceProfile, bool fixTopBottomDirections = true)
        {
            faceProfile = null;
            RalnoDor.Geometry.DataClasses.ProfileCurveModel profileModel = null;
            if (face != null)
            {
                faceProfile = BaseProfileManager.CalculateProfileFromFace(face);
                profileModel = BaseProfileManager.GetProfileCurveModel(faceProfile, leftDir, topDir, fixTopBottomDirections);
            }
            return profileModel;
        }

        /// <summary>
        /// A null or empty CurveArray yields null. Otherwise the model is built with top/bottom
        /// direction fixing requested, with no way to turn it off here.
        /// </summary>
        public static RalnoDor.Geometry.DataClasses.ProfileCurveModel GetFaceProfileModel(CurveArray profile, XYZ leftDir, XYZ topDir)
        {
            RalnoDor.Geometry.DataClasses.ProfileCurveModel profileModel = null;
            if (profile is object && profile.Size > 0)
            {
                profileModel = BaseProfileManager.GetProfileCurveModel(profile, leftDir, topDir, true);
            }
            return profileModel;
        }

        /// <summary>
        /// The model's BottomCurves become the side curves to split, and bottomToTopDirection
        /// becomes the inside-direction filter. A null model gives an empty list, not null.
        /// </summary>
        public static List<List<Curve>> CalculateDoorVirtualClosedLoops(RalnoDor.Geometry.DataClasses.ProfileCurveModel partProfileModel, XYZ bottomToTopDirection = null)
        {
            if (partProfileModel is object)
            {
                return CalculateDoorVirtualClosedLoops(partProfileModel.BottomCurves, bottomToTopDirection);
            }
            else
            {
                return new List<List<Curve>>();
            }
        }

        /// <summary>
        /// The cutting curve is the first side curve made unbound, so loops are split along the
        /// infinite line through it. Any exception, for example from an empty list, gives an empty
        /// result.
        /// </summary>
        public static List<List<Curve>> CalculateDoorVirtualClosedLoops(List<Curve> sideCurves, XYZ cutsInsideDirection = null)
        {
            try
            {
                Curve cutDir = LineUtils.MakeLineUnbound(sideCurves.First() as Line);
                return CalculateDoorVirtualClosedLoops(sideCurves, cutDir, cutsInsideDirection);
            }
            catch
            {
                return new List<List<Curve>>();
            }
        }

        /// <summary>
        /// Walks sideCurves in order, and fewer than four curves give no loops. Each curve that
        /// overlaps cutWith is collected and switches countMe; the curves between two overlapping
        /// curves are collected while countMe is on. Example: [A on cut, B, C, D on cut] gives
        /// cutLoop [A, B, C, D], and D switches countMe off so that loop is processed.
        /// </summary>
        public static List<List<Curve>> CalculateDoorVirtualClosedLoops(List<Curve> sideCurves, Curve cutWith, XYZ cutsInsideDirection = null)
        {
            var loops = new List<List<Curve>>();
            try
            {
                if (sideCurves.Count > 3)
                {
                    var cutLoop = new List<Curve>();
                    var countMe = false;
                    foreach (var curve in sideCurves)
                    {
                        if (curve.Intersect(cutWith) == SetComparisonResult.Overlap)
                        {
                            cutLoop.Add(curve);

                            countMe = !countMe;
                            if (cutLoop.Count > 0 && !countMe)
                            {
                                // Loops of two curves or fewer are dropped, though cutLoop is
                                // still reset below.
                                if (cutLoop.Count > 2)
                                {
                                    // A copy is passed, so cutLoop is not changed by the closing
                                    // step.
                                    var closedLoop = CurveUtils.TryToCloseLoopByOneMissing(cutLoop.ToList());
                                    var toAdd = true;
                                    if (cutsInsideDirection is object)
                                    {
                                        // The inside filter measures vectors from the cut line's
                                        // point at raw parameter 0.5 to each curve's midpoint. The
                                        // loop is kept only if a strict majority point to the
                                        // cutsInsideDirection side; integer division means 5
                                        // curves need 3 and 4 curves also need 3.
                                        var cutWithMid = cutWith.Evaluate(0.5, false);
                                        toAdd = closedLoop.Count(x => VectorUtils.IsVectorPointingToSide(VectorUtils.GetVector(cutWithMid, CurveUtils.GetMiddlePointOfCurve(x)), cutsInsideDirection, 0d)) > (closedLoop.Count / 2);
                                    }
                                    if (toAdd)
                                    {
                                        // The closed loop is reordered into a contiguous chain
                                        // before it is stored.
                                        loops.Add(CurveUtils.GetContiguosCurves(closedLoop, false));
                                    }
                                }
                                // countMe is already off here, so the next overlapping curve
                                // starts a fresh loop.
                                cutLoop = new List<Curve>();
                            }
                        }
                        else
                        {
                            if (countMe)
                            {
                                cutLoop.Add(curve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Any exception in the walk is swallowed, so loops collected before it are still
            // returned.
            return loops;
        }

        /// <summary>
        /// Runs the V2 scan forward and then in reversed order, and adds side loops from the
        /// reversed pass that are not already present. Corner loops from both passes are discarded.
        /// Only allCurves is read.
        /// </summary>
        public static List<List<Curve>> CalculateSideCutOutLoops(List<Curve> allCurves, List<Curve> allCurvesReversed, Curve cutWithCurve, Plane topPlane, Plane bottomPlane)
        {
            List<List<Curve>> sideLoops, cornerLoops;
            CalculateCornerCutOutLoopsV2(allCurves, cutWithCurve, topPlane, bottomPlane, out sideLoops, out cornerLoops);

            CalculateCornerCutOutLoopsV2(allCurves, cutWithCurve, topPlane, bottomPlane, out List<List<Curve>> sideLoops2, out List<List<Curve>> cornerLoops2, true);
            if (sideLoops2.Any())
            {
                // Duplicates are detected with IsTwoLoopsEqual, so a loop found in both directions
                // is kept once.
                sideLoops2.Where(x => !sideLoops.Any(existingLoop => IsTwoLoopsEqual(x, existingLoop))).ForEachExt(x => { sideLoops.Add(x); });
            }
            return sideLoops;
        }

        /// <summary>
        /// Unlike the door split, membership on the cut line is tested with IsCurvesSubsetOrEqual
        /// against an unbound clone, and cut-line curves are not added to the loop. After a loop
        /// closes, countMe is switched back on, so the closing cut curve also opens the next
        /// segment. Example: [cut1, a, b, cut2, c, cut3] yields loops from [a, b] and from [c].
        /// </summary>
        public static List<List<Curve>> CalculateSideCutOutLoops(List<Curve> allCurves, Curve cutWithCurve, XYZ cutsInsideDirection = null, Curve oppositeSideCurve = null)
        {
            var loops = new List<List<Curve>>();
            try
            {
                if (allCurves.Count > 3)
                {
                    // The clone is made unbound so the caller's curve is left unchanged.
                    var cutWith = cutWithCurve.Clone();
                    cutWith.MakeUnbound();
                    try
                    {
                        // A failure while rotating is swallowed before allCurves is reassigned, so
                        // the original order is kept.
                        if (oppositeSideCurve != null)
                        {
                            // Rotates the list so the curve matching oppositeSideCurve comes
                            // first; an index of 0 or -1 (not found) keeps the order. Example: 6
                            // curves with the match at 2 give indices 2,3,4,5,0,1.
                            var theIndex = allCurves.FindIndex(c => c.IsCurvesSubsetOrEqual(oppositeSideCurve));
                            if (theIndex > 0)
                            {
                                var reordered = new List<Curve>();
                                reordered.AddRange(allCurves.GetRange(theIndex, allCurves.Count - theIndex));
                                var leading = allCurves.GetRange(0, theIndex);
                                reordered.AddRange(leading);
                                allCurves = reordered;
                            }
                        }
                    }
                    catch
                    {
                    }

                    var cutLoop = new List<Curve>();
                    var countMe = false;
                    foreach (var curve in allCurves)
                    {
                        if (curve.IsCurvesSubsetOrEqual(cutWith))
                        {
                            countMe = !countMe;
                            // A cut curve with nothing collected only switches countMe, which is
                            // how the first cut curve opens collection.
                            if (cutLoop.Count > 0 && !countMe)
                            {
                                var closedLoop = SideCutOutAnalyzer.CloseLoop(cutLoop.ToList());

                                var toAdd = true;
                                if (cutsInsideDirection is object)
                                {
                                    var cutWithMid = cutWith.Evaluate(0.5, false);
                                    toAdd = closedLoop.Count(x => VectorUtils.IsVectorPointingToSide(VectorUtils.GetVector(cutWithMid, CurveUtils.GetMiddlePointOfCurve(x)), cutsInsideDirection, 0d)) > (closedLoop.Count / 2);
                                }

                                if (toAdd)
                                {
                                    loops.Add(closedLoop);
                                }

                                cutLoop = new List<Curve>();
                                // Set back on because the curve that closed this loop also begins
                                // the next one.
                                countMe = true;
                            }
                        }
                        else
                        {
                            if (countMe)
                            {
                                cutLoop.Add(curve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return loops;
        }

        /// <summary>
        /// Order-insensitive and direction-insensitive comparison. The counts must match, and each
        /// curve must equal some curve of existingLoop within CurveUtils.Tolerance.
        /// </summary>
        private static bool IsTwoLoopsEqual(List<Curve> curves, List<Curve> existingLoop)
        {
            return curves is object
                && existingLoop is object
                && curves.Count == existingLoop.Count
                && curves.All(c => existingLoop.Any(cc => c.IsCurvesEqualAnyDirection(cc, CurveUtils.Tolerance)));
        }

        /// <summary>
        /// Needs more than four curves. The walk starts at the first curve on the cut line and
        /// collects curves until one lies on the top plane, which closes and returns a single
        /// corner loop. A curve on the bottom plane ends the scan at once. A second cut-line curve
        /// while collecting throws away the partial loop and restarts from that curve.
        /// </summary>
        public static List<List<Curve>> CalculateCornerCutOutLoops(List<Curve> allCurves, Curve cutWithCurve, Plane topPlane, Plane bottomPlane, XYZ cutsInsideDirection = null)
        {
            var loops = new List<List<Curve>>();
            try
            {
                if (allCurves.Count > 4)
                {
                    var cutWith = cutWithCurve.Clone();
                    cutWith.MakeUnbound();

                    //start the sequence with the cutting curve
                    var theIndex = allCurves.FindIndex(c => c.IsCurvesSubsetOrEqual(cutWith));
                    // An index of 0 or -1 leaves the order unchanged, so an input with no cut-line
                    // curve is walked as given.
                    if (theIndex > 0)
                    {
                        var reordered = new List<Curve>();
                        reordered.AddRange(allCurves.GetRange(theIndex, allCurves.Count - theIndex));
                        var leading = allCurves.GetRange(0, theIndex);
                        reordered.AddRange(leading);
                        allCurves = reordered;
                    }

                    var cutLoop = new List<Curve>();
                    var countMe = false;
                    foreach (var curve in allCurves)
                    {
                        // itsCut marks a cut-line curve that opens collection. mustCut marks a
                        // curve that ends it: either a cut-line curve met while collecting, or a
                        // top-plane curve that is not opening.
                        var itsCut = !countMe && curve.IsCurvesSubsetOrEqual(cutWith);
                        var topPlanesCut = PlaneUtils.IsCurveOnPlane(topPlane, curve, PlaneUtils.TRESHOLD);
                        var mustCut = (countMe && curve.IsCurvesSubsetOrEqual(cutWith)) || (topPlanesCut && !itsCut);
                        var bottomPlanesCut = PlaneUtils.IsCurveOnPlane(bottomPlane, curve, PlaneUtils.TRESHOLD);

                        // Reaching the bottom plane means the walk went past the corner region, so
                        // only loops already closed are returned.
                        if (bottomPlanesCut)
                        {
                            return loops;
                        }

                        // A second cut-line curve restarts collection from itself and is treated
                        // as an opener rather than a closer.
                        if (countMe && curve.IsCurvesSubsetOrEqual(cutWith))
                        {
                            countMe = false;
                            cutLoop.Clear();

                            itsCut = true;
                            mustCut = false;
                        }

                        if (itsCut || mustCut)
                        {
                            countMe = itsCut;

                            if (mustCut)
                            {
                                countMe = false;
                            }

                            // Since mustCut is cleared in the restart branch, a close here can
                            // only come from a top-plane curve, and loops of a single curve are
                            // not closed.
                            if (mustCut && cutLoop.Count > 1 && topPlanesCut)
                            {
                                var closedLoop = SideCutOutAnalyzer.CloseLoop(cutLoop.ToList());

                                loops.Add(closedLoop);

                                cutLoop = new List<Curve>();

                                // The condition above already requires topPlanesCut, so the first
                                // corner loop ends the method.
                                if (topPlanesCut)
                                {
                                    return loops;
                                }
                            }
                        }
                        else
                        {
                            if (countMe)
                            {
                                cutLoop.Add(curve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return loops;
        }

        /// <summary>
        /// Works like CalculateCornerCutOutLoops but keeps two outputs. A second cut-line curve
        /// closes the collected curves into a side loop, while a top-plane curve closes a corner
        /// loop and ends the scan. It needs more than three curves, and both outputs are non-null
        /// even when an exception is swallowed.
        /// </summary>
        public static void CalculateCornerCutOutLoopsV2(List<Curve> allCurves, Curve cutWithCurve, Plane topPlane, Plane bottomPlane, out List<List<Curve>> sideLoops, out List<List<Curve>> cornerLoops, bool reverse = false)
        {
            cornerLoops = new List<List<Curve>>();
            sideLoops = new List<List<Curve>>();
            try
            {
                if (allCurves.Count > 3)
                {
                    var cutWith = cutWithCurve.Clone();
                    cutWith.MakeUnbound();
                    //start the sequence with the cutting curve
                    var theIndex = allCurves.FindIndex(c => c.IsCurvesSubsetOrEqual(cutWith));
                    // The reverse order walks the contour backwards from the cut curve: the cut
                    // curve, then the preceding curves reversed, then the tail reversed. Example:
                    // [a, b, C, d, e] with C at 2 gives [C, b, a, e, d, C], so the repeated C at
                    // the end can close a side loop. With no cut-line curve the index is -1,
                    // indexing throws, and both outputs stay empty.
                    if (reverse)
                    {
                        var reordered = new List<Curve>();
                        reordered.Add(allCurves[theIndex]);

                        if (theIndex > 0)
                        {
                            var leading = allCurves.GetRange(0, theIndex);
                            leading.Reverse();
                            reordered.AddRange(leading);
                        }

                        var trailing = allCurves.GetRange(theIndex, allCurves.Count - theIndex);
                        trailing.Reverse();
                        reordered.AddRange(trailing);

                        allCurves = reordered;
                    }
                    else
                    {
                        // Forward order is the same rotation used in the other cut-out methods.
                        if (theIndex > 0)
                        {
                            var reordered = new List<Curve>();
                            reordered.AddRange(allCurves.GetRange(theIndex, allCurves.Count - theIndex));
                            var leading = allCurves.GetRange(0, theIndex);
                            reordered.AddRange(leading);
                            allCurves = reordered;
                        }
                    }

                    var cutLoop = new List<Curve>();
                    var countMe = false;
                    foreach (var curve in allCurves)
                    {
                        var isSubSetOrEqual = curve.IsCurvesSubsetOrEqual(cutWith);
                        var itsCut = !countMe && isSubSetOrEqual;
                        var topPlanesCut = PlaneUtils.IsCurveOnPlane(topPlane, curve, PlaneUtils.TRESHOLD);
                        var mustCut = (countMe && isSubSetOrEqual) || (topPlanesCut && !itsCut);
                        var bottomPlanesCut = PlaneUtils.IsCurveOnPlane(bottomPlane, curve, PlaneUtils.TRESHOLD);

                        // A bottom-plane curve stops the scan, and loops found so far stay in the
                        // outputs.
                        if (bottomPlanesCut)
                        {
                            return;
                        }

                        if (countMe && isSubSetOrEqual)
                        {
                            countMe = false;
                            // The side loop is recorded only when it holds at least two curves;
                            // collection then restarts from this cut curve.
                            if (cutLoop.Count > 1)
                            {
                                sideLoops.Add(SideCutOutAnalyzer.CloseLoop(cutLoop.ToList()));
                            }
                            cutLoop.Clear();

                            itsCut = true;
                            mustCut = false;
                        }

                        if (itsCut || mustCut)
                        {
                            countMe = itsCut;

                            if (mustCut)
                            {
                                countMe = false;
                            }

                            // As in the first corner method, the close is driven by the top plane,
                            // and the first corner loop ends the scan.
                            if (mustCut && cutLoop.Count > 1 && topPlanesCut)
                            {
                                var closedLoop = SideCutOutAnalyzer.CloseLoop(cutLoop.ToList());
                                cornerLoops.Add(closedLoop);

                                cutLoop = new List<Curve>();

                                if (topPlanesCut)
                                {
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (countMe)
                            {
                                cutLoop.Add(curve);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a segment spanning the contour along pv.Right at the contour's extreme along
        /// pv.Top. The end points of the two extremes along pv.Right are projected at right angles
        /// onto a line through the first point by pv.Top, running along pv.Right. An empty contour
        /// or an empty point list gives null.
        /// </summary>
        public static Line CalculateLeftToRightLineByFaceOriginAndCurves(List<Curve> contour, PositionVectors pv)
        {
            Line planarFaceLine = null;
            if (!CollectionUtils.IsNullOrEmptyIList(contour))
            {
                var allPoints = CurveUtils.GetPointsOfCurves(contour, false, false, false, false);
                if (!CollectionUtils.IsNullOrEmptyIList(allPoints))
                {
                    var pointComparerByRight = new XYZ_ByDirectionComparer(pv.Right);
                    // After sorting with the pv.Right comparer, the first and last points are the
                    // contour's two extremes in that direction.
                    allPoints.Sort(pointComparerByRight);
                    var first = allPoints.First();
                    var last = allPoints.Last();

                    var pointComparerByTop = new XYZ_ByDirectionComparer(pv.Top);
                    // Re-sorting by pv.Top only picks the anchor of the projection line; first and
                    // last were already captured.
                    allPoints.Sort(pointComparerByTop);
                    var lineToProject = LineUtils.NewLine(allPoints.First(), pv.Right, false);
                    first = ProjectionUtils.GetPointProjectedWith90Deg(lineToProject, first);
                    last = ProjectionUtils.GetPointProjectedWith90Deg(lineToProject, last);

                    // Projecting both extremes onto one line keeps the result parallel to pv.Right
                    // even when the extremes lie at different heights.
                    planarFaceLine = LineUtils.NewLine(first, last, true);
                }
            }
            return planarFaceLine;
        }

        /// <summary>
        /// Mirror of the left-to-right method with the roles swapped: it spans the extremes along
        /// pv.Top and is anchored at the first point sorted by pv.Right.
        /// </summary>
        public static Line CalculateBottomToTopLineByFaceOriginAndCurves(List<Curve> contour, PositionVectors pv)
        {
            Line planarFaceLine = null;
            if (!CollectionUtils.IsNullOrEmptyIList(contour))
            {
                var allPoints = CurveUtils.GetPointsOfCurves(contour, false, false, false, false);
                if (!CollectionUtils.IsNullOrEmptyIList(allPoints))
                {
                    var pointComparerByTop = new XYZ_ByDirectionComparer(pv.Top);
                    allPoints.Sort(pointComparerByTop);
                    var first = allPoints.First();
                    var last = allPoints.Last();

                    var pointComparerByRight = new XYZ_ByDirectionComparer(pv.Right);
                    allPoints.Sort(pointComparerByRight);
                    var lineToProject = LineUtils.NewLine(allPoints.First(), pv.Top, false);
                    first = ProjectionUtils.GetPointProjectedWith90Deg(lineToProject, first);
                    last = ProjectionUtils.GetPointProjectedWith90Deg(lineToProject, last);

                    planarFaceLine = LineUtils.NewLine(first, last, true);
                }
            }
            return planarFaceLine;
        }

        /// <summary>
        /// Three-curve loops go to the dedicated classifier and all other loops to the general one.
        /// A null or empty loop, or any exception, gives null. Both classifiers remove curves from
        /// contourLoop, so the caller's list is changed.
        /// </summary>
        public static RalnoDor.Geometry.DataClasses.ProfileCurveModel GetProfileCurveModelByBoundingPlanes(List<Curve> contourLoop, BoundingPlanes BP, double curvesTolerance = 0.0001, Document doc = null)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(contourLoop))
                {
                    if (contourLoop.Count == 3)
                    {
                        return FillProfileSidesByBoundingPlanesFor3SidesLoop(BP, contourLoop, curvesTolerance);
                    }
                    else
                    {
                        return FillProfileSides(BP, contourLoop, curvesTolerance, doc);
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        
        /// <summary>
        /// 3 sides volume loop must to be U, T or L
        /// </summary>
        private static RalnoDor.Geometry.DataClasses.ProfileCurveModel FillProfileSidesByBoundingPlanesFor3SidesLoop(BoundingPlanes BP, List<Curve> curves, double curvesTolerance = 0.0001)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(curves) && curves.Count == 3)
            {
                var pcm = new RalnoDor.Geometry.DataClasses.ProfileCurveModel();

                //first get curve on left plane
                pcm.LeftSideCurves = curves.FindAll(x => PlaneUtils.IsCurveOnPlane(BP.Left, x, PlaneUtils.TRESHOLD));
                if (CollectionUtils.IsNullOrEmptyIList(pcm.LeftSideCurves))//check also the touch of curve on left plane
                {
                    pcm.LeftSideCurves = curves.FindAll(x => PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Left, x, PlaneUtils.TRESHOLD) &&
                                                             (PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Bottom, x, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Top, x, PlaneUtils.TRESHOLD)) &&
                                                             !(PlaneUtils.IsCurveOnPlane(BP.Bottom, x, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(BP.Top, x, PlaneUtils.TRESHOLD)));
                }
                //remove the found line from the mix as we dont need it anymore
                curves.RemoveAll(x => pcm.LeftSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));

                //right
                pcm.RightSideCurves = curves.FindAll(x => PlaneUtils.IsCurveOnPlane(BP.Right, x, PlaneUtils.TRESHOLD));
                if (CollectionUtils.IsNullOrEmptyIList(pcm.RightSideCurves))//check also the touch of curve on right plane
                {
                    pcm.RightSideCurves = curves.FindAll(x => PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Right, x, PlaneUtils.TRESHOLD) &&
                                                              (PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Bottom, x, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Top, x, PlaneUtils.TRESHOLD)) &&
                                                              !(PlaneUtils.IsCurveOnPlane(BP.Bottom, x, PlaneUtils.TRESHOLD) || PlaneUtils.IsCurveOnPlane(BP.Top, x, PlaneUtils.TRESHOLD)));
                }
                //remove the found line from the mix as we dont need it anymore
                curves.RemoveAll(x => pcm.RightSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));

                //bottom/top
                if (curves.Any(x => PlaneUtils.IsCurveOnPlaneByAtleasOneEndPoint(BP.Bottom, x, PlaneUtils.TRESHOLD)))
                {
                    // The list is copied so later changes to curves do not affect the model.
                    pcm.BottomCurves = curves.Select(x => x).ToList();
                }
                else
                {
                    pcm.TopCurves = curves.Select(x => x).ToList();
                }
                return pcm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Left side curves are those within 0.0001 of BP.Left; if none are found, one curve is
        /// picked from the given directions. When several left curves are found, the curves lying
        /// between them join the side. Right is handled the same way. The top is traced as a
        /// contour from the curve ending at the left side's last point along BP.Top.Normal.
        /// Remaining bound curves are the bottom.
        /// </summary>
        private static RalnoDor.Geometry.DataClasses.ProfileCurveModel FillProfileSides(BoundingPlanes BP, List<Curve> curves, double curvesTolerance = 0.0001, Document doc = null)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(curves))
            {
                var pcm = new RalnoDor.Geometry.DataClasses.ProfileCurveModel();

                //first get curve on left plane
                pcm.LeftSideCurves = curves.FindAll(x => PlaneExtensions.IsOnPlane(BP.Left, x, 0.0001));
                if (CollectionUtils.IsNullOrEmptyIList(pcm.LeftSideCurves))//check also the touch of curve on left plane
                {
                    pcm.LeftSideCurves.Add(CurvesAnalyzer.FindCurveByTwoDirectionsNotParallelToPrimaryDirection(null, curves, BP.Right.Normal, BP.Top.Normal));
                }
                //remove the found line from the mix as we dont need it anymore
                curves.RemoveAll(x => pcm.LeftSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));

                // Two or more side curves can leave gaps, so the curves between them are added and
                // removed from the pool.
                if (pcm.LeftSideCurves.Count > 1)
                {
                    var additionalCurves = CurvesAnalyzer.FindCurvesBetween(pcm.LeftSideCurves, curves, curvesTolerance);
                    if (!CollectionUtils.IsNullOrEmptyIList(additionalCurves))
                    {
                        pcm.LeftSideCurves.AddRange(additionalCurves);
                        curves.RemoveAll(x => pcm.LeftSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));
                    }
                }

                //right
                pcm.RightSideCurves = curves.FindAll(x => PlaneExtensions.IsOnPlane(BP.Right, x, 0.0001));
                if (CollectionUtils.IsNullOrEmptyIList(pcm.RightSideCurves))//check also the touch of curve on right plane
                {
                    pcm.RightSideCurves.Add(CurvesAnalyzer.FindCurveByTwoDirectionsNotParallelToPrimaryDirection(null, curves, BP.Left.Normal, BP.Top.Normal));
                }
                //remove the found line from the mix as we dont need it anymore
                curves.RemoveAll(x => pcm.RightSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));
                
                if (pcm.RightSideCurves.Count > 1)
                {
                    var additionalCurves = CurvesAnalyzer.FindCurvesBetween(pcm.RightSideCurves, curves, curvesTolerance);
                    if (!CollectionUtils.IsNullOrEmptyIList(additionalCurves))
                    {
                        pcm.RightSideCurves.AddRange(additionalCurves);
                        curves.RemoveAll(x => pcm.RightSideCurves.Any(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));
                    }
                }

                // bottom and top now

                var sortedPoints = pcm.LeftSideCurves.GetPointsOfCurves(false, false, false, false);
                var pointComparer = new XYZ_ByDirectionComparer(BP.Top.Normal);
                sortedPoints.Sort(pointComparer);
                var firstPoint = sortedPoints.First();
                var lastPoint = sortedPoints.Last();

                var theTopCurve = curves.GetCurveByEndPointEqualToPoint(lastPoint, curvesTolerance);

                // The contour is traced only through curves still in the pool, so curves already
                // used by the left or right side cannot join the top.
                pcm.TopCurves = CurvesAnalyzer.FindContourLoop(theTopCurve, curves, curvesTolerance, doc);
                if (!CollectionUtils.IsNullOrEmptyIList(pcm.TopCurves))
                {
                    //remove the found line from the mix as we dont need it anymore
                    pcm.TopCurves.ForEach(x => curves.RemoveAll(c => c.IsCurvesEqualAnyDirection(x, curvesTolerance)));
                }

                // Unbound curves left in the pool are dropped, so the bottom holds only bound
                // curves.
                pcm.BottomCurves = curves.Where(x => x.IsBound).Select(x => x).ToList();//bottom curves have to be bound.

                return pcm;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a copy of sideToReorder, and the traced order is used only when it has exactly
        /// as many curves as the input. The connecting curves are searched against primarySideFrom
        /// first and against secondarySideFrom only when neither is found. Both must be found for
        /// any reordering.
        /// </summary>
        public static List<Curve> OrderedAndReversedCurves(List<Curve> sideToReorder, List<Curve> primarySideFrom, List<Curve> secondarySideFrom)
        {
            var returns = sideToReorder.Select(x => x).ToList();

            Curve left = null, right = null;
            CurveUtils.FindConnectedCurves(sideToReorder, primarySideFrom, ref left, ref right);
            if (left is null && right is null)
            {
                CurveUtils.FindConnectedCurves(sideToReorder, secondarySideFrom, ref left, ref right);
            }

            if (!(left is null) && !(right is null))
            {
                // The left curve is flipped when needed so that it starts at its connection point
                // with the right curve, which sets the direction the contour is traced in.
                var firstRightPoint = CurveUtils.GetConnectionPoint(left, right);

                if (!left.GetEndPoint(0).IsTwoPointsEqualByDoubleComparison(firstRightPoint))
                {
                    left = left.ReverseCurve();
                }

                var leftToRightCurves = CurvesAnalyzer.FindContourLoopAndReverse(left, sideToReorder);

                // A trace that misses or adds curves falls back to the unchanged copy.
                if (leftToRightCurves is object && leftToRightCurves.Count == returns.Count)
                {
                    returns = leftToRightCurves;
                }
            }

            return returns;
        }
    }
}
