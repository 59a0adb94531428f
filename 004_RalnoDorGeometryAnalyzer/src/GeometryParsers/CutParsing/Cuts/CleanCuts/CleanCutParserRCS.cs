/*
 * Builds one machine operation from a cut, with the element passed as beamM. A face-less cut is
 * placed at the start or at the approximate length. A faced cut is traced on the Back plane and
 * intersected with FenceSideOp and FenceSide to get a base vector for Angle, then measured against
 * Front, Left, Top and Bottom for Bevel, insertion point, distance, depth and width. cut.Position
 * is read but never changed. The result is a one-item list, null when a Back or Top intersection
 * is missing, or an empty list for a null cut or any exception.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using System;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using System.Collections.Generic;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts
{
    public class CleanCutParserRCS : ICutParser
    {
        public List<ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            try
            {
                if (cut != null)
                {
                    MachineOperation cutItem = new MachineOperation(cut);
                    // Both angles default to π/2 and stay unchanged for a face-less cut.
                    cutItem.Angle = Math.PI / 2;
                    cutItem.Bevel = Math.PI / 2;
                    if (!CollectionUtils.IsNullOrEmptyIList(cut.CutFaces))
                    {
                        Plane cutPlane = PlaneUtils.NewPlane(
                            cut.CutFaces[0].N,
                            cut.CutFaces[0].F.GetNotTransformedOrigin());

                        Plane cutSidePlane = beamM.BP.Back;
                        // The cut's trace on Back is the reference line for the base vector, the
                        // bevel plane and the insertion point.
                        Line cutToFenceSideOpIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane,
                           cutSidePlane);

                        if (cutToFenceSideOpIntersection == null)
                        {
                            return null;
                        }

                        // tablePoint is where that trace meets FenceSideOp, and fencePoint is
                        // where it meets FenceSide; the vector from the first to the second is the
                        // base direction for Angle.
                        XYZ tablePoint = IntersectionUtils.CurvePlaneIntersection(cutToFenceSideOpIntersection, beamM.BP.FenceSideOp, true);
                        XYZ fencePoint = IntersectionUtils.CurvePlaneIntersection(cutToFenceSideOpIntersection, beamM.BP.FenceSide, true);

                        XYZ baseVector = VectorUtils.GetVector(tablePoint, fencePoint);

                        // Angle runs from the Right plane's normal to the base vector, measured
                        // about TopSide's normal, so a faced cut ignores Position for Angle.
                        cutItem.Angle = AngleUtils.GetAngleOnPlane(
                            beamM.BP.Right.Normal,
                            baseVector,
                            beamM.BP.TopSide.Normal,
                            false,
                            false,
                            false);

                        XYZ cutPoint = cut.CutFaces[0].F.GetFaceCenter();

                        // This plane passes through the face center and is normal to the Back
                        // trace; its traces on the cut plane and on Back are perpendicular to that
                        // line, and their angle is the bevel.
                        Plane slightCutBigBisectorToTopPlane = PlaneUtils.NewPlane(cutToFenceSideOpIntersection.Direction, cutPoint);

                        XYZ cutDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToTopPlane, cutPlane).Direction.Normalize();

                        XYZ bigBisectorToTopDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToTopPlane, cutSidePlane).Direction.Normalize();

                        XYZ testPointForBigBisector = cutPoint + bigBisectorToTopDirVector * 1000000;
                        XYZ testPointForCutLine = cutPoint + cutDirVector * 1000000;

                        // After the cut trace is flipped toward the Front plane, the test point is
                        // rebuilt from the flipped vector, so the later Right-case check sees the
                        // new direction.
                        if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForCutLine, beamM.BP.Front, false))
                        {
                            cutDirVector = cutDirVector.Negate();
                            testPointForCutLine = cutPoint + cutDirVector * 1000000;
                        }

                        // Left keeps both traces as they are; Right repeats the Front check and
                        // orients the Back trace toward the Left plane.
                        switch (cut.Position)
                        {
                            case Enums.CutPosition.Left:
                                break;
                            case Enums.CutPosition.Right:
                                if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForCutLine, beamM.BP.Front, false))
                                {
                                    cutDirVector = cutDirVector.Negate();
                                }

                                if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForBigBisector, beamM.BP.Left, false))
                                {
                                    bigBisectorToTopDirVector = bigBisectorToTopDirVector.Negate();
                                }
                                break;
                        }

                        // The angle is taken cut-to-bisector for Left and bisector-to-cut for
                        // Right or any other position, so those cuts measure the bevel in the
                        // opposite turning order.
                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            cutItem.Bevel = AngleUtils.RecalculateAngle(
                                cutDirVector.AngleOnPlaneTo(
                                    bigBisectorToTopDirVector,
                                    slightCutBigBisectorToTopPlane.Normal)
                                ); 
                        }
                        else
                        {
                            cutItem.Bevel = AngleUtils.RecalculateAngle(
                                bigBisectorToTopDirVector.AngleOnPlaneTo(
                                    cutDirVector,
                                    slightCutBigBisectorToTopPlane.Normal)
                                ); 
                        }

                        Plane topPlane = beamM.BP.Top;

                        Line cutToTopIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane, topPlane);

                        if (cutToTopIntersection == null)
                        {
                            return null;
                        }

                        // The insertion point is where the Back trace meets the cut's trace on
                        // Top.
                        cutItem.InsertionPoint = IntersectionUtils.GetLinesIntersectionPoint(
                            cutToFenceSideOpIntersection,
                            cutToTopIntersection);

                        cutItem.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(cutItem.InsertionPoint, beamM.BP.StartPlaneForDistance);

                        // Depth and width are the distances to the point's projections on Front
                        // and Bottom.
                        cutItem.CutDepth = cutItem.InsertionPoint.DistanceTo(
                            beamM.BP.Front.PointProjectionOnPlane(cutItem.InsertionPoint));

                        cutItem.CutWidth = cutItem.InsertionPoint.DistanceTo(
                            beamM.BP.Bottom.PointProjectionOnPlane(cutItem.InsertionPoint));
                    }
                    else
                    {
                        // Face-less Left cuts sit at distance 0; other positions sit at
                        // LC_by_Solids' approximate length.
                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            cutItem.DistanceFromStart1 = 0;
                        }
                        else
                        {
                            cutItem.DistanceFromStart1 = beamM.LC_by_Solids.ApproximateLength;
                        }
                    }

                    cutItem.Type = Enums.CutType.Cut;
                    return new List<ICut>() { cutItem };
                }
            }
            catch { }
            // Reached for a null cut or after any exception, which the empty catch discards.
            return new List<ICut>();
        }
    }
}
