/*
 * Builds one machine operation from a cut. A face-less cut is placed at the start or at the
 * element's approximate length, while a faced cut is measured against the Bottom, TableSide,
 * Front, Top and Left planes of BP to derive Angle, Bevel, insertion point, distance from start,
 * depth and width. It reads cut.Position but never changes it. The result is a one-item list, null
 * when the converted angle is out of range or an intersection is missing, or an empty list for a
 * null cut or any exception.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using System;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.ElementUtils;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts
{
    public class CleanCutParserHundegger : ICutParser
    {
        public List<ICut> Calculate(IParsedElement parsedElement, CutInfo cut)
        {
            try
            {
                if (cut != null)
                {
                    MachineOperation cutItem = new MachineOperation(cut);
                    // Both angles start at π/2, the values a face-less cut keeps.
                    cutItem.Angle = Math.PI / 2;
                    cutItem.Bevel = Math.PI / 2;
                    if (!CollectionUtils.IsNullOrEmptyIList(cut.CutFaces))
                    {
                        XYZ cutVector = cut.CutFaces[0].N;

                        // Both branches below compute the same Angle, so Position does not affect
                        // it; angle holds the converted copy used only for the range check.
                        double angle = -1;

                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            cutItem.Angle = AngleUtils.RecalculateAngle(
                                parsedElement.BP.Bottom.Normal.AngleOnPlaneTo(cutVector, parsedElement.PV.Front));

                            angle = cutItem.Angle.ConvertToDecimalDegreesFromApiWithRounding(
                                parsedElement.E.Document,
                                true,
                                true);
                        }
                        else
                        {
                            cutItem.Angle = AngleUtils.RecalculateAngle(parsedElement.BP.Bottom.Normal.AngleOnPlaneTo(cutVector, parsedElement.PV.Front));

                            angle = cutItem.Angle.ConvertToDecimalDegreesFromApiWithRounding(
                                parsedElement.E.Document,
                                true,
                                true);
                        }

                        // Converted angles under 3 or over 170 return null instead of an empty
                        // list.
                        if (angle < 3 || angle > 170)
                        {
                            return null;
                        }

                        Plane cutPlane = PlaneUtils.NewPlane(
                            cut.CutFaces[0].N,
                            cut.CutFaces[0].F.GetNotTransformedOrigin());
                        Plane cutSidePlane = parsedElement.BP.TableSide;
                        // The cut plane is traced on TableSide; that line anchors both the bevel
                        // plane and the insertion point, so null is returned without it.
                        Line cutToCutSideIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane,
                           cutSidePlane);

                        if (cutToCutSideIntersection == null)
                        {
                            return null;
                        }

                        XYZ cutPoint = cut.CutFaces[0].F.GetFaceCenter();

                        // This plane passes through the face center and is normal to the TableSide
                        // trace; its traces on the cut plane and on TableSide are both
                        // perpendicular to that line, and their angle becomes the bevel.
                        Plane slightCutBigBisectorToCutSidePlane = PlaneUtils.NewPlane(
                            cutToCutSideIntersection.Direction,
                            cutPoint);
                        XYZ cutDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToCutSidePlane, cutPlane).Direction.Normalize();
                        XYZ bigBisectorToCutSideDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToCutSidePlane, cutSidePlane).Direction.Normalize();
                        XYZ testPointForBigBisector = cutPoint + bigBisectorToCutSideDirVector * 1000000;
                        XYZ testPointForCutLine = cutPoint + cutDirVector * 1000000;

                        // The cut trace is flipped as needed so that it points in front of the
                        // Front plane.
                        if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForCutLine, parsedElement.BP.Front, false))
                        {
                            cutDirVector = cutDirVector.Negate();
                        }

                        // For a Right cut the TableSide trace is oriented toward the Left plane;
                        // any other position keeps the direction as returned.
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

                        // The insertion point is where the cut meets both TableSide and Top, found
                        // from the two trace lines.
                        cutItem.InsertionPoint = IntersectionUtils.GetLinesIntersectionPoint(
                            cutToCutSideIntersection,
                            cutToTopIntersection);

                        cutItem.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(cutItem.InsertionPoint, parsedElement.BP.StartPlaneForDistance);

                        // Depth is the distance to Front and width the distance to Bottom, each
                        // taken through the point's projection on that plane.
                        cutItem.CutDepth = cutItem.InsertionPoint.DistanceTo(
                            parsedElement.BP.Front.PointProjectionOnPlane(cutItem.InsertionPoint));

                        cutItem.CutWidth = cutItem.InsertionPoint.DistanceTo(
                            parsedElement.BP.Bottom.PointProjectionOnPlane(cutItem.InsertionPoint));
                    }
                    else
                    {
                        // Left places the face-less cut at 0; any other position places it at
                        // LC_by_Solids' approximate length.
                        if (cut.Position == Enums.CutPosition.Left)
                        {
                            cutItem.DistanceFromStart1 = 0;
                        }
                        else
                        {
                            cutItem.DistanceFromStart1 = parsedElement.LC_by_Solids.ApproximateLength;
                        }
                    }

                    // Both the faced and the face-less branches reach this point and are typed as
                    // Cut.
                    cutItem.Type = Enums.CutType.Cut;
                    return new List<ICut>() { cutItem };
                }
            }
            catch (Exception)
            {
            }

            // Reached for a null cut or when any step throws, since the catch discards the
            // exception.
            return new List<ICut>();
        }
    }
}
