/*
 * Builds a profile-contour cut from a cut's faces. It picks a side of the host solid and its
 * opposite bounding plane, collects the cut-face edges lying on each, and uses the set with the
 * larger summed distance to a side plane as the tool path. Calculate wraps CreateProfileContour
 * and returns zero or one cut. For a single slanted face whose contour flattens onto the side
 * plane on one side, the work goes to the injected alongside-cut parser, and its first result is
 * returned. The side that DefineCutSideByPriority picks decides which pair of bounding planes
 * every later step uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class ProfileContourCutParser : ICutParser
    {
        /// <summary>
        /// Called only from the single-face branch in CreateProfileContour. An empty result from it
        /// lets the normal contour build go ahead.
        /// </summary>
        private ICutParser _alongsideCutParser;
        public ProfileContourCutParser(ICutParser alongsideCutParser)
        {
            _alongsideCutParser = alongsideCutParser;
        }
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
        /// Returns null when a side or a plane cannot be found, when either edge set is empty, or
        /// when any step throws. The result may be an alongside cut rather than a
        /// ProfileContourCut.
        /// </summary>
        public ICut CreateProfileContour(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                var cutPosition = cut.Position;
                var cutPositionOp = CutInfo.GetOpositePosition(cutPosition);

                // The opposite side is worked out again after the priority step so both positions
                // name the same pair. For example, TopSide facing TableSide becomes TableSide, and
                // the opposite becomes the opposite of TableSide.
                cutPosition = DefineCutSideByPriority(cutPosition, cutPositionOp);
                cutPositionOp = CutInfo.GetOpositePosition(cutPosition);

                var cutPositionPlane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cutPosition);
                var cutPositionOpPlane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cutPositionOp);
                Plane cutPositionOpLeftPlane = null;
                Plane cutPositionOpRightPlane = null;
                // Of the two planes this fills, only the right one is read later, as the plane
                // DistanceFromReferenceSide is measured to.
                beamM.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref cutPositionOpLeftPlane, ref cutPositionOpRightPlane);

                CutPosition cutPositionSide;
                Plane sidePlane;
                // This tests the original cut.Position. Fence cuts were moved to TableSide by the
                // priority step, but they keep their own fence plane as the side plane.
                if (cut.Position == CutPosition.FenceSide || cut.Position == CutPosition.FenceOpSide)
                {
                    cutPositionSide = cut.Position;
                    sidePlane = cut.HostSolidData.BP.GetBoundingPlaneByPosition(cut.Position);
                }
                else
                {
                    // Among the cut side, its opposite, Right and Left, this picks the bounding
                    // plane whose normal is closest in angle to the first face's normal. If none
                    // is found, cutPositionSide is None and the check below stops the build.
                    sidePlane = cut.HostSolidData.BP.FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(cut.CutFaces[0].N, out cutPositionSide, new List<CutPosition>() { cutPosition, cutPositionOp, CutPosition.Right, CutPosition.Left }, true);
                }

                if (cutPositionSide != CutPosition.None && cutPositionPlane != null && cutPositionOpPlane != null)
                {
                    // Both edge sets are projected onto the same cut-side plane so their distances
                    // to the side plane can be compared directly.
                    List<Curve> contourCurves = cutPositionPlane.Project(GetCurvesOnPlane(cut.CutFaces, cutPositionPlane, beamM.Doc.Application.ShortCurveTolerance));
                    List<Curve> contourOpCurves = cutPositionPlane.Project(GetCurvesOnPlane(cut.CutFaces, cutPositionOpPlane, beamM.Doc.Application.ShortCurveTolerance));

                    if (!contourCurves.IsNullOrEmptyIList() && !contourOpCurves.IsNullOrEmptyIList())
                    {
                        double contourDepth = 0;
                        // Depth here is a sum of point distances, not an average, so it also grows
                        // with the number of points. For example, two points at 10 give 20, which
                        // beats three points at 5 giving 15.
                        var contourPoints = cutPositionPlane.Project(CurveUtils.GetAllPointsOfCurves(contourCurves));
                        contourPoints.ForEach(p => contourDepth += p.DistanceTo(sidePlane));

                        double contourOpDepth = 0;
                        var contourOpPoints = cutPositionPlane.Project(CurveUtils.GetAllPointsOfCurves(contourOpCurves));
                        contourOpPoints.ForEach(p => contourOpDepth += p.DistanceTo(sidePlane));

                        // This catches one face whose normal is at 90 degrees to the beam's left
                        // normal but not at 90 degrees to the cut plane's normal, that is, a face
                        // slanted across the cut side.
                        if (cut.CutFaces.Count == 1 && cut.CutFaces[0].N.GetSmallestAngle(beamM.BP.Left.Normal).IsAngle90() && !cut.CutFaces[0].N.GetSmallestAngle(cutPositionPlane.Normal).IsAngle90())
                        {
                            // A zero sum on either side means that contour lies on the side plane,
                            // so the cut is treated as running alongside that side.
                            if (contourDepth.IsDoubleEqual(0) || contourOpDepth.IsDoubleEqual(0))
                            {
                                // The new CutInfo carries only this face, the side found above and
                                // the AlongSideCut type. No other data from the original cut is
                                // copied into it.
                                var alongsideCutInfo = new CutInfo();
                                alongsideCutInfo.MainFace = cut.CutFaces[0];
                                alongsideCutInfo.Position = cutPositionSide;
                                alongsideCutInfo.CutFaces = new List<FaceInfo>() { cut.CutFaces[0] };
                                alongsideCutInfo.Type = CutType.AlongSideCut;
                                var alongsideCuts = _alongsideCutParser.Calculate(beamM, alongsideCutInfo);
                                if (!alongsideCuts.IsNullOrEmptyIList())
                                {
                                    return alongsideCuts[0];
                                }
                            }
                        }

                        //get outer contour as depth path
                        //if side plane is facing outwards then it is always contour of bigger depth
                        var cutDepthPoints = contourDepth.IsDoubleEqual(contourOpDepth) || contourDepth > contourOpDepth ? contourPoints : contourOpPoints;
                        // On a tie, the contour on the cut-side plane is used.
                        var depthCurves = contourDepth.IsDoubleEqual(contourOpDepth) || contourDepth > contourOpDepth ? contourCurves : contourOpCurves;

                        var pc = new ProfileContourCut();
                        pc.CutData = cut;
                        pc.Position = cutPosition;
                        pc.Type = CutType.ProfileCotour;
                        pc.GoesThrough = CutInfo.CheckIfCutGoesThrough(cut);
                        // CutDepth is the full gap between the host's two opposite planes, not the
                        // contour's depth.
                        pc.CutDepth = cutPositionPlane.DistanceTo(cutPositionOpPlane);

                        // After ordering along the negated start-plane normal, point [0] gives
                        // DistanceFromStart1 and is also the point the curve loop starts from.
                        cutDepthPoints = cutDepthPoints.OrderPoints(beamM.BP.StartPlaneForDistance.Normal.Negate());
                        pc.DistanceFromStart1 = cutDepthPoints[0].DistanceFromStart(beamM.BP.StartPlaneForDistance);

                        pc.DistanceFromReferenceSide = cutDepthPoints[0].DistanceTo(cutPositionOpRightPlane);
                        var startCurve = depthCurves.GetCurveByEndPointEqualToPoint(cutDepthPoints[0]);
                        var mainDepthCurves = CurvesAnalyzer.FindContourLoopAndReverse(startCurve, depthCurves);
                        // If the loop does not take in every depth curve, the start curve is
                        // turned so that it begins at the start point, and the loop is traced
                        // again. That second result is kept whatever its count.
                        if (mainDepthCurves.Count != depthCurves.Count)
                        {
                            if (!startCurve.GetEndPoint(0).ArePointsEqual(cutDepthPoints[0]))
                            {
                                startCurve = startCurve.CreateReversed();
                            }
                            pc.ProfileCurves = CurvesAnalyzer.FindContourLoopAndReverse(startCurve, depthCurves);
                        }
                        else
                        {
                            pc.ProfileCurves = mainDepthCurves;
                        }
                        pc.XDistancePlane = beamM.BP.StartPlaneForDistance;
                        pc.YDistancePlane = sidePlane;
                        pc.ZDistancePlane = cutPositionPlane;
                        pc.ToolSideOrientation = VectorDirection.Up;
                        Plane startLeft = null;
                        Plane startRight = null;
                        // If the host's right plane faces the same way as the side plane, the tool
                        // side is flipped to Down. A null right plane throws here, and the catch
                        // then returns null.
                        cut.HostSolidData.BP.FindLeftRightSidePlanesForCutPossition(cutPositionPlane, ref startLeft, ref startRight);
                        if (startRight.Normal.AreEqual(sidePlane.Normal))
                        {
                            pc.ToolSideOrientation = VectorDirection.Down;
                        }

                        return pc;

                    }
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Only two rules apply. TopSide facing TableSide becomes TableSide, and either fence side
        /// becomes TableSide. Every other position is returned unchanged.
        /// </summary>
        private CutPosition DefineCutSideByPriority(CutPosition currentCutPos, CutPosition currentCutPosOp)
        {
            var calcPos = currentCutPos;

            //arbitary set
            if (currentCutPos == CutPosition.TopSide && currentCutPosOp == CutPosition.TableSide)
            {
                calcPos = currentCutPosOp;
            }
            else if (currentCutPos == CutPosition.FenceSide || currentCutPos == CutPosition.FenceOpSide)
            {
                calcPos = CutPosition.TableSide;
            }
            return calcPos;
        }
        /// <summary>
        /// Collects every edge of every face that lies on the plane within the tolerance. An edge
        /// shared by two faces is added once for each face, and an exception returns the edges
        /// found so far.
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
