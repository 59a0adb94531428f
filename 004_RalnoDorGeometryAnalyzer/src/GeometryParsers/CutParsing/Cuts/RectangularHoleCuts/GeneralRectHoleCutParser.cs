/*
 * Turns an opening found on one of the four beam sides into a single RectHoleCut, measured against
 * the beam's side planes. Calculate filters by side and opening type and collects the boundary
 * curves. GetEdgesAsCurvesOnCutPositionPlane then reduces those curves to a rectangular loop on
 * the side's bounding plane. From the loop's first corner Calculate picks the length and width
 * sides, then measures depth, distance from the reference side and distance from the beam start. A
 * failed check or a swallowed exception yields an empty list. RectHoleCutParserHundeggerWithAngle
 * reuses this result and reads LengthCurve, LeftSidePlane and CutPositionPlane from it.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.GeometryParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts
{
    public class GeneralRectHoleCutParser : ICutParser
    {
        /// <summary>
        /// Each nested check is a guard. Only when all of them pass is a one-element list returned;
        /// the empty list at the end covers both failed checks and exceptions caught below.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                // Only these four side positions are handled; any other CutPosition falls through
                // to the empty list.
                if (cut.Position == CutPosition.FenceOpSide ||
                    cut.Position == CutPosition.FenceSide ||
                    cut.Position == CutPosition.TableSide ||
                    cut.Position == CutPosition.TopSide)
                {
                    var doc = beamM.E.Document;
                    var cutType = CutInfo.DefinePosibleOpeningCutTypeByFaces(cut);
                    // Any opening type other than these two rectangular ones returns the empty
                    // list.
                    if (cutType == CutType.RectangularHole
                        || cutType == CutType.RectangularOpening)
                    {
                        // Edges lying on the main face are tried first; if they give no curves,
                        // curves lying on the main face's plane are collected instead.
                        List<Edge> edges = FaceInfo.ExtractEagesOnFace(cut.MainFace, cut.CutFaces);
                        List<Curve> curves = edges.AsCurves();
                        if (CollectionUtils.IsNullOrEmptyIList(curves))
                        {
                            curves = FaceInfo.ExtractCurvesOnFacePlane(cut.MainFace, cut.CutFaces);
                        }
                        var cutPositionPlane = beamM.BP.GetBoundingPlaneByPosition(cut.Position);
                        //exclude faces collecting geometry from other faces
                        if (CutParsingHelperUtils.CheckIfFacesArePerpendicularToPositionPlane(
                            cut.CutFaces, cutPositionPlane))
                        {
                            // Null here means the curves did not form a rectangular loop, and
                            // parsing stops with the empty list.
                            var curvesOnCutPositionPlane = GetEdgesAsCurvesOnCutPositionPlane(curves, cutPositionPlane);
                            if (!CollectionUtils.IsNullOrEmptyIList(curvesOnCutPositionPlane))
                            {
                                Plane leftPlane = null;
                                Plane rightPlane = null;
                                // Both side planes are filled by reference and both must be found.
                                // The left normal orders points below, and the right plane gives
                                // the distance from the reference side.
                                beamM.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane,
                                    ref leftPlane, ref rightPlane);
                                if (leftPlane != null && rightPlane != null)
                                {
                                    // Corners are ordered along the beam's Right normal and then
                                    // along the left plane normal. The two curves ending at the
                                    // first corner are passed to GetWHCurves, which splits them
                                    // into length and width sides.
                                    var pointsInOrder = CurveUtils.GetAllPointsOfCurves(curvesOnCutPositionPlane, true);
                                    pointsInOrder = PointUtils.SortPointsByMultipleDirections(pointsInOrder,
                                        beamM.BP.Right.Normal, leftPlane.Normal);
                                    var curvesWithEP = CurveUtils.GetCurvesWithEndPoint(
                                        curvesOnCutPositionPlane, pointsInOrder.FirstOrDefault());
                                    Curve curveW = null;
                                    Curve curveL = null;
                                    CutParsingHelperUtils.GetWHCurves(
                                        curvesWithEP, curvesOnCutPositionPlane, ref curveL, ref curveW);
                                    if (curveL != null && curveW != null)
                                    {
                                        // The length side is rebuilt as a bound line between its
                                        // end points, ordered along the left normal first. Its
                                        // direction then no longer depends on how the edge was
                                        // oriented, and the angle computed in
                                        // RectHoleCutParserHundeggerWithAngle relies on that
                                        // direction.
                                        var curveW_PP = CurveUtils.GetEndPoints(curveL);
                                        curveW_PP = PointUtils.SortPointsByMultipleDirections(curveW_PP,
                                            leftPlane.Normal, beamM.BP.Right.Normal);
                                        curveL = LineUtils.NewLineBound(curveW_PP[0], curveW_PP[1]);
                                        // Depth is measured toward the beam plane whose normal is
                                        // the negated normal of the cut side.
                                        var planeForDepth = beamM.BP.FindPlaneByNormal(
                                            cutPositionPlane.Normal.Negate(), false);
                                        if (planeForDepth != null)
                                        {
                                            // The mean of the loop's points serves as the
                                            // opening's reference point.
                                            var pForDepthCheck = PointUtils.GetMeanPoint(
                                                CurveUtils.GetPointsOfCurves(curvesOnCutPositionPlane,
                                                false, true, false, false));
                                            if (pForDepthCheck != null)
                                            {
                                                // crossMeasP1 is projected from the reference point
                                                // before that point is moved onto the cut-side
                                                // plane.
                                                var crossMeasP1 = ProjectionUtils
                                                .PointProjectionOnPlane(rightPlane, pForDepthCheck);
                                                if (crossMeasP1 != null)
                                                {

                                                    // From here on the reference point lies on the
                                                    // cut-side face. It is used as the insertion point
                                                    // and as the origin for depth and the distance from
                                                    // the reference side.
                                                    pForDepthCheck = ProjectionUtils
                                                        .PointProjectionOnPlane(cutPositionPlane, pForDepthCheck);
                                                    // CalculateDepthPoint sets orientationBreak by
                                                    // reference. When it stays false the cut is typed
                                                    // RectangularHole; otherwise it keeps the type found
                                                    // by the face check.
                                                    var orientationBreak = false;
                                                    var depthPoint = CutParsingHelperUtils
                                                        .CalculateDepthPoint(pForDepthCheck, cutPositionPlane,
                                                        planeForDepth, cut.CutFaces, ref orientationBreak);
                                                    var mRectHoleCutParser = new RectHoleCut(cut);
                                                    mRectHoleCutParser.OpeningLoopOnPositionPlane = curvesOnCutPositionPlane;
                                                    mRectHoleCutParser.Type = cutType;
                                                    if (!orientationBreak) { mRectHoleCutParser.Type = CutType.RectangularHole; }
                                                    mRectHoleCutParser.InsertionPoint = pForDepthCheck;
                                                    mRectHoleCutParser.DistanceFromStart1 = CutParsingHelperUtils
                                                        .DistanceFromStart(pForDepthCheck, beamM.BP.StartPlaneForDistance);
                                                    mRectHoleCutParser.CutPositionPlane = cutPositionPlane;
                                                    mRectHoleCutParser.LeftSidePlane = leftPlane;
                                                    mRectHoleCutParser.RightSidePlane = rightPlane;
                                                    mRectHoleCutParser.DistanceFromReferenceSide =
                                                        pForDepthCheck.DistanceTo(crossMeasP1);
                                                    mRectHoleCutParser.CutDepth = pForDepthCheck.DistanceTo(depthPoint);
                                                    mRectHoleCutParser.DepthPoint = depthPoint;
                                                    mRectHoleCutParser.InsertionPoint = pForDepthCheck;
                                                    // Width and length are the approximate lengths of
                                                    // the two sides chosen by GetWHCurves.
                                                    mRectHoleCutParser.CutWidth = curveW.ApproximateLength;
                                                    mRectHoleCutParser.CutLenght = curveL.ApproximateLength;
                                                    mRectHoleCutParser.WidthCurve = curveW;
                                                    mRectHoleCutParser.LengthCurve = curveL;

                                                    return new List<ICut>() { mRectHoleCutParser };
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch { }
            return new List<ICut>();
        }
        /// <summary>
        /// Returns the opening's boundary as a rectangular loop projected onto cutPositionPlane.
        /// Returns null when the input is empty, no contiguous curves are found, or they are not
        /// rectangular.
        /// </summary>
        public static List<Curve> GetEdgesAsCurvesOnCutPositionPlane(
            List<Curve> loopEdges,
            Plane cutPositionPlane)
        {
            // A new list is built, so the reassignments below work on a list other than the one
            // the caller passed in.
            List<Curve> curves = loopEdges.Select(x => x).ToList();
            List<Curve> curvesOnCutPositionPlane = null;
            if (!CollectionUtils.IsNullOrEmptyIList(curves))
            {
                // With exactly three curves, TryToCloseLoopByOneMissing attempts to close the loop
                // before the contiguity and rectangle checks.
                if (curves.Count == 3)
                {
                    curves = CurveUtils.TryToCloseLoopByOneMissing(curves);
                }

                curvesOnCutPositionPlane = CurveUtils.GetContiguosCurves(curves, false);

                // The rectangle test runs on the curves as found; only loops that pass it are
                // projected onto the plane.
                if (!CollectionUtils.IsNullOrEmptyIList(curvesOnCutPositionPlane)
                    && CurveUtils.IsRectangular(curvesOnCutPositionPlane))
                {
                    curvesOnCutPositionPlane = ProjectionUtils
                    .CurvesProjectionOnPlane(cutPositionPlane, curvesOnCutPositionPlane);
                    return curvesOnCutPositionPlane;
                }
            }
            return null;
        }
    }
}
