/*
 * Turns one cut description into one machine operation. With no cut faces it only places the cut
 * at the start or at the element's approximate length; otherwise it measures the first cut face
 * against the BP planes to get Angle, Bevel, insertion point, distance, depth and width. Calculate
 * may rewrite cut.Position on the caller's CutInfo before the bevel step reads it. It returns a
 * one-item list on success, null when the angle is out of range or an intersection is missing, and
 * an empty list when cut is null or anything throws.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts
{
    public class CleanCutParserBTL : ICutParser
    {
        public List<ICut> Calculate(IParsedElement parsedElement, CutInfo cut)
        {
            try
            {
                if (cut != null)
                {
                    // Both angles default to π/2, which are the values the fallback branch reports
                    // for a face-less cut.
                    MachineOperation cutItem = new MachineOperation(cut);
                    cutItem.Angle = Math.PI / 2;
                    cutItem.Bevel = Math.PI / 2;
                    if (!CollectionUtils.IsNullOrEmptyIList(cut.CutFaces))
                    {
                        XYZ cutVector = cut.CutFaces[0].N;
                        XYZ cutPoint = cut.CutFaces[0].F.GetFaceCenter();

                        // The face center is pushed far along the N vector so the side test
                        // follows the vector's direction, not where the center lies. If the far
                        // point is not in front of the named side plane, Position is switched to
                        // the other side on the caller's object.
                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            if (!(cutPoint + cutVector * 1000000).IsPointInFrontOfPlane(parsedElement.BP.Left))
                            {
                                cut.Position = Enums.CutPosition.Right;
                            }
                        }
                        else if (cut.Position == Enums.CutPosition.Right)
                        {
                            if (!(cutPoint + cutVector * 1000000).IsPointInFrontOfPlane(parsedElement.BP.Right))
                            {
                                cut.Position = Enums.CutPosition.Left;
                            }
                        }

                        // Angle runs from the bottom normal to the cut vector, measured on
                        // PV.Front; only the converted copy below is range-checked.
                        cutItem.Angle = AngleUtils.RecalculateAngle(parsedElement.BP.Bottom.Normal.AngleOnPlaneTo(cutVector, parsedElement.PV.Front));
                        double angle = cutItem.Angle.ConvertToDecimalDegreesFromApiWithRounding(
                            parsedElement.E.Document,
                            true,
                            true);

                        // Converted angles under 3 or over 170 yield null, not an empty list.
                        if (angle < 3 || angle > 170)
                        {
                            return null;
                        }

                        Plane cutPlane = PlaneUtils.NewPlane(
                            cut.CutFaces[0].N,
                            cut.CutFaces[0].F.GetNotTransformedOrigin());
                        Plane cutSidePlane = parsedElement.BP.Back;
                        Line cutToCutSideIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane,
                           cutSidePlane);

                        if (cutToCutSideIntersection == null)
                        {
                            return null;
                        }

                        // This plane passes through cutPoint and is normal to the cut/Back
                        // intersection line, so its traces on the cut plane and on the Back plane
                        // are both perpendicular to that line; the angle between the two traces is
                        // the bevel.
                        Plane slightCutBigBisectorToCutSidePlane = PlaneUtils.NewPlane(
                            cutToCutSideIntersection.Direction,
                            cutPoint);
                        XYZ cutDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToCutSidePlane, cutPlane).Direction.Normalize();
                        XYZ bigBisectorToCutSideDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToCutSidePlane, cutSidePlane).Direction.Normalize();
                        XYZ testPointForBigBisector = cutPoint + bigBisectorToCutSideDirVector * 1000000;
                        XYZ testPointForCutLine = cutPoint + cutDirVector * 1000000;

                        // The cut direction is flipped as needed so that it points in front of the
                        // Front plane.
                        if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForCutLine, parsedElement.BP.Front, false))
                        {
                            cutDirVector = cutDirVector.Negate();
                        }

                        // Only a Right cut orients the bisector trace, testing it against the Left
                        // plane; a Left cut keeps the direction as returned.
                        if (cut.Position == Enums.CutPosition.Right)
                        {
                            if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForBigBisector, parsedElement.BP.Left, false))
                            {
                                bigBisectorToCutSideDirVector = bigBisectorToCutSideDirVector.Negate();
                            }
                        }

                        cutItem.Bevel = AngleUtils.RecalculateAngle(
                            cutDirVector.AngleOnPlaneTo(
                                bigBisectorToCutSideDirVector,
                                slightCutBigBisectorToCutSidePlane.Normal)
                            );

                        Plane topPlane = parsedElement.BP.Top;

                        Line cutToTopIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane, topPlane);

                        if (cutToTopIntersection == null)
                        {
                            return null;
                        }

                        // The insertion point is where the cut's trace on the Back plane meets its
                        // trace on the Top plane.
                        cutItem.InsertionPoint = IntersectionUtils.GetLinesIntersectionPoint(
                            cutToCutSideIntersection,
                            cutToTopIntersection);

                        cutItem.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(cutItem.InsertionPoint, parsedElement.BP.StartPlaneForDistance);

                        // Depth and width are the distances from the insertion point to its
                        // projections on the Front and Bottom planes.
                        cutItem.CutDepth = cutItem.InsertionPoint.DistanceTo(
                            parsedElement.BP.Front.PointProjectionOnPlane(cutItem.InsertionPoint));

                        cutItem.CutWidth = cutItem.InsertionPoint.DistanceTo(
                            parsedElement.BP.Bottom.PointProjectionOnPlane(cutItem.InsertionPoint));
                    }
                    else
                    {
                        // With no faces nothing is measured: Left sits at distance 0, and any
                        // other position at LC_by_Solids' approximate length.
                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            cutItem.DistanceFromStart1 = 0;
                        }
                        else
                        {
                            cutItem.DistanceFromStart1 = parsedElement.LC_by_Solids.ApproximateLength;
                        }
                    }

                    cutItem.Type = Enums.CutType.Cut;
                    return new List<ICut>() { cutItem };
                }
            }
            catch (Exception)
            {
            }

            // Reached when cut is null or a step throws, because the catch discards every
            // exception.
            return new List<ICut>();
        }
    }
}
