/*
 * Finds joinery detail family instances around a parsed beam and records each one as an initial
 * cutout, tagged with the beam end it is nearer to. SearchForStructuralConnectorsOnBeam gathers
 * elements from the beam's bounding box and keeps only those that at least one of eight
 * detail-kind checks accepts. It passes the survivors to AddConnectorsOnEnds, which runs one pass
 * per detail kind. Each pass asks the matching parser to pick its elements, filters them by host
 * and position, appends a CutInfo to parsedBeam.InitialCutouts, and adds the element to a left or
 * right list. Only after every pass has run are the two lists handed to the beam's DetailsOnStart
 * and DetailsOnEnd.
 */
using RalnoDor.ElementUtils;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.BraceShoulderCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.DovtailCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.MortiseCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.ProfileCutParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.SimpleScarfCuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.TenonCuts;
using RalnoDor.GeometryAnalyzer.Models;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts
{
    /// <summary>
    /// Holds no fields, so every result of a call is written into the IParsedBeam passed in, and
    /// nothing carries over between beams.
    /// </summary>
    public class CutsByDetailOnBeamEndsCollector : ICutsByDetailOnBeamCollector
    {
        /// <summary>
        /// Returns without touching the beam when the bounding-box search finds nothing, or when
        /// nothing found is a recognised detail kind.
        /// </summary>
        public void SearchForStructuralConnectorsOnBeam(IParsedBeam parsedBeam)
        {
            // Any exception thrown here or inside AddConnectorsOnEnds is caught and discarded by
            // the empty catch, so the caller never sees a failure. Cutouts and list entries
            // already added to the beam before the throw stay on it, and the end callbacks at the
            // close of AddConnectorsOnEnds are then not reached.
            try
            {
                // The bounding-box search can return elements of any category that merely overlap
                // the beam's box, so the list is narrowed below before any geometry work.
                List<Element> elemens = parsedBeam.FindElementsByBeamBoundingBox();
                if (elemens.IsNullOrEmptyIList())
                    return;


                // Removes an element only when all eight checks reject it, so an element stays if
                // any one kind recognises it. Elements that are not FamilyInstance reach each
                // check as null through the as cast.
                elemens.RemoveAll(x =>
                (!(DovtailMortiseByDetailCutParser.IsDovtailMortiseElement(x as FamilyInstance)) &&
                  !(DovtailTenonByDovtailDetailCutParser.IsDovtailTenonsElement(x as FamilyInstance)) &&
                  !(TenonByDetailCutParser.IsRoundedTenon(x as FamilyInstance)) &&
                  !(MortiseByMortiseDetailCutParser.IsMortiseElement(x as FamilyInstance)) &&
                  !(ProfileContourByDetailCutParserHundeger.IsProfileContourByDetail(x as FamilyInstance)) &&
                  !(DovtailRectangleMortiseByDetailCutParser.IsDovtailRectangleMortiseElement(x as FamilyInstance)) &&
                  !(SimpleScarfByDetailBtl.IsSimpleScarfByDetail(x as FamilyInstance)) &&
                  !(BraceShoulderByDetailHundeger.IsBraceShoulderByDetail(x as FamilyInstance))));


                // Checked again because the filter may have removed every candidate.
                if (elemens.IsNullOrEmptyIList())
                    return;

                // From here on the list holds only recognised detail instances, but each pass
                // below still re-selects its own kind from it.
                AddConnectorsOnEnds(parsedBeam, elemens);

            }
            catch { }
        }

        /// <summary>
        /// Sorts the candidate details by kind and by beam end. Passes run in a fixed order:
        /// dovetail mortise, rectangle dovetail, mortise for tenon, dovetail tenon, rounded tenon,
        /// profile contour, brace shoulder, simple scarf. Order matters only for the sequence of
        /// entries in InitialCutouts and in the two end lists.
        /// </summary>
        private void AddConnectorsOnEnds(IParsedBeam parsedBeam, List<Element> elementsRange)
        {
            // Ends of the beam's centre curve built from its solids. End 0 serves as the left
            // (start) point and end 1 as the right (end) point in every distance comparison below.
            XYZ leftPoint = parsedBeam.LC_by_Solids.GetEndPoint(0);
            XYZ rightPoint = parsedBeam.LC_by_Solids.GetEndPoint(1);

            // Without both ends no side can be chosen, so nothing is added to the beam at all.
            if (leftPoint == null || rightPoint == null) return;
            // These lists collect entries across all eight passes and are handed over together at
            // the end.
            List<Element> elemensOnLeft = new List<Element>();
            List<Element> elemensOnRight = new List<Element>();

            //ласточкин хвост
       
            var dovtailTennonElements = DovtailMortiseByDetailCutParser.FindDovtailMortises(elementsRange);
            // Dovetail mortise pass. It keeps only instances whose host is some element other than
            // this beam, but whose location point lies inside this beam's BP within
            // PlaneUtils.TRESHOLD.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {
                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        // fi.Host is already known to be non-null here. Instances hosted by this
                        // beam are skipped in this pass.
                        if (fi.Host?.Id != parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointPoint();
                            if (location != null && parsedBeam.BP.IsPointInside(location, true, PlaneUtils.TRESHOLD))
                            {
                                //Определяем левый деталь или правый;

                                XYZ normal = fi.FacingOrientation.GetCrossProduct(fi.HandOrientation)?.Normalize();
                                // The detail normal is the cross product of facing and hand
                                // orientation, normalized. A null result skips the instance
                                // without adding a cutout.
                                if (normal != null)
                                {
                                    // A ray runs from the location along the positive normal,
                                    // 100000 internal units long. It is intersected with the
                                    // beam's left end plane here and with the right end plane just
                                    // below. The opposite direction is never tested.
                                    XYZ sectionLeft = LineUtils.NewLineBound(
                                        location,
                                        location + normal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Left, false);

                                    XYZ sectionRight = LineUtils.NewLineBound(
                                        location,
                                        location + normal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Right, false);

                                    // The hit points themselves are not used. They only confirm
                                    // that the ray reaches at least one end plane; the side is
                                    // then chosen by distance, not by which plane was hit.
                                    if (sectionLeft != null || sectionRight != null)
                                    {
                                        // Gives 1 when the location is strictly nearer to
                                        // leftPoint and 2 otherwise, so equal distances yield 2.
                                        // For example, 0.5 from leftPoint and 9.5 from rightPoint
                                        // gives 1.
                                        CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                        parsedBeam.InitialCutouts.Add(
                                            new CutInfo
                                            {
                                                CuttingElement = fi,
                                                Position = cutposition,
                                                Type = CutType.DovetailMortiseTenon,
                                            });

                                        // Any position other than CutPosition.Left goes to the
                                        // right list.
                                        if (cutposition == CutPosition.Left)
                                        {
                                            elemensOnLeft.Add(fi);
                                        }
                                        else
                                        {
                                            elemensOnRight.Add(fi);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            //рект ласточкин хвост 
            dovtailTennonElements = DovtailRectangleMortiseByDetailCutParser.FindDovtailRectangleMortises(elementsRange);
            // Rectangle dovetail pass. It uses the same ray test as the first pass, but the
            // instance must be hosted on this beam itself. Its location comes from its connector,
            // and its normal comes from GetDetailNormal.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {
                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id == parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointByConnector();
                            if (location != null && parsedBeam.BP.IsPointInside(location, true, PlaneUtils.TRESHOLD))
                            {
                                //определим левый или правый конец
                                CutsByDetailsHelperUtils.GetDetailLenghtDirection(fi);
                                var detailWidth = CutsByDetailsHelperUtils.GetDetailWidthDirection(fi);
                                XYZ detailNormal = CutsByDetailsHelperUtils.GetDetailNormal(fi);

                              

                                // A null normal skips the instance, so no cutout is recorded for
                                // it.
                                if (detailNormal != null)
                                {
                                    XYZ sectionLeft = LineUtils.NewLineBound(
                                        location,
                                        location + detailNormal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Left, false);

                                    XYZ sectionRight = LineUtils.NewLineBound(
                                        location,
                                        location + detailNormal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Right, false);

                                    if (sectionLeft != null || sectionRight != null)
                                    {
                                        // Same distance rule as the first pass, so the type
                                        // differs but the side is chosen identically.
                                        CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                        parsedBeam.InitialCutouts.Add(
                                            new CutInfo
                                            {
                                                CuttingElement = fi,
                                                Position = cutposition,
                                                Type = CutType.DovetailRectangleTenon,
                                            });

                                        if (cutposition == CutPosition.Left)
                                        {
                                            elemensOnLeft.Add(fi);
                                        }
                                        else
                                        {
                                            elemensOnRight.Add(fi);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            //мортиза под тенон
            dovtailTennonElements = MortiseByMortiseDetailCutParser.FindTenonMortises(elementsRange);
            // Mortise-for-tenon pass. Like the first pass, it keeps instances hosted on another
            // element but located inside this beam, and it takes the location from the connector.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {
                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id != parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointByConnector();
                            if (location != null && parsedBeam.BP.IsPointInside(location, true, PlaneUtils.TRESHOLD))
                            {
                                //Определяем левый деталь или правый;

                                XYZ detailLength = CutsByDetailsHelperUtils.GetDetailLenghtDirection(fi);
                                XYZ detailWidth = CutsByDetailsHelperUtils.GetDetailWidthDirection(fi);
                                // The normal is the length direction crossed with the width
                                // direction, normalized. A null cross product skips the instance
                                // before any ray is built.
                                XYZ normal = detailLength.GetCrossProduct(detailWidth)?.Normalize();
                                if (normal != null)
                                {
                                    XYZ sectionLeft = LineUtils.NewLineBound(
                                        location,
                                        location + normal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Left, false);

                                    XYZ sectionRight = LineUtils.NewLineBound(
                                        location,
                                        location + normal * 100000)
                                        ?.CurvePlaneIntersection(
                                            parsedBeam.BP.Right, false);

                                    // As in the earlier passes, hitting either end plane is enough
                                    // to record the cutout.
                                    if (sectionLeft != null || sectionRight != null)
                                    {
                                        CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                        parsedBeam.InitialCutouts.Add(
                                            new CutInfo
                                            {
                                                CuttingElement = fi,
                                                Position = cutposition,
                                                Type = CutType.RoundedTenonByTenonMortise,
                                            });

                                        if (cutposition == CutPosition.Left)
                                        {
                                            elemensOnLeft.Add(fi);
                                        }
                                        else
                                        {
                                            elemensOnRight.Add(fi);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }



            //ласточкин хвост под тенон
            dovtailTennonElements = DovtailTenonByDovtailDetailCutParser.FindDovtailTenons(elementsRange);
            // Dovetail tenon pass. It requires the host to be this beam but applies no BP
            // containment or ray test, so any instance with a location point is placed by distance
            // alone.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {
                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    var host = fi.Host;
                    if (host != null)
                    {
                        if (host.Id == parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointPoint();
                            if (location != null)
                            {
                                // Same distance rule. For example, a location 4 from leftPoint and
                                // 4 from rightPoint ties and yields 2.
                                CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                parsedBeam.InitialCutouts.Add(
                                    new CutInfo
                                    {
                                        CuttingElement = fi,
                                        Position = cutposition,                                        
                                        Type = CutType.DovetailTenon,
                                    });


                                if (cutposition == CutPosition.Left)
                                {
                                    elemensOnLeft.Add(fi);
                                }
                                else
                                {
                                    elemensOnRight.Add(fi);
                                }
                            }
                        }
                    }
                }
            }

            // Округление
            dovtailTennonElements = TenonByDetailCutParser.FindRoundedTenons(elementsRange);
            // Rounded tenon pass. Here TenonByDetailCutParser.CreateInitialCutInfo builds the
            // whole CutInfo, including its Position, instead of the distance rule used by the
            // other passes.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {
                

                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id == parsedBeam.E.Id)
                        {
                            CutInfo cf = TenonByDetailCutParser.CreateInitialCutInfo(parsedBeam, fi);
                            // A null CutInfo skips the instance, leaving both InitialCutouts and
                            // the end lists untouched.
                            if (cf != null)
                            {
                                parsedBeam.InitialCutouts.Add(cf);

                                // Sorting follows the Position the parser returned, with anything
                                // other than Left going to the right list.
                                if (cf.Position == CutPosition.Left)
                                {
                                    elemensOnLeft.Add(fi);
                                }
                                else
                                {
                                    elemensOnRight.Add(fi);
                                }
                            }
                        }
                    }
                }
            }

            // _Profile_(Archcontour) - Tenon_2023
            dovtailTennonElements = ProfileContourByDetailCutParserHundeger.FindProfileContourByDetails(elementsRange);
            // Profile contour pass. It uses the same host and distance rules as the dovetail tenon
            // pass, with no containment or ray test.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {


                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id == parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointPoint();
                            // Instances without a location point are skipped silently.
                            if (location != null)
                            {
                                CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                parsedBeam.InitialCutouts.Add(
                                    new CutInfo
                                    {
                                        CuttingElement = fi,
                                        Position = cutposition,
                                        Type = CutType.ProfileArchCotour,
                                    });


                                if (cutposition == CutPosition.Left)
                                {
                                    elemensOnLeft.Add(fi);
                                }
                                else
                                {
                                    elemensOnRight.Add(fi);
                                }

                            }
                        }
                    }
                }
            }

            //BraceShoulder

            dovtailTennonElements = BraceShoulderByDetailHundeger.FindBraceShoulderByDetails(elementsRange);
            // Brace shoulder pass. It is hosted on this beam and placed by distance only.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {


                foreach (FamilyInstance fi in dovtailTennonElements)
                {
                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id == parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointPoint();
                            if (location != null)
                            {
                                CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                parsedBeam.InitialCutouts.Add(
                                    new CutInfo
                                    {
                                        CuttingElement = fi,
                                        Position = cutposition,
                                        Type = CutType.BraceShoulder,
                                    });


                                if (cutposition == CutPosition.Left)
                                {
                                    elemensOnLeft.Add(fi);
                                }
                                else
                                {
                                    elemensOnRight.Add(fi);
                                }

                            }
                        }
                    }
                }
            }

            //SimpleScarf

            dovtailTennonElements = SimpleScarfByDetailBtl.FindSimpleScarfByDetails(elementsRange);
            // Simple scarf pass, following the same host and distance rules as the brace shoulder
            // pass.
            if (!dovtailTennonElements.IsNullOrEmptyIList())
            {


                foreach (FamilyInstance fi in dovtailTennonElements)
                {

                    if (fi.Host != null)
                    {
                        if (fi.Host?.Id == parsedBeam.E.Id)
                        {
                            XYZ location = fi.GetLocationPointPoint();
                            if (location != null)
                            {
                                CutPosition cutposition = (CutPosition)(location.DistanceTo(leftPoint) < location.DistanceTo(rightPoint) ? 1 : 2);

                                parsedBeam.InitialCutouts.Add(
                                    new CutInfo
                                    {
                                        CuttingElement = fi,
                                        Position = cutposition,
                                        Type = CutType.SimpleScarf,
                                    });


                                if (cutposition == CutPosition.Left)
                                {
                                    elemensOnLeft.Add(fi);
                                }
                                else
                                {
                                    elemensOnRight.Add(fi);
                                }

                            }

                        }
                    }
                }
            }

            // Each end callback runs at most once per call and receives every detail kind gathered
            // for that end; an end with no details gets no call.
            if (!elemensOnLeft.IsNullOrEmptyIList())
            {
                parsedBeam.DetailsOnStart(elemensOnLeft);
            }

            // The right list also holds every entry whose position was not Left, including
            // distance ties.
            if (!elemensOnRight.IsNullOrEmptyIList())
            {
                parsedBeam.DetailsOnEnd(elemensOnRight);
            }
        }



    }
}
