/*
 * Builds one machine operation from the first face of a cut, measuring it against the TableSide,
 * FenceSide, FenceSideOp and TopSide planes of BP. The cut's trace on TableSide is intersected
 * with the two fence planes to form a base line; its direction gives Angle and the bevel plane,
 * and its FenceSide end becomes the insertion point. Calculate may rewrite cut.Position on the
 * caller's CutInfo, and Angle and Bevel then branch on it. A null cut, a cut without faces or any
 * exception gives an empty list; a missing TableSide intersection gives null.
 */
using Autodesk.Revit.DB;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.CleanCuts
{
    public class CleanCutParserBvxClt : ICutParser
    {
        public List<ICut> Calculate(IParsedElement parsedElement, CutInfo cut)
        {
            try
            {
                // A cut with no faces produces no operation and falls through to the empty list.
                if (cut != null && !CollectionUtils.IsNullOrEmptyIList(cut.CutFaces))
                {
                    Plane cutPlane = PlaneUtils.NewPlane(cut.CutFaces[0].N, cut.CutFaces[0].F.GetNotTransformedOrigin());
                    Plane cutSidePlane = parsedElement.BP.TableSide;
                    Line cutToFenceSideOpIntersection = IntersectionUtils.PlanePlaneIntersection(cutPlane, cutSidePlane);

                    // This null return comes before the position check, so cut.Position is left
                    // untouched when the intersection is missing.
                    if (cutToFenceSideOpIntersection == null)
                    {
                        return null;
                    }

                    XYZ cutVector = cut.CutFaces[0].N;
                    XYZ cutPoint = cut.CutFaces[0].F.GetFaceCenter();

                    // проверка, что точка засечки пересечения с плоскостью, лежит с левой стороны.
                    // Иначе перебрасываю обработку на правую сторону
                    if (cut.Position == Enums.CutPosition.Left)
                    {
                        // The face center is pushed far along N so the side test reflects the
                        // vector's direction; failing it moves the cut to the opposite side on the
                        // caller's object.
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

                    // tablePoint is where the TableSide trace meets FenceSide, and fencePoint is
                    // where it meets FenceSideOp; the line between them sets the direction for
                    // Angle and the bevel plane.
                    XYZ tablePoint = PlaneExtensions.Intersect(
                        parsedElement.BP.FenceSide, cutToFenceSideOpIntersection, true);
                    XYZ fencePoint = PlaneExtensions.Intersect(
                        parsedElement.BP.FenceSideOp, cutToFenceSideOpIntersection, true);

                    Curve baseLine = tablePoint.NewLine(fencePoint, true);

                    MachineOperation cutItem = new MachineOperation(cut);

                    // Both branches below overwrite this default, each measuring Angle from a
                    // fence normal to the base line on TopSide.
                    cutItem.Angle = cut.Position == Enums.CutPosition.Left ? 0 : Math.PI;

                    cutItem.Bevel = Math.PI / 2;

                    if (cut.Position == Enums.CutPosition.Left)
                    {
                        cutItem.Angle = parsedElement.BP.FenceSideOp.Normal.GetAngleOnPlane(
                            baseLine.Direction(),
                            parsedElement.BP.TopSide,
                            false,
                            true,
                            false);

                        // Only the Left result is folded when it exceeds π; the Right result is
                        // kept as measured.
                        if (cutItem.Angle > Math.PI)
                        {
                            cutItem.Angle = Math.PI - cutItem.Angle;
                        }
                    }
                    else
                    {
                        cutItem.Angle = parsedElement.BP.FenceSide.Normal.GetAngleOnPlane(
                            baseLine.Direction(),
                            parsedElement.BP.TopSide,
                            false,
                            false,
                            false);
                    }

                    // This plane passes through cutPoint and is normal to the base line; its
                    // traces on the cut plane and on TableSide give the two directions whose angle
                    // is the bevel.
                    Plane slightCutBigBisectorToTopPlane = PlaneUtils.NewPlane(baseLine.Direction(), cutPoint);

                    XYZ cutDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToTopPlane, cutPlane).Direction.Normalize();

                    XYZ bigBisectorToTopDirVector = IntersectionUtils.PlanePlaneIntersection(slightCutBigBisectorToTopPlane, cutSidePlane).Direction.Normalize();

                    XYZ testPointForBigBisector = cutPoint + bigBisectorToTopDirVector * 1000000;
                    XYZ testPointForCutLine = cutPoint + cutDirVector * 1000000;

                    // The cut trace is oriented toward the front of TopSide before either side is
                    // measured.
                    if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForCutLine, parsedElement.BP.TopSide, false))
                    {
                        cutDirVector = cutDirVector.Negate();
                    }

                    // Each side orients the bisector trace toward its own side plane and measures
                    // in the opposite order: cut-to-bisector on the Left, bisector-to-cut on the
                    // Right. A Position other than Left or Right keeps the π/2 default.
                    if (cut.Position == Enums.CutPosition.Left)
                    {
                        if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForBigBisector, parsedElement.BP.Left, false))
                        {
                            bigBisectorToTopDirVector = bigBisectorToTopDirVector.Negate();
                        }

                        cutItem.Bevel = cutDirVector.GetAngleOnPlane(
                            bigBisectorToTopDirVector,
                            slightCutBigBisectorToTopPlane,
                            false,
                            false,
                            false
                            );
                    }
                    else if (cut.Position == Enums.CutPosition.Right)
                    {
                        if (!PlaneUtils.IsPointInFrontOfPlaneByNormal(testPointForBigBisector, parsedElement.BP.Right, false))
                        {
                            bigBisectorToTopDirVector = bigBisectorToTopDirVector.Negate();
                        }

                        cutItem.Bevel = bigBisectorToTopDirVector.GetAngleOnPlane(
                            cutDirVector,
                            slightCutBigBisectorToTopPlane,
                            false,
                            false,
                            false
                            );
                    }

                    // The insertion point is the FenceSide end of the base line; depth is its
                    // distance to TopSide and width its distance to FenceSideOp, both taken
                    // through plane projections.
                    cutItem.InsertionPoint = tablePoint;

                    cutItem.DistanceFromStart1 = CutParsingHelperUtils.DistanceFromStart(cutItem.InsertionPoint, parsedElement.BP.StartPlaneForDistance);

                    cutItem.CutDepth = cutItem.InsertionPoint.DistanceTo(
                        parsedElement.BP.TopSide.PointProjectionOnPlane(cutItem.InsertionPoint));

                    cutItem.CutWidth = cutItem.InsertionPoint.DistanceTo(
                        parsedElement.BP.FenceSideOp.PointProjectionOnPlane(cutItem.InsertionPoint));

                    cutItem.Type = Enums.CutType.Cut;
                    return new List<ICut>() { cutItem };
                }
            }
            catch (Exception)
            {
            }

            // Reached for a null or face-less cut, or after any swallowed exception.
            return new List<ICut>();
        }
    }
}
