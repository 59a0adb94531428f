/*
 * Turns a cut made of two or three planar faces into a single seat-cut record for a beam, or into
 * an empty list when no reading of the faces fits. Calculate dispatches on the face count. Two
 * faces go first to CalculateSeatCutFor2Faces and, when that returns null, to
 * CalculateSeatCutFor2ForIBeam; three faces go to CalculateSeatCutFor3Faces. If nothing comes
 * back, CutInfo.CheckIfCutGoesThrough may propose another position, and the same dispatch is
 * retried with cut.Position temporarily replaced and then restored. The two-face methods take
 * length, depth and insertion point from the lap face's edges that lie on a reference side plane.
 * The three-face method intersects the faces' center planes with a depth plane.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts.Hundegger
{
    /// <summary>
    /// Has no fields, so each call works only on the beam and cut it is given. The cut object is
    /// still changed: Calculate swaps its Position during a retry, and a successful three-face
    /// parse sets its Type and Position.
    /// </summary>
    public class SeatCutParserHundeggerNew1 : ICutParser
    {
        /// <summary>
        /// Returns a list holding at most one SeatCut. It is empty when no attempt produces a cut.
        /// An exception thrown anywhere in the attempts ends them, and the empty list at the end is
        /// returned.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beam, CutInfo cut)
        {
            try
            {
                // Face counts other than 2 or 3 skip both attempt blocks and reach the
                // goes-through check. There the same count test fails again, so the result is an
                // empty list.
                if (cut.CutFaces.Count == 2)
                {
                    // The plain two-face reading is tried first. The I-beam variant below differs
                    // only in its fallback when no lap edge lies on either side plane.
                    var seatCut = CalculateSeatCutFor2Faces(beam, cut);
                    if (seatCut == null)
                    {
                        // Runs only after the plain reading returned null, so the plain result
                        // wins whenever both would succeed.
                        seatCut = CalculateSeatCutFor2ForIBeam(beam, cut);
                    }
                    if (seatCut != null)
                    {
                        return new List<ICut>() { seatCut };
                    }
                }
                else if (cut.CutFaces.Count == 3)
                {
                    var seatCut = CalculateSeatCutFor3Faces(beam, cut);
                    if (seatCut != null)
                    {
                        return new List<ICut>() { seatCut };
                    }

                }

                // Two copies are kept: position restores the cut later, and newPosition is passed
                // by ref so the check can overwrite it.
                var position = cut.Position;
                var newPosition = cut.Position;
                var goesThrough = RalnoDor.GeometryAnalyzer.Models.CutInfo.CheckIfCutGoesThrough(cut, ref newPosition);
                // The retry is skipped when the cut does not go through or the proposed position
                // equals the current one. In either case the helpers would read the same
                // cut.Position and return the same null.
                if (goesThrough && newPosition != position)
                {
                    // The helpers start from cut.Position, so the new position has to be written
                    // onto the cut itself rather than passed as an argument.
                    cut.Position = newPosition;
                    if (cut.CutFaces.Count == 2)
                    {
                        var seatCut = CalculateSeatCutFor2Faces(beam, cut);
                        if (seatCut == null)
                        {
                            seatCut = CalculateSeatCutFor2ForIBeam(beam, cut);
                        }
                        if (seatCut != null)
                        {
                            return new List<ICut>() { seatCut };
                        }
                    }
                    else if (cut.CutFaces.Count == 3)
                    {
                        var seatCut = CalculateSeatCutFor3Faces(beam, cut);
                        if (seatCut != null)
                        {
                            return new List<ICut>() { seatCut };
                        }
                    }
                    ///return cut position to original
                    cut.Position = position;
                }
            }
            catch { }

            return new List<ICut>();
        }

        /// <summary>
        /// Reads a two-face cut as a seat face and a lap face at right angles. It returns null
        /// unless all of these hold: edges of the cut lie on the bounding face at the cut position
        /// and on both side faces, the two face normals are perpendicular, a reference plane and
        /// its opposite plane exist, the lap face has an edge on one of them, and an insertion
        /// point is found.
        /// </summary>
        private SeatCut CalculateSeatCutFor2Faces(IParsedElement beamM, CutInfo cut)
        {
            var doc = beamM.E.Document;
            // The positions of the cut faces. They are used later to flip the seat vector when
            // Right is present and to flip the offset direction when Left is present.
            var positions = cut.HostSolidData.BF.FindCutPositions(cut.CutFaces);
            var pos = cut.Position;
            // pos may be replaced by the goes-through check. From here on every lookup uses pos,
            // not cut.Position.
            var goesThrough = RalnoDor.GeometryAnalyzer.Models.CutInfo.CheckIfCutGoesThrough(cut, positions, ref pos, false);
            Plane leftPlane = null;
            Plane rightPlane = null;
            // Fills the two side planes through the ref arguments. Their normals then give the
            // beam positions whose bounding faces are searched for cut edges.
            beamM.BP.FindLeftRightSidePlanesForCutPossition(pos, ref leftPlane, ref rightPlane);
            var leftPos = beamM.BP.FindPositionByNormal(leftPlane.Normal);
            var rightPos = beamM.BP.FindPositionByNormal(rightPlane.Normal);
            // The bounding plane at the cut position. Its normal is the axis for the seat angle,
            // and depth is measured from this plane.
            var boundingPlaneForBeamCenterFacePlaneIntersection = beamM.BP.GetBoundingPlaneByPosition(pos);


            // Collects the cut-face edges that lie on the bounding face at pos. The first edge of
            // the first connected group decides which face is the seat.
            var edgesOnCenterFaceAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, pos, cut.CutFaces);

            if (!CollectionUtils.IsNullOrEmptyIList(edgesOnCenterFaceAccordingToPosition))
            {
                // With more than one edge, the list is sorted by direction along the beam's
                // location line. This way the group picked later does not depend on the faces' own
                // edge order.
                if (edgesOnCenterFaceAccordingToPosition.Count > 1)
                {
                    var edgeDirectionComparer = new RalnoDor.Geometry.Comparers.EdgeByDirectionComparer(
                        beamM.LoctionLineDirection(), doc, null);
                    edgesOnCenterFaceAccordingToPosition.Sort(edgeDirectionComparer);
                }
            }

            var edgesOnLeftAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, leftPos, cut.CutFaces);
            var edgesOnRightAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, rightPos, cut.CutFaces);


            // The cut must touch the face at pos and both side faces. A cut that reaches only one
            // side falls through to null.
            if (!CollectionUtils.IsNullOrEmptyIList(edgesOnCenterFaceAccordingToPosition) &&
                !CollectionUtils.IsNullOrEmptyIList(edgesOnLeftAccordingToPosition) &&
                !CollectionUtils.IsNullOrEmptyIList(edgesOnRightAccordingToPosition))
            {
                if (rightPlane != null && leftPlane != null)
                {
                    // The angle between the two face normals is measured around the right plane's
                    // normal. Only a perpendicular pair, such as a horizontal seat with a vertical
                    // lap, is accepted.
                    var angleBetween = AngleUtils.RecalculateAngle(cut.CutFaces[0].N.AngleOnPlaneTo(cut.CutFaces[1].N,
                        rightPlane.Normal));
                    if (angleBetween.IsDoublesEqual(Math.PI / 2))
                    {

                        // Connected edges are grouped, and only the first group is used.
                        var edgesGroup = EdgeUtils.GroupConnectedEdges(edgesOnCenterFaceAccordingToPosition);
                        var edges = edgesGroup[0];

                        if (!CollectionUtils.IsNullOrEmptyIList(edges))
                        {
                            ///We find faces
                            var seatFace = FaceInfo.FindFaceByEdge(cut.CutFaces, edges[0]);
                            // With exactly two faces, the face whose GUID differs from the seat
                            // face is the lap face.
                            var lapFace = cut.CutFaces.Find(x => x.GUID != seatFace.GUID);
                            // The edge shared by seat and lap becomes CutWidth.
                            var connectionEdge = FaceInfo.GetConnectionEdge(seatFace, lapFace);
                            var seatVector = seatFace.N;
                            // The seat normal is reversed when a cut face sits on the Right
                            // position. This keeps the angle to the right plane's normal measured
                            // from a consistent side.
                            if (positions.Contains(CutPosition.Right))
                            {
                                seatVector = seatFace.N.Negate();
                            }
                            // The angle from the seat vector to the right plane's normal, measured
                            // around the bounding plane's normal. It is stored unchanged as Angle
                            // and is later folded for the length and offset calculations.
                            var seatAngle = AngleUtils.RecalculateAngle(seatVector.AngleOnPlaneTo(rightPlane.Normal,
                                boundingPlaneForBeamCenterFacePlaneIntersection.Normal));

                            var faceAngle = AngleUtils.GetRealAngle(boundingPlaneForBeamCenterFacePlaneIntersection.Normal, seatFace.N);

                            var areParallel = VectorUtils.AreParallel(lapFace.N, boundingPlaneForBeamCenterFacePlaneIntersection.Normal);

                            var posForLapCut = CutPosition.None;
                            // Picks the reference plane for the lap cut and reports its position
                            // through posForLapCut. That position is needed to look up the
                            // opposite plane next.
                            var plane = CutParsingHelperUtils.GetPlaneForLapCutForDistanceCalculation(beamM, pos, ref posForLapCut);

                            var oppositePlanePos = CutPosition.None;
                            var oppositePlane = CutParsingHelperUtils.GetOpositePlane(beamM, posForLapCut, ref oppositePlanePos);

                            if (plane != null && oppositePlane != null)
                            {

                                // The lap face's edges lying on the reference plane and on the
                                // opposite plane. Either list may be empty, but not both, for the
                                // method to go on.
                                var curves = EdgeUtils.FindEdgesOnPlane(lapFace.EdgesAll, plane);
                                var curves2 = EdgeUtils.FindEdgesOnPlane(lapFace.EdgesAll, oppositePlane);

                                if (!CollectionUtils.IsNullOrEmptyIList(curves) || !CollectionUtils.IsNullOrEmptyIList(curves2))
                                {
                                    // resultCommonCurve collects the chosen lap edge.
                                    // secondaryCurveIsBigger records that it came from the
                                    // opposite plane, which changes how the insertion point is
                                    // found.
                                    Curve resultCommonCurve = null;
                                    bool secondaryCurveIsBigger = false;
                                    if (!CollectionUtils.IsNullOrEmptyIList(curves))
                                    {
                                        resultCommonCurve = curves[0].AsCurve();
                                        // Further edges that are parallel to the running curve
                                        // within 0.01 are joined onto it. Non-parallel ones are
                                        // skipped, and a null join keeps the previous curve.
                                        if (curves.Count > 1)
                                        {
                                            // An exception while joining stops the merge but keeps
                                            // the curve built so far.
                                            try
                                            {
                                                for (int i = 1; i < curves.Count; i++)
                                                {
                                                    if (RalnoDor.Geometry.CurveUtils.AreParallel(resultCommonCurve, curves[i].AsCurve(), 0.01))
                                                    {
                                                        var resultCtemp = RalnoDor.Geometry.CurveUtils.ConnectCurves(resultCommonCurve, curves[i].AsCurve());
                                                        if (resultCtemp != null)
                                                        {
                                                            resultCommonCurve = resultCtemp;
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }

                                        }
                                    }

                                    if (!CollectionUtils.IsNullOrEmptyIList(curves2))
                                    {
                                        // The opposite-side edge replaces the current curve only
                                        // when there is none or it is longer beyond the
                                        // IsDoublesEqual tolerance. For example, 0.5 on the main
                                        // side against 0.8 on the opposite side switches to the
                                        // opposite side; equal lengths keep the main one.
                                        if (resultCommonCurve is null || (resultCommonCurve != null && resultCommonCurve.ApproximateLength < curves2[0].ApproximateLength && !resultCommonCurve.ApproximateLength.IsDoublesEqual(curves2[0].ApproximateLength)))
                                        {
                                            resultCommonCurve = curves2[0].AsCurve();
                                            secondaryCurveIsBigger = true;
                                        }

                                        // The merge runs against whatever curve is current. When
                                        // the main curve was kept, parallel opposite-side edges
                                        // may therefore be joined onto it.
                                        if (curves2.Count > 1)
                                        {
                                            try
                                            {
                                                for (int i = 1; i < curves2.Count; i++)
                                                {
                                                    if (RalnoDor.Geometry.CurveUtils.AreParallel(resultCommonCurve, curves2[i].AsCurve(), 0.01))
                                                    {
                                                        var resultCtemp = RalnoDor.Geometry.CurveUtils.ConnectCurves(resultCommonCurve, curves2[i].AsCurve());
                                                        if (resultCtemp != null)
                                                        {
                                                            resultCommonCurve = resultCtemp;
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                    XYZ p = null;

                                    // When the main-side curve is used, its midpoint already lies
                                    // on the reference plane and serves as the insertion point.
                                    if (!secondaryCurveIsBigger)
                                    {
                                        p = CurveUtils.GetMiddlePointOfCurve(resultCommonCurve);
                                    }
                                    else
                                    {
                                        // The seat angle is folded to at most a right angle, for
                                        // example 120° becomes 60°, so the tangent below stays
                                        // positive.
                                        var aTemp = seatAngle;
                                        if (!aTemp.IsDoublesEqual(Math.PI / 2) && aTemp > Math.PI / 2)
                                        {
                                            aTemp = Math.PI - seatAngle;
                                        }

                                        var pSecodary = CurveUtils.GetMiddlePointOfCurve(resultCommonCurve);
                                        // The opposite-side midpoint is projected onto the
                                        // reference plane. Dividing the gap by tan(aTemp) slides
                                        // the point along the beam: a gap of 0.2 at 45° gives 0.2,
                                        // and at 60° about 0.115.
                                        var po = ProjectionUtils.PointProjectionOnPlane(plane, pSecodary);
                                        var distance = pSecodary.DistanceTo(po) / Math.Tan(aTemp);

                                        var dirByNormalCrosss = beamM.LoctionLineDirection();
                                        // The slide runs along the location line, reversed when a
                                        // cut face sits on the Left position.
                                        if (positions.Contains(CutPosition.Left))
                                        {
                                            dirByNormalCrosss = beamM.LoctionLineDirection().Negate();
                                        }
                                        p = po + dirByNormalCrosss * distance;

                                    }

                                    if (resultCommonCurve != null)
                                    {
                                        ///Create seat cut
                                        var seatCut = new SeatCut(cut);
                                        seatCut.Position = pos;
                                        // The curve midpoint, taken at normalized parameter 0.5,
                                        // is projected onto the bounding plane. The distance
                                        // between the two points is the cut depth.
                                        var projectedCurve = ProjectionUtils.PointProjectionOnPlane(boundingPlaneForBeamCenterFacePlaneIntersection,
                                            resultCommonCurve.Evaluate(0.5, true));
                                        seatCut.CenterFace = lapFace;
                                        seatCut.CutDepth = resultCommonCurve.Evaluate(0.5, true).DistanceTo(projectedCurve);
                                        seatCut.Angle = seatAngle;
                                        // The rotation angle is the real angle between the
                                        // bounding plane's normal and the lap face normal.
                                        seatCut.RotationAngle = AngleUtils.GetRealAngle(boundingPlaneForBeamCenterFacePlaneIntersection.Normal, lapFace.N);
                                        seatCut.Type = RalnoDor.GeometryAnalyzer.Enums.CutType.SeatCut;
                                        // The raw length is the curve length plus a fixed
                                        // constant. It is then scaled by the sine of the folded
                                        // seat angle.
                                        seatCut.CutLenght = resultCommonCurve.ApproximateLength + 0.0032808398950131233;
                                        seatCut.CutWidth = connectionEdge.ApproximateLength;

                                        // The fold changes only the local seatAngle, because
                                        // seatCut.Angle already holds the unfolded value. For
                                        // example, length 1.0 at 120° folds to 60° and becomes
                                        // about 0.866.
                                        if (!seatAngle.IsDoublesEqual(Math.PI / 2) && seatAngle > Math.PI / 2)
                                        {
                                            seatAngle = Math.PI - seatCut.Angle;
                                        }
                                        seatCut.CutLenght *= Math.Sin(seatAngle);

                                        // Without an insertion point nothing is returned here, and
                                        // the method ends with null.
                                        if (p != null)
                                        {
                                            seatCut.InsertionPoint = p;
                                            // The distance is measured from the beam's start plane
                                            // to the insertion point.
                                            seatCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(p, beamM.BP.StartPlaneForDistance);
                                            return seatCut;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same reading as CalculateSeatCutFor2Faces, except that the lap edges are copied into
        /// curve lists. When neither side plane holds a lap edge, edges projected onto the
        /// reference plane are used instead.
        /// </summary>
        private SeatCut CalculateSeatCutFor2ForIBeam(IParsedElement beamM, CutInfo cut)
        {
            var doc = beamM.E.Document;
            // Same position lookup and goes-through adjustment as the plain two-face method. Only
            // pos is used afterwards.
            var positions = cut.HostSolidData.BF.FindCutPositions(cut.CutFaces);
            var pos = cut.Position;
            var goesThrough = RalnoDor.GeometryAnalyzer.Models.CutInfo.CheckIfCutGoesThrough(cut, positions, ref pos, false);
            Plane leftPlane = null;
            Plane rightPlane = null;
            beamM.BP.FindLeftRightSidePlanesForCutPossition(pos, ref leftPlane, ref rightPlane);
            var leftPos = beamM.BP.FindPositionByNormal(leftPlane.Normal);
            var rightPos = beamM.BP.FindPositionByNormal(rightPlane.Normal);
            var boundingPlaneForBeamCenterFacePlaneIntersection = beamM.BP.GetBoundingPlaneByPosition(pos);


            // Edges on the bounding face at pos decide the seat face, in the same way as in the
            // plain method.
            var edgesOnCenterFaceAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, pos, cut.CutFaces);

            if (!CollectionUtils.IsNullOrEmptyIList(edgesOnCenterFaceAccordingToPosition))
            {
                if (edgesOnCenterFaceAccordingToPosition.Count > 1)
                {
                    var edgeDirectionComparer = new RalnoDor.Geometry.Comparers.EdgeByDirectionComparer(
                        beamM.LoctionLineDirection(), doc, null);
                    edgesOnCenterFaceAccordingToPosition.Sort(edgeDirectionComparer);
                }
            }

            var edgesOnLeftAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, leftPos, cut.CutFaces);
            var edgesOnRightAccordingToPosition = CutParsingHelperUtils.FindEdgesOnBoundigFacesByPosition(beamM.BF, rightPos, cut.CutFaces);


            // All three edge lists must be non-empty before the angle test runs.
            if (!CollectionUtils.IsNullOrEmptyIList(edgesOnCenterFaceAccordingToPosition) &&
                !CollectionUtils.IsNullOrEmptyIList(edgesOnLeftAccordingToPosition) &&
                !CollectionUtils.IsNullOrEmptyIList(edgesOnRightAccordingToPosition))
            {
                if (rightPlane != null && leftPlane != null)
                {
                    // Only perpendicular face pairs, measured around the right plane's normal, are
                    // read as seat and lap.
                    var angleBetween = AngleUtils.RecalculateAngle(cut.CutFaces[0].N.AngleOnPlaneTo(cut.CutFaces[1].N,
                        rightPlane.Normal));
                    if (angleBetween.IsDoublesEqual(Math.PI / 2))
                    {

                        var edgesGroup = EdgeUtils.GroupConnectedEdges(edgesOnCenterFaceAccordingToPosition);
                        var edges = edgesGroup[0];

                        if (!CollectionUtils.IsNullOrEmptyIList(edges))
                        {
                            ///We find faces
                            var seatFace = FaceInfo.FindFaceByEdge(cut.CutFaces, edges[0]);
                            var lapFace = cut.CutFaces.Find(x => x.GUID != seatFace.GUID);
                            var connectionEdge = FaceInfo.GetConnectionEdge(seatFace, lapFace);
                            var seatVector = seatFace.N;
                            // The seat normal is reversed for a Right position, as in the plain
                            // method.
                            if (positions.Contains(CutPosition.Right))
                            {
                                seatVector = seatFace.N.Negate();
                            }
                            var seatAngle = AngleUtils.RecalculateAngle(seatVector.AngleOnPlaneTo(rightPlane.Normal,
                                boundingPlaneForBeamCenterFacePlaneIntersection.Normal));

                            var faceAngle = AngleUtils.GetRealAngle(boundingPlaneForBeamCenterFacePlaneIntersection.Normal, seatFace.N);

                            var areParallel = VectorUtils.AreParallel(lapFace.N, boundingPlaneForBeamCenterFacePlaneIntersection.Normal);

                            var posForLapCut = CutPosition.None;
                            // Reference plane and opposite plane for collecting the lap edges.
                            var plane = CutParsingHelperUtils.GetPlaneForLapCutForDistanceCalculation(beamM, pos, ref posForLapCut);

                            var oppositePlanePos = CutPosition.None;
                            var oppositePlane = CutParsingHelperUtils.GetOpositePlane(beamM, posForLapCut, ref oppositePlanePos);


                            if (plane != null && oppositePlane != null)
                            {
                                // Working lists of curves. They let the projected fallback curves
                                // below join the same merge logic as real edges.
                                var mainSideCurves = new List<Curve>();
                                var secondarySideCurves = new List<Curve>();
                                var curves = EdgeUtils.FindEdgesOnPlane(lapFace.EdgesAll, plane);
                                var curves2 = EdgeUtils.FindEdgesOnPlane(lapFace.EdgesAll, oppositePlane);
                                if (!curves.IsNullOrEmptyIList())
                                {
                                    curves.ForEach(x => mainSideCurves.Add(x.AsCurve()));
                                }

                                if (!curves2.IsNullOrEmptyIList())
                                {
                                    curves2.ForEach(x => secondarySideCurves.Add(x.AsCurve()));
                                }

                                // Fallback: each lap edge is projected onto the reference plane
                                // and kept only if its length is unchanged within tolerance, which
                                // means it runs parallel to that plane. An edge of 0.3 parallel to
                                // the plane stays 0.3 and is kept; one at 60° to it shrinks to
                                // 0.15 and is dropped.
                                if (mainSideCurves.IsNullOrEmptyIList() && secondarySideCurves.IsNullOrEmptyIList())
                                {
                                    foreach (var item in lapFace.EdgesAll)
                                    {
                                        Curve projected = ProjectionUtils.CurveProjectionOnPlane(item.AsCurve(), plane);
                                        if (projected != null && projected.ApproximateLength.IsDoublesEqual(item.AsCurve().ApproximateLength))
                                        {
                                            // Projected curves that match an already kept one in
                                            // either direction are not added twice.
                                            if (!mainSideCurves.Any(x => RalnoDor.Geometry.CurveUtils.IsCurvesEqualAnyDirection(x, projected, RalnoDor.Geometry.CurveUtils.Tolerance)))
                                            {
                                                mainSideCurves.Add(projected);
                                            }
                                        }
                                    }
                                }
                                // From here the choice of curve, the merge and the seat-cut fields
                                // follow the same rules as in CalculateSeatCutFor2Faces.
                                if (!CollectionUtils.IsNullOrEmptyIList(mainSideCurves) || !CollectionUtils.IsNullOrEmptyIList(secondarySideCurves))
                                {
                                    Curve resultCommonCurve = null;
                                    bool secondaryCurveIsBigger = false;
                                    if (!CollectionUtils.IsNullOrEmptyIList(mainSideCurves))
                                    {
                                        resultCommonCurve = mainSideCurves[0];
                                        if (mainSideCurves.Count > 1)
                                        {
                                            try
                                            {
                                                for (int i = 1; i < mainSideCurves.Count; i++)
                                                {
                                                    if (RalnoDor.Geometry.CurveUtils.AreParallel(resultCommonCurve, mainSideCurves[i], 0.01))
                                                    {
                                                        var resultCtemp = RalnoDor.Geometry.CurveUtils.ConnectCurves(resultCommonCurve, mainSideCurves[i]);
                                                        if (resultCtemp != null)
                                                        {
                                                            resultCommonCurve = resultCtemp;
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }

                                        }
                                    }

                                    if (!CollectionUtils.IsNullOrEmptyIList(secondarySideCurves))
                                    {
                                        // A strictly longer opposite-side curve, beyond tolerance,
                                        // wins and sets the flag that changes the insertion-point
                                        // calculation.
                                        if (resultCommonCurve is null || (resultCommonCurve != null && resultCommonCurve.ApproximateLength < secondarySideCurves[0].ApproximateLength && !resultCommonCurve.ApproximateLength.IsDoublesEqual(secondarySideCurves[0].ApproximateLength)))
                                        {
                                            resultCommonCurve = secondarySideCurves[0];
                                            secondaryCurveIsBigger = true;
                                        }

                                        if (secondarySideCurves.Count > 1)
                                        {
                                            try
                                            {
                                                for (int i = 1; i < secondarySideCurves.Count; i++)
                                                {
                                                    if (RalnoDor.Geometry.CurveUtils.AreParallel(resultCommonCurve, secondarySideCurves[i], 0.01))
                                                    {
                                                        var resultCtemp = RalnoDor.Geometry.CurveUtils.ConnectCurves(resultCommonCurve, secondarySideCurves[i]);
                                                        if (resultCtemp != null)
                                                        {
                                                            resultCommonCurve = resultCtemp;
                                                        }
                                                    }
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                    XYZ p = null;

                                    if (!secondaryCurveIsBigger)
                                    {
                                        p = CurveUtils.GetMiddlePointOfCurve(resultCommonCurve);
                                    }
                                    else
                                    {
                                        // The folded angle keeps the tangent positive for the
                                        // along-beam offset from the reference plane.
                                        var aTemp = seatAngle;
                                        if (!aTemp.IsDoublesEqual(Math.PI / 2) && aTemp > Math.PI / 2)
                                        {
                                            aTemp = Math.PI - seatAngle;
                                        }

                                        var pSecodary = CurveUtils.GetMiddlePointOfCurve(resultCommonCurve);
                                        var po = ProjectionUtils.PointProjectionOnPlane(plane, pSecodary);
                                        // Perpendicular gap to the reference plane divided by tan
                                        // of the folded angle gives the slide along the location
                                        // line.
                                        var distance = pSecodary.DistanceTo(po) / Math.Tan(aTemp);

                                        var dirByNormalCrosss = beamM.LoctionLineDirection();
                                        if (positions.Contains(CutPosition.Left))
                                        {
                                            dirByNormalCrosss = beamM.LoctionLineDirection().Negate();
                                        }
                                        p = po + dirByNormalCrosss * distance;

                                    }

                                    if (resultCommonCurve != null)
                                    {
                                        ///Create seat cut
                                        var seatCut = new SeatCut(cut);
                                        seatCut.Position = pos;
                                        var projectedCurve = ProjectionUtils.PointProjectionOnPlane(boundingPlaneForBeamCenterFacePlaneIntersection,
                                            resultCommonCurve.Evaluate(0.5, true));
                                        seatCut.CenterFace = lapFace;
                                        // Depth is the distance from the curve midpoint to its
                                        // projection on the bounding plane.
                                        seatCut.CutDepth = resultCommonCurve.Evaluate(0.5, true).DistanceTo(projectedCurve);
                                        seatCut.Angle = seatAngle;
                                        seatCut.RotationAngle = AngleUtils.GetRealAngle(boundingPlaneForBeamCenterFacePlaneIntersection.Normal, lapFace.N);
                                        seatCut.Type = RalnoDor.GeometryAnalyzer.Enums.CutType.SeatCut;
                                        // Length is the curve length plus the constant, then
                                        // scaled below by the sine of the folded angle.
                                        seatCut.CutLenght = resultCommonCurve.ApproximateLength + 0.0032808398950131233;
                                        seatCut.CutWidth = connectionEdge.ApproximateLength;

                                        // Folding changes only the local angle; seatCut.Angle
                                        // keeps the value measured above.
                                        if (!seatAngle.IsDoublesEqual(Math.PI / 2) && seatAngle > Math.PI / 2)
                                        {
                                            seatAngle = Math.PI - seatCut.Angle;
                                        }
                                        seatCut.CutLenght *= Math.Sin(seatAngle);

                                        if (p != null)
                                        {
                                            seatCut.InsertionPoint = p;
                                            seatCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(p, beamM.BP.StartPlaneForDistance);
                                            return seatCut;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Reads a three-face cut as two opposite walls with a middle face between them. The whole
        /// body sits in a try block, so any exception gives null.
        /// </summary>
        private SeatCut CalculateSeatCutFor3Faces(IParsedElement BeamData, CutInfo cut)
        {
            try
            {
                if (cut.CutFaces.Count == 3)
                {
                    var doc = BeamData.E.Document;
                    // Faces are ordered by their centers, starting from the beam's start point,
                    // along the right plane's normal. faces[1] is the middle face and faces[0] and
                    // faces[2] are the outer ones.
                    var faces = FaceInfo.OrderFacesByDirectionByFaceCenterCorrect(cut.CutFaces,
                                    BeamData.Start_P_by_Solids(), BeamData.BP.Right.Normal, null);
                    // Only cuts whose outer faces have opposite normals, like the two walls of a
                    // notch, are read as seat cuts.
                    if (faces[0].N.IsAlmostEqualTo(faces[2].N.Negate()))
                    {
                        var positions = cut.HostSolidData.BF.FindCutPositions(cut.CutFaces);
                        var pos = cut.Position;
                        // pos may be replaced by the goes-through check and is used for every
                        // plane lookup below.
                        var goesThrough = RalnoDor.GeometryAnalyzer.Models.CutInfo.CheckIfCutGoesThrough(cut, positions, ref pos, false);
                        Plane leftPlane = null;
                        Plane rightPlane = null;
                        CutParsingHelperUtils.GetCutSidePlanes(pos, BeamData.BP, ref leftPlane, ref rightPlane);
                        var boundingPlaneForBeamCenterFacePlaneIntersection = BeamData.BP.GetBoundingPlaneByPosition(pos);
                        if (boundingPlaneForBeamCenterFacePlaneIntersection != null)
                        {
                            // Only these four positions are handled. Any other position returns
                            // null.
                            if (pos == CutPosition.FenceOpSide || pos == CutPosition.FenceSide || pos == CutPosition.TableSide || pos == CutPosition.TopSide)
                            {
                                // The depth plane found from the bounding plane with the right
                                // plane as reference. All three face center planes are cut by it.
                                var planeForDepthByCenterFacePlaneInstersetion = BeamData.BP.FindPlaneWith90DegAngleToPlaneInRegardsOfRightPlane(boundingPlaneForBeamCenterFacePlaneIntersection);
                                if (planeForDepthByCenterFacePlaneInstersetion != null)
                                {
                                    // A plane of the beam whose normal is opposite to the depth
                                    // plane must exist for the method to continue.
                                    var planeForDepthPlus10 = BeamData.BP.AllPlanes.Find(x => x.Normal.Negate().IsAlmostEqualTo(planeForDepthByCenterFacePlaneInstersetion.Normal));
                                    if (planeForDepthPlus10 != null)
                                    {
                                        // Intersecting each face's center plane with the depth
                                        // plane gives one line per face.
                                        var centerPlaneCentralLine = IntersectionUtils.PlanePlaneIntersection(faces[1].PlaneByCenter, planeForDepthByCenterFacePlaneInstersetion);
                                        if (centerPlaneCentralLine != null)
                                        {
                                            var mainPlaneCentralLine = IntersectionUtils.PlanePlaneIntersection(faces[0].PlaneByCenter, planeForDepthByCenterFacePlaneInstersetion);
                                            var secondaryPlaneCentralLine = IntersectionUtils.PlanePlaneIntersection(faces[2].PlaneByCenter, planeForDepthByCenterFacePlaneInstersetion);
                                            if (mainPlaneCentralLine != null && secondaryPlaneCentralLine != null)
                                            {
                                                // Where each wall line meets the middle face's line
                                                // gives the two corners of the seat in the depth
                                                // plane. Their distance and midpoint drive the
                                                // length, depth and insertion point.
                                                var mainInsertPoint = IntersectionUtils.GetCurvesIntersectionPoint(mainPlaneCentralLine, centerPlaneCentralLine, null);
                                                var secondaryInsertPoint = IntersectionUtils.GetCurvesIntersectionPoint(secondaryPlaneCentralLine, centerPlaneCentralLine, null);
                                                if (mainInsertPoint != null && secondaryInsertPoint != null)
                                                {

                                                    // Looks for the plane of the beam whose normal is
                                                    // opposite to faces[0]'s positive offset plane.
                                                    var otherSidePlaneForFace1 = BeamData.BP.AllPlanes.Find(x => x.Normal.Negate().IsAlmostEqualTo(faces[0].OffsetPlanePositive.Normal));
                                                    if (otherSidePlaneForFace1 != null)
                                                    {
                                                        var linePlane0_1 = IntersectionUtils.PlanePlaneIntersection(faces[0].PlaneByCenter, otherSidePlaneForFace1);
                                                        var linePlane0_2 = IntersectionUtils.PlanePlaneIntersection(faces[0].PlaneByCenter, boundingPlaneForBeamCenterFacePlaneIntersection);
                                                        if (linePlane0_1 != null && linePlane0_2 != null)
                                                        {
                                                            // Two points on faces[0]'s center plane: one on the
                                                            // depth plane's line, one on the opposite side
                                                            // plane's line, both along its trace in the bounding
                                                            // plane. The vector between them is the wall's
                                                            // direction.
                                                            var thickness_dir_p1 = IntersectionUtils.GetCurvesIntersectionPoint(mainPlaneCentralLine, linePlane0_2, null);
                                                            var thickness_dir_p2 = IntersectionUtils.GetCurvesIntersectionPoint(linePlane0_1, linePlane0_2, null);

                                                            if (thickness_dir_p1 != null && thickness_dir_p2 != null)
                                                            {


                                                                // The bevel angle is measured from the cross product
                                                                // of the depth and bounding normals to that wall
                                                                // direction, around the negated bounding normal.
                                                                var bevelDir = VectorUtils.GetCrossProduct(planeForDepthByCenterFacePlaneInstersetion.Normal, boundingPlaneForBeamCenterFacePlaneIntersection.Normal).Normalize();
                                                                var bevelDirByLine = VectorUtils.GetVector(thickness_dir_p1, thickness_dir_p2);
                                                                var bevelAngle = bevelDir.AngleOnPlaneTo(bevelDirByLine, boundingPlaneForBeamCenterFacePlaneIntersection.Normal.Negate());
                                                                ///Create Cut
                                                                cut.Type = CutType.SeatCut;
                                                                cut.Position = pos;
                                                                var seatCut = new SeatCut(cut);
                                                                seatCut.Type = CutType.SeatCut;
                                                                seatCut.CenterFace = faces[1];
                                                                // Width comes from the edge shared by the middle
                                                                // face and faces[2], otherwise from the edge shared
                                                                // with faces[0]. If neither exists, CutWidth is left
                                                                // as the constructor set it.
                                                                var faceConnectionE01 = FaceInfo.GetConnectionEdge(faces[1], faces[2]);
                                                                if (faceConnectionE01 == null)
                                                                {
                                                                    faceConnectionE01 = FaceInfo.GetConnectionEdge(faces[1], faces[0]);
                                                                }
                                                                if (faceConnectionE01 != null)
                                                                {
                                                                    seatCut.CutWidth = faceConnectionE01.ApproximateLength;
                                                                }
                                                                seatCut.Angle = bevelAngle;
                                                                // Bevel and rotation are set only when the middle
                                                                // face is tilted against the bounding plane. A
                                                                // middle face parallel to it leaves both as the
                                                                // constructor set them.
                                                                if (!boundingPlaneForBeamCenterFacePlaneIntersection.Normal.IsAlmostEqualTo(faces[1].N))
                                                                {
                                                                    // The middle face normal is projected onto the left
                                                                    // plane. Its angle from the bounding normal,
                                                                    // measured around the left normal, gives the bevel.
                                                                    var seatFaceVector = VectorUtils.GetVectorOnPlane(faces[1].N, BeamData.BP.Left).Normalize();
                                                                    var bevelAngleNew = boundingPlaneForBeamCenterFacePlaneIntersection.Normal.AngleOnPlaneTo(
                                                                        seatFaceVector, BeamData.BP.Left.Normal);

                                                                    // Bevel is kept within a quarter turn either side of
                                                                    // zero: under 90° it is used as is, and from 270° to
                                                                    // 360° it is shifted down by a full turn, for
                                                                    // example 350° becomes -10°. Values between 90° and
                                                                    // 270° leave Bevel unset.
                                                                    if (bevelAngleNew < Math.PI / 2)
                                                                    {
                                                                        seatCut.Bevel = bevelAngleNew;
                                                                    }
                                                                    else if (bevelAngleNew.IsMoreOrEqual((3 * Math.PI) / 2) && bevelAngleNew.IsLessOrEqual(2 * Math.PI))
                                                                    {
                                                                        bevelAngleNew = bevelAngleNew - 2 * Math.PI;
                                                                        seatCut.Bevel = bevelAngleNew;
                                                                    }

                                                                    // The normal of faces[0] is projected onto the depth
                                                                    // plane and then onto the bounding plane. The angle
                                                                    // between the two projections, around the depth
                                                                    // normal, is the rotation.
                                                                    var mainFaceVector = VectorUtils.GetVectorOnPlane(faces[0].N, planeForDepthByCenterFacePlaneInstersetion).Normalize();
                                                                    var anotherFaceVector = VectorUtils.GetVectorOnPlane(mainFaceVector, boundingPlaneForBeamCenterFacePlaneIntersection).Normalize();
                                                                    var rotationAngle = mainFaceVector.AngleOnPlaneTo(
                                                                        anotherFaceVector, planeForDepthByCenterFacePlaneInstersetion.Normal);

                                                                    // Rotation uses the same range rule as the bevel:
                                                                    // under 90° kept, 270° to 360° shifted by a full
                                                                    // turn, anything else left unset.
                                                                    if (rotationAngle < Math.PI / 2)
                                                                    {
                                                                        seatCut.RotationAngle = rotationAngle;
                                                                    }
                                                                    else if (rotationAngle.IsMoreOrEqual((3 * Math.PI) / 2) && rotationAngle.IsLessOrEqual(2 * Math.PI))
                                                                    {
                                                                        rotationAngle = rotationAngle - 2 * Math.PI;
                                                                        seatCut.RotationAngle = rotationAngle;
                                                                    }

                                                                }
                                                                // Length is the corner-to-corner distance scaled by
                                                                // the sine of Angle. For example, corners 0.4 apart
                                                                // at 60° give about 0.346.
                                                                seatCut.CutLenght = mainInsertPoint.DistanceTo(secondaryInsertPoint);
                                                                seatCut.CutLenght *= Math.Sin(seatCut.Angle);

                                                                // The insertion point is the midpoint of the two
                                                                // corners. Its distance to the bounding plane is the
                                                                // cut depth.
                                                                var insertionPoint = PointUtils.GetMiddlePoint(mainInsertPoint,
                                                                    secondaryInsertPoint);
                                                                var TopPlaneProjectionPoint = ProjectionUtils.PointProjectionOnPlane(boundingPlaneForBeamCenterFacePlaneIntersection, insertionPoint);
                                                                seatCut.CutDepth = insertionPoint.DistanceTo(TopPlaneProjectionPoint);
                                                                seatCut.InsertionPoint = insertionPoint;
                                                                // The distance is measured from the beam's start
                                                                // plane to that midpoint.
                                                                seatCut.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(insertionPoint,
                                                            BeamData.BP.StartPlaneForDistance);

                                                                return seatCut;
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
                }
            }
            catch { }
            return null;
        }
    }
}
