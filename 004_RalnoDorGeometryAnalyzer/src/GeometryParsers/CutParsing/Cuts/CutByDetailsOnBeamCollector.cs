/*
 * Collects the elements that may cut a beam, sorts each one into a cut type, and records what it
 * finds on the beam. Candidates come from five sources in turn: the beam's subcomponents, its
 * solid and void cutting elements, its hosted elements, and elements whose location point lies
 * inside the beam boundary. Each candidate goes through a fixed chain of recognizers, and the
 * first one that matches adds a CutInfo to InitialCutouts. Dovetail rectangle details are split
 * into tenons at a beam end, which are also added to the start or end detail lists, and mortises.
 * Any exception ends the pass silently, so cutouts added before the failure stay and DetailsOnBeam
 * is not updated.
 */
using RalnoDor.ElementUtils;
using RalnoDor.ElementExtentions;

using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ArcCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.HousingCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseShoulderCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RipCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RoundHoleCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SeatCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ShoulderCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;

using RalnoDor.Geometry;

using RalnoDor.Utilities;

using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    /// <summary>
    /// Holds no state, so every result is written onto the IParsedBeam passed in.
    /// </summary>
    public class CutByDetailsOnBeamCollector : ICutsByDetailOnBeamCollector
    {

        /// <summary>
        /// Changes parsedBeam in place by adding to InitialCutouts, DetailsOnStart, DetailsOnEnd
        /// and DetailsOnBeam. Running it twice on the same beam adds the same cutouts again,
        /// because nothing here clears or checks InitialCutouts.
        /// </summary>
        public void SearchForStructuralConnectorsOnBeam(IParsedBeam parsedBeam)
        {
            try
            {
                List<Element> innerGeometryElements = new List<Element>();
                // Subcomponents go in first and unfiltered, so a nested detail is always kept
                // under its subcomponent entry.
                var inner = (parsedBeam.E as FamilyInstance).GetSubComponents();
                if (!CollectionUtils.IsNullOrEmptyIList(inner)) { innerGeometryElements.AddRange(inner); }
                // The UniqueId filter keeps an element reached through several relations to a
                // single entry. It compares only against elements from earlier sources, because
                // FindAll runs before AddRange; entries within one source are not compared with
                // each other.
                innerGeometryElements.AddRange(parsedBeam.E.GetSolidCuttingElements().FindAll(x => !innerGeometryElements.Any(e => e.UniqueId == x.UniqueId)));
                innerGeometryElements.AddRange(parsedBeam.E.GetInstanceVoidCuttingElements().FindAll(x => !innerGeometryElements.Any(e => e.UniqueId == x.UniqueId)));
                innerGeometryElements.AddRange(ElementInfoCS.GetHostedElements(parsedBeam.E, true).FindAll(x => !innerGeometryElements.Any(e => e.UniqueId == x.UniqueId)));
                innerGeometryElements.AddRange(ParsedBeamExtentionMethods.FindElementsByLocationPointInsideBoundary(parsedBeam).FindAll(x => !innerGeometryElements.Any(e => e.UniqueId == x.UniqueId)));
                // Gets only elements that matched a recognizer and were recorded, so unmatched
                // candidates never reach DetailsOnBeam.
                List<Element> handledElements = new List<Element>();
                if (!CollectionUtils.IsNullOrEmptyIList(innerGeometryElements))
                {
                    // Order matters in the else-if chain: an element that fits several recognizers
                    // gets the type of the first test it passes.
                    foreach (var element in innerGeometryElements)
                    {
                        // Rip cuts need no hosting or nesting check, unlike most branches below.
                        if (LongitudinalRipCutBtlParser.IsLongitudinalRipCutElement(element as FamilyInstance))
                        {
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.LongitudinalRipCut });
                            handledElements.Add(element);
                        }
                        else if (DovtailMortiseByDetailCutParser.IsDovtailMortiseElement(element as FamilyInstance) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.DovetailMortise });
                            handledElements.Add(element);
                        }
                        else if (BlockHouseHalfLapBTL.IsBlockHouseHalfLapElement(element) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.BlockHouseHalfLapBTLByDetail });
                            handledElements.Add(element);
                        }
                        else if (DovtailRectangleMortiseByDetailCutParser.IsDovtailRectangleMortiseElement(element as FamilyInstance)
                            && (element.HostId() != parsedBeam.E.Id.IntegerValue || parsedBeam.BP.IsPointInside((element as FamilyInstance).GetLocationPointByConnector(), true, PlaneUtils.TRESHOLD)))
                        {
                            // Reached when the dovetail rectangle is hosted by another element, or
                            // when its connector point lies inside the beam boundary within
                            // PlaneUtils.TRESHOLD.
                            XYZ detailLocationPoint = (element as FamilyInstance).GetLocationPointByConnector();
                            XYZ detailNormal = (element as FamilyInstance).GetDetailNormal();
                            // Casts a segment 100000 units long along the detail normal and
                            // intersects it with the beam's Left and Right planes. Hitting either
                            // plane means the detail points out through a beam end.
                            XYZ _left = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineBound(detailLocationPoint, detailLocationPoint + detailNormal * 100000), parsedBeam.BP.Left);
                            XYZ _right = IntersectionUtils.CurvePlaneIntersection(LineUtils.NewLineBound(detailLocationPoint, detailLocationPoint + detailNormal * 100000), parsedBeam.BP.Right);
                            // A hit on either end plane makes this a tenon at that end. No hit
                            // makes it a mortise.
                            if (_left != null || _right != null)
                            {
                                // The side is picked from the ends of LC_by_Solids, not from which
                                // plane was hit. Example: a point 0.2 from the start and 3.8 from
                                // the end gives Left. Equal distances give Right, because the test
                                // is a strict less-than.
                                XYZ leftPoint = CurveUtils.GetEndPoint(parsedBeam.LC_by_Solids, 0);
                                XYZ rightPoint = CurveUtils.GetEndPoint(parsedBeam.LC_by_Solids, 1);
                                // If either end point is missing, no cutout is recorded, but the
                                // element is still added to handledElements further down.
                                if (leftPoint != null && rightPoint != null)
                                {
                                    CutPosition cutPosition = detailLocationPoint.DistanceTo(leftPoint) < detailLocationPoint.DistanceTo(rightPoint) ? CutPosition.Left : CutPosition.Right;
                                    if (cutPosition == CutPosition.Left)
                                    {
                                        // Reads the list, appends to it and writes it back through
                                        // the setter overload, so the change is stored even if the
                                        // getter returns a copy.
                                        var t = parsedBeam.DetailsOnStart();
                                        t.Add(element);
                                        parsedBeam.DetailsOnStart(t);
                                    }
                                    else if (cutPosition == CutPosition.Right)
                                    {
                                        var t = parsedBeam.DetailsOnEnd();
                                        t.Add(element);
                                        parsedBeam.DetailsOnEnd(t);
                                    }
                                    // Only this branch sets Position on the CutInfo.
                                    parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Position = cutPosition, Type = CutType.DovetailRectangleTenon });
                                }
                            }
                            else
                            {
                                // Has no Position, since the detail does not point out through
                                // either end.
                                parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.DovetailRectangleMortise });
                            }
                            handledElements.Add(element);
                        }
                        else if (MortiseByMortiseDetailCutParser.IsMortiseElement(element as FamilyInstance) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            // A mortise detail is recorded with the RoundedTenonMortise type.
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.RoundedTenonMortise });
                            handledElements.Add(element);
                        }
                        else if (ArcCutByDetailParser.IsArcCutByDetail(element as FamilyInstance) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.ArcCut });
                            handledElements.Add(element);
                        }
                        else if (TenonByDetailCutParser.IsRoundedTenon(element as FamilyInstance)
                            && (element.HostId() != parsedBeam.E.Id.IntegerValue || (parsedBeam.E as FamilyInstance).IsSubcomponent(element)))
                        {
                            if ((parsedBeam.E as FamilyInstance).IsSubcomponent(element))
                            {
                                // A tenon nested in this beam gets its full CutInfo from the
                                // parser. A null result skips the element without marking it
                                // handled.
                                var t = TenonByDetailCutParser.CreateInitialCutInfo(parsedBeam, element as FamilyInstance);
                                if ((t == null)) { continue; }
                                parsedBeam.InitialCutouts.Add(t);
                                handledElements.Add(element);
                            }
                            else
                            {
                                if (element.HostId() == parsedBeam.E.Id.IntegerValue) { continue; }
                                // A rounded tenon owned by another element is recorded here as the
                                // matching mortise that it cuts into this beam.
                                parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.RoundedTenonMortise });
                                handledElements.Add(element);
                            }
                            continue;
                        }
                        else if (DrillCutByDetailParser.IsDrillElement(element as FamilyInstance))
                        {
                            // Drill details are accepted from any source, with no hosting check.
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.DrillByDetail });
                            handledElements.Add(element);
                        }
                        else if (HousingCutByDetailParser.IsHousingElement(element as FamilyInstance)
                            && (parsedBeam.E.IsHostedOrNested(element) || parsedBeam.E.IsCutting(element)))
                        {
                            // Housing details are also accepted when they merely cut the beam, not
                            // only when hosted or nested in it.
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.HousingByDetail });
                            handledElements.Add(element);
                            continue;
                        }
                        else if (SeatCutByDetailParser.IsLapElement(element as FamilyInstance)
                            && (parsedBeam.E.IsHostedOrNested(element) || parsedBeam.IsCncCommandConnectorAndInsideBoundings(element)))
                        {
                            // Lap details are also accepted when they are CNC command connectors
                            // inside the beam's bounds.
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.LapByDetail });

                            handledElements.Add(element);
                            continue;
                        }
                        else if (ShoulderSeatCutByDetailParser.IsShoulderLapElement(element as FamilyInstance) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            // Needs hosting or nesting, like the mortise shoulder branch below.
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.ShoulderLapByDetail });
                            handledElements.Add(element);
                        }
                        else if (MortiseShoulderCutByDetailParser.IsMortiseShoulderElement(element as FamilyInstance) && parsedBeam.E.IsHostedOrNested(element))
                        {
                            parsedBeam.InitialCutouts.Add(new CutInfo { CuttingElement = element, Type = CutType.MortiseShoulder });
                            handledElements.Add(element);
                        }
                    }
                }
                // Runs only if no exception happened earlier, and passes just the elements that
                // were classified and recorded.
                parsedBeam.DetailsOnBeam(handledElements);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
