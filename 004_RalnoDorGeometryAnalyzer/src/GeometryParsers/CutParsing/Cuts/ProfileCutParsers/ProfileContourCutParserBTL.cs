/*
 * Builds a profile-contour cut for BTL output. The side plane is picked first, from the first cut
 * face's normal. The left plane for that side then serves as the projection plane and sets the
 * reported position. Edges of the cut faces that lie on the cut-side plane and on its opposite
 * plane are flattened onto that left plane. The set with the larger summed distance to the side
 * plane becomes the profile. Calculate wraps CreateProfileContour and returns zero or one cut, and
 * any exception or missing plane yields no cut.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.Analyzers;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;
using RalnoDor.Geometry.Extensions;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ProfileCutParsers
{
    public class ProfileContourCutParserBTL : ICutParser
    {
        /// <summary>
        /// Returns a list of at most one cut. An exception or a null contour gives an empty list,
        /// never null.
        /// </summary>
        public List<ICut> Calculate(IParsedElement beam, CutInfo cut)
        {
            try
            {
                List<ICut> cuts = new List<ICut>();
                var profileContour = CreateProfileContour(beam, cut);
                if (profileContour != null)
                {
                    cuts.Add(profileContour as ICut);
                }
                return cuts;
            }
            catch
            {
            }
            return new List<ICut>();
        }

        /// <summary>
        /// Returns null when no side, no left and right planes, or no edges on either plane are
        /// found, or when any step throws.
        /// </summary>
        public ProfileContourCut CreateProfileContour(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                var cutPosition = cut.Position;

                // cut.Position is used as given, with no priority step, so a fence-side cut uses
                // the fence plane pair.
                var cutPositionPlane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cutPosition);
                var cutPositionOp = CutInfo.GetOpositePosition(cutPosition);
                var cutPositionOpPlane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cutPositionOp);

                CutPosition filteredPosition;
                // Among the cut side, its opposite, Right and Left, this picks the bounding plane
                // whose normal is closest in angle to the first face's normal. filteredPosition is
                // None when nothing matches.
                var sidePlane = cut.HostSolidData.BP.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(cut.CutFaces[0].N, out filteredPosition, new List<CutPosition>() { cutPosition, cutPositionOp, CutPosition.Right, CutPosition.Left }, true);
                if (filteredPosition != CutPosition.None)
                {
                    Plane startLeft = null;
                    Plane startRight = null;
                    cut.HostSolidData.BP.FindLeftRightSidePlanesForCutPossition(filteredPosition, ref startLeft, ref startRight);
                    if (startLeft != null && startRight != null)
                    {
                        // Both edge sets are flattened onto startLeft, so depths and the profile
                        // are expressed in that plane.
                        List<Curve> contourCurves = startLeft.Project(GetCurvesOnPlane(cut.CutFaces, cutPositionPlane, beamM.Doc.Application.ShortCurveTolerance));
                        List<Curve> contourOpCurves = startLeft.Project(GetCurvesOnPlane(cut.CutFaces, cutPositionOpPlane, beamM.Doc.Application.ShortCurveTolerance));
                        if (!contourCurves.IsNullOrEmptyIList() && !contourOpCurves.IsNullOrEmptyIList())
                        {
                            // The reported position is the host side whose normal matches
                            // startLeft. Its opposite fills the last slot of the BoundingPlanes
                            // built below.
                            var startPlaneCutSide = cut.HostSolidData.BP.FindPositionByNormal(startLeft.Normal);
                            var startPlaneCutOpPosition = CutInfo.GetOpositePosition(startPlaneCutSide);

                            double contourDepth = 0;
                            var contourPoints = startLeft.Project(CurveUtils.GetAllPointsOfCurves(contourCurves));
                            // Depths are sums of point distances to the side plane, so the number
                            // of points also counts. On a tie, the cut-side contour is used.
                            contourPoints.ForEach(p => contourDepth += p.DistanceTo(sidePlane));

                            double contourOpDepth = 0;
                            var contourOpPoints = startLeft.Project(CurveUtils.GetAllPointsOfCurves(contourOpCurves));
                            contourOpPoints.ForEach(p => contourOpDepth += p.DistanceTo(sidePlane));

                            //get outer contour as depth path
                            //if side plane is facing outwards then it is always contour of bigger depth

                            var cutDepthPoints = contourDepth.IsDoubleEqual(contourOpDepth) || contourDepth > contourOpDepth ? contourPoints : contourOpPoints;
                            var depthCurves = contourDepth.IsDoubleEqual(contourOpDepth) || contourDepth > contourOpDepth ? contourCurves : contourOpCurves;

                            var pc = new ProfileContourCut();
                            pc.CutData = cut;
                            pc.Position = startPlaneCutSide;
                            pc.Type = CutType.ProfileCotour;
                            pc.GoesThrough = CutInfo.CheckIfCutGoesThrough(cut);

                            cutDepthPoints = cutDepthPoints.OrderPoints(beamM.BP.StartPlaneForDistance.Normal.Negate());
                            // After ordering along the negated start-plane normal, point [0] gives
                            // DistanceFromStart1 and anchors the curve loop.
                            pc.DistanceFromStart1 = cutDepthPoints[0].DistanceFromStart(beamM.BP.StartPlaneForDistance);

                            var startCurve = depthCurves.GetCurveByEndPointEqualToPoint(cutDepthPoints[0]);
                            // The start curve is turned when needed so that it begins at the start
                            // point before the loop is traced.
                            if (!startCurve.GetEndPoint(0).ArePointsEqual(cutDepthPoints[0]))
                            {
                                startCurve = startCurve.CreateReversed();
                            }
                            pc.ProfileCurves = CurvesAnalyzer.FindContourLoopAndReverse(startCurve, depthCurves);
                            // CutDepth is the gap between the host's two opposite planes, not the
                            // contour depth.
                            pc.CutDepth = cutPositionPlane.DistanceTo(cutPositionOpPlane);

                            // The points are ordered again, now along the side-plane normal. The
                            // new point [0] gives the reference-side distance, so it can differ
                            // from the start point used above.
                            cutDepthPoints = cutDepthPoints.OrderPoints(sidePlane.Normal);
                            pc.DistanceFromReferenceSide = cutDepthPoints[0].DistanceTo(sidePlane);
                            pc.XDistancePlane = beamM.BP.StartPlaneForDistance;
                            pc.YDistancePlane = sidePlane;
                            pc.ToolSideOrientation = VectorDirection.Up;
                            Plane startLeft2 = null;
                            Plane startRight2 = null;
                            cut.HostSolidData.BP.FindLeftRightSidePlanesForCutPossition(startPlaneCutSide, ref startLeft2, ref startRight2);
                            // A null right plane throws here, and the catch returns null.
                            if (startRight2.Normal.AreEqual(sidePlane.Normal))
                            {
                                pc.ToolSideOrientation = VectorDirection.Down;
                            }
                            // The new BoundingPlanes takes Left, Right and Top from the beam, the
                            // side plane, and the host's planes for the reported side and its
                            // opposite.
                            pc.BP = new BoundingPlanes(beamM.BP.Left, beamM.BP.Right, beamM.BP.Top, sidePlane, cut.HostSolidData.BP.GetBoundingPlaneByPosition(startPlaneCutSide), cut.HostSolidData.BP.GetBoundingPlaneByPosition(startPlaneCutOpPosition));
                            return pc;
                        }
                    }
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Collects every edge of every face that lies on the plane within the tolerance. Edges
        /// shared by two faces are added twice, and an exception returns the edges found so far.
        /// </summary>
        private List<Curve> GetCurvesOnPlane(List<FaceInfo> cutFaces, Plane plane, double tolerance)
        {
            List<Curve> curves = new List<Curve>();
            try
            {
                foreach (var cutFace in cutFaces)
                {
                    foreach (var curve in cutFace.EdgesAllAsCurves)
                    {
                        if (plane.IsOnPlane(curve, tolerance))
                        {
                            curves.Add(curve);
                        }
                    }
                }
            }
            catch
            {
            }
            return curves;
        }

    }
}
