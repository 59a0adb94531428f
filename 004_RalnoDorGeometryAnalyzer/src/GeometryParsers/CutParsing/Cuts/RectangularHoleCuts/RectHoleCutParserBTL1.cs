/*
 * Builds one MachineOperation for an opening on one of the four beam sides, either rectangular or
 * round. Calculate checks that the cut faces stand perpendicular to the side's plane and locates
 * the opening's centre. It measures the centre's distances to two side planes and takes depth
 * either from the first cut face hit along the inward normal or from the opposite beam plane. A
 * rectangular opening is then re-measured from the midpoints of its two width sides, which also
 * yields its length and angle to the location line. A round opening returns the centre-based
 * measurements unchanged.
 */
using Autodesk.Revit.DB;
using RalnoDor.Geometry;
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
using RalnoDor.Geometry.Comparers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RectangularHoleCuts
{
    public class RectHoleCutParserBTL1 : ICutParser
    {
        /// <summary>
        /// Failed checks and swallowed exceptions give an empty list, with one exception: when a
        /// RectangularOpening's loop is not contiguous and rectangular, null is returned.
        /// </summary>
        public List<ICut> Calculate(IParsedElement BeamData, CutInfo cut)
        {
            try
            {
                if (cut.Position == CutPosition.FenceOpSide ||
                    cut.Position == CutPosition.FenceSide ||
                    cut.Position == CutPosition.TableSide ||
                    cut.Position == CutPosition.TopSide)
                {
                    var doc = BeamData.E.Document;
                    var cutType = CutInfo.DefinePosibleOpeningCutTypeByFaces(cut);
                    // Any opening type other than None passes this check. The rectangular
                    // measuring at the end only runs for RectangularOpening; a RoundOpening returns
                    // the operation built from its centre.
                    if (cutType != CutType.None)
                    {
                        List<Edge> edges = FaceInfo.ExtractEagesOnFace(cut.MainFace, cut.CutFaces);

                        var cutPositionPlane = BeamData.BP.GetBoundingPlaneByPosition(cut.Position);
                        //exclude faces collecting geometry from other faces
                        if (CutParsingHelperUtils.CheckIfFacesOfEdgesArePerpendicularToPositionPlane(
                            edges, cut.CutFaces, cutPositionPlane))
                        {
                            var curves = EdgeUtils.GetEdgesAsCurves(edges);
                            List<Curve> curvesOnCutPositionPlane = null;
                            if (!CollectionUtils.IsNullOrEmptyIList(curves))
                            {
                                // Only a rectangular opening needs the contiguous loop; for a
                                // round opening curvesOnCutPositionPlane stays null and is stored
                                // as such.
                                if (cutType == CutType.RectangularOpening)
                                {
                                    curvesOnCutPositionPlane = CurveUtils.GetContiguosCurves(curves, false);
                                    if (CollectionUtils.IsNullOrEmptyIList(curvesOnCutPositionPlane)
                                        || !CurveUtils.IsRectangular(curvesOnCutPositionPlane)) { return null; }
                                }
                                CutPosition opositeCutPosition = CutPosition.None;
                                // The plane opposite the cut side is the fallback depth target,
                                // used when no cut face is hit.
                                Plane planeForDepth = CutParsingHelperUtils.GetOpositePlane(
                                    BeamData, cut.Position, ref opositeCutPosition);
                                if (planeForDepth != null)
                                {
                                    Plane crossMeas1Plane = null;
                                    // The returned plane and the plane filled by reference are the
                                    // two side planes that CrossMeas1 and CrossMeas2 are measured
                                    // from.
                                    Plane crossMeasPlane1 = CutParsingHelperUtils
                                        .GetPlaneForOpeningCenterDistanceFromSide(
                                            BeamData, cut.Position, ref crossMeas1Plane);
                                    if (crossMeasPlane1 != null)
                                    {
                                        XYZ centerPoint = null;
                                        // A loop closed on the main face gives the mean of its
                                        // edge points as the centre. Otherwise only a round
                                        // opening can still supply a centre, taken from the first
                                        // edge whose curve is an Arc.
                                        if (FaceInfo.IsClosedLoopOnMainFace(cut.MainFace, cut.CutFaces))
                                        {
                                            centerPoint = PointUtils.GetMeanPoint(EdgeUtils.GetPoints(edges));
                                        }
                                        else if (cutType == CutType.RoundOpening)
                                        {
                                            var arcE = edges.Find(c => c.AsCurve() is Arc);
                                            if (arcE != null)
                                            {
                                                var arc = arcE.AsCurve() as Arc;
                                                if (arc != null) { centerPoint = arc.Center; }
                                            }
                                        }

                                        if (centerPoint != null)
                                        {
                                            var crossMeasP1 = ProjectionUtils.PointProjectionOnPlane(
                                                crossMeasPlane1, centerPoint);
                                            var crossMeasP2 = ProjectionUtils.PointProjectionOnPlane(
                                                crossMeas1Plane, centerPoint);
                                            if (crossMeasP1 != null)
                                            {
                                                // The beam's location line is made unbound, so the
                                                // perpendicular foot of the centre exists even
                                                // outside the beam's length.
                                                var locationLine = LineUtils.MakeLineUnbound(
                                                    BeamData.LC_by_Solids as Line);
                                                XYZ insertionPoint = ProjectionUtils.GetPointProjectedWith90Deg(
                                                   locationLine, centerPoint);
                                                if (insertionPoint != null)
                                                {
                                                    // A line runs from the centre 1000 units along the
                                                    // inward normal. The first cut face it crosses
                                                    // exactly once sets the depth, and per-face
                                                    // exceptions are skipped.
                                                    var endPoint = centerPoint
                                                        + cutPositionPlane.Normal.Negate() * 1000;
                                                    var line = LineUtils.NewLine(centerPoint, endPoint, true);
                                                    var depthPoint = ProjectionUtils.PointProjectionOnPlane(
                                                        planeForDepth, centerPoint);
                                                    // Default depth spans to the opposite plane. For
                                                    // example, on a beam 200 deep with a cut face 80
                                                    // below the top, the line hits that face: depth
                                                    // becomes 80 and breakP turns false, so a
                                                    // rectangular opening is retyped as RectangularHole.
                                                    // With no hit, depth stays 200.
                                                    var depthMeas = centerPoint.DistanceTo(depthPoint);
                                                    var breakP = true;
                                                    foreach (var cF in cut.CutFaces)
                                                    {
                                                        try
                                                        {
                                                            var intP = IntersectionUtils
                                                                .FindIntersectionMethod(line, cF.F);
                                                            if (!CollectionUtils.IsNullOrEmptyIList(intP)
                                                                && intP.Count == 1)
                                                            {
                                                                depthPoint = intP[0];
                                                                depthMeas = centerPoint.DistanceTo(intP[0]);
                                                                breakP = false;
                                                                break;
                                                            }
                                                        }
                                                        catch { }
                                                    }

                                                    var mrcutPart = new MachineOperation(cut);
                                                    mrcutPart.CutEdgesOnCutPositionFace = curvesOnCutPositionPlane;
                                                    mrcutPart.Type = cutType;
                                                    // InsertionPoint is assigned the projected foot here
                                                    // and the centre a few lines below. For a round
                                                    // opening the returned InsertionPoint is therefore
                                                    // the centre, while DistanceFromStart1 comes from
                                                    // the foot on the location line.
                                                    mrcutPart.InsertionPoint = insertionPoint;
                                                    mrcutPart.DistanceFromStart1 = CutParsingHelperUtils
                                                        .DistanceFromStart(insertionPoint, BeamData.BP.StartPlaneForDistance);
                                                    mrcutPart.CutPositionPlane = cutPositionPlane;
                                                    mrcutPart.crossMeasPlane1 = crossMeasPlane1;
                                                    mrcutPart.crossMeasPlane2 = crossMeas1Plane;
                                                    mrcutPart.CrossMeas1 = centerPoint.DistanceTo(crossMeasP1);
                                                    mrcutPart.CrossMeas2 = centerPoint.DistanceTo(crossMeasP2);
                                                    mrcutPart.CutDepth = depthMeas;
                                                    mrcutPart.InsertionPoint = centerPoint;
                                                    mrcutPart.DepthPoint = depthPoint;

                                                    if (cutType == CutType.RectangularOpening)
                                                    {
                                                        if (!breakP) { mrcutPart.Type = CutType.RectangularHole; }
                                                        // The two shortest sides are taken as the width
                                                        // sides. In a 40 by 100 loop these are the two
                                                        // opposite 40 sides, which do not touch.
                                                        curvesOnCutPositionPlane = curvesOnCutPositionPlane
                                                            .OrderBy(x => x.ApproximateLength).ToList();
                                                        Curve curveW1 = curvesOnCutPositionPlane[0];
                                                        Curve curveW2 = curvesOnCutPositionPlane[1];
                                                        // If the two shortest sides are adjacent, as can
                                                        // happen in a square, curveW2 is replaced by a side
                                                        // not connected to curveW1. In a four-sided loop
                                                        // that is the side opposite curveW1.
                                                        if (curveW1.AreConnected(curveW2))
                                                        {
                                                            for (int w = 2; w < curvesOnCutPositionPlane.Count; w++)
                                                            {
                                                                if (curvesOnCutPositionPlane[w].AreConnected(curveW1) == false)
                                                                {
                                                                    curveW2 = curvesOnCutPositionPlane[w];
                                                                }
                                                            }
                                                        }

                                                        var middlePoints = new List<XYZ>()
                                                        {
                                                        CurveUtils.GetMiddlePointOfCurve(curveW1),
                                                        CurveUtils.GetMiddlePointOfCurve(curveW2),
                                                        };
                                                        if (!CollectionUtils.IsNullOrEmptyIList(middlePoints))
                                                        {
                                                            // Midpoints are ordered along the negated normal of
                                                            // crossMeasPlane1, so firstP is a fixed end of the
                                                            // opening's centreline.
                                                            var comp = new XYZ_ByDirectionComparer(
                                                                crossMeasPlane1.Normal.Negate());
                                                            middlePoints.Sort(comp);
                                                            var firstP = middlePoints.First();
                                                            var lastP = middlePoints.Last();
                                                            mrcutPart.CutWidth = curveW1.ApproximateLength;
                                                            // CutLenght is the distance between the width sides'
                                                            // midpoints, and the angle is that of firstP to
                                                            // lastP against the location line direction,
                                                            // measured about the cut-side normal.
                                                            mrcutPart.CutLenght = firstP.DistanceTo(lastP);
                                                            var vector = VectorUtils.GetVector(firstP, lastP);
                                                            mrcutPart.Angle = AngleUtils.RecalculateAngle(
                                                                vector.AngleOnPlaneTo(
                                                                BeamData.LoctionLineDirection(), cutPositionPlane.Normal));
                                                            // Insertion point, start distance and both cross
                                                            // measures are recomputed from firstP, replacing the
                                                            // centre-based values set above.
                                                            insertionPoint = ProjectionUtils.GetPointProjectedWith90Deg(
                                                                locationLine, firstP);
                                                            mrcutPart.InsertionPoint = insertionPoint;
                                                            mrcutPart.DistanceFromStart1 = CutParsingHelperUtils
                                                                .DistanceFromStart(insertionPoint, BeamData.BP.StartPlaneForDistance);
                                                            var proj1 = ProjectionUtils
                                                                .PointProjectionOnPlane(crossMeasPlane1, firstP);
                                                            mrcutPart.CrossMeas1 = proj1.DistanceTo(firstP);
                                                            var proj2 = ProjectionUtils
                                                                .PointProjectionOnPlane(crossMeas1Plane, firstP);
                                                            mrcutPart.CrossMeas2 = proj2.DistanceTo(firstP);
                                                            return new List<ICut>() { mrcutPart };
                                                        }
                                                    }
                                                    else if (cutType == CutType.RoundOpening)
                                                    {
                                                        return new List<ICut>() { mrcutPart };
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
            }
            catch { }
            return new List<ICut>();
        }
    }
}
