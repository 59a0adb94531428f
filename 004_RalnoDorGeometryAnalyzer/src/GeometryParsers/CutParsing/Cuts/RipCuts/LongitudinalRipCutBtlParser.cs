/*
 * Detects a longitudinal rip cut by comparing the beam with and without its cutting element.
 * Inside a sub-transaction it deletes the cutting element, regenerates, and clones the first solid
 * of the beam with positive volume. It then parses that solid's bounding planes and looks for side
 * planes of the beam's initial bounding planes that have moved. Exactly one moved side gives one
 * RipCut whose offset is the distance between the original and the moved plane.
 * IsLongitudinalRipCutElement separately tests whether an element is tagged as such a command.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Utilities;
using RalnoDor.Utilities.Extensions;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Analyzers;
using RalnoDor.GeometryAnalyzer.Enums;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes;
using RalnoDor.GeometryAnalyzer.GeometryParsers.Cuts;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts.RipCuts
{
    public class LongitudinalRipCutBtlParser : ICutParser
    {
        /// <summary>
        /// Holds the document wrapper used for the sub-transaction and regeneration around the
        /// temporary delete.
        /// </summary>
        private DocumentContainer _docH;
        private ISolidExtractor _solidsExtractor;
        private IValueProvider<List<Solid>, List<FaceInfo>> _beamFacesCollector;
        private IBoundingPlanesParser _boundaryPlanesParser;
        public LongitudinalRipCutBtlParser(DocumentContainer docH)
        {
            _docH = docH;
            _solidsExtractor = new JoinedSolidExtractor();
            _beamFacesCollector = new SimpleFaceInfoCollectorFromSolids();
            _boundaryPlanesParser = new BoundingPlanesParser();
        }
        /// <summary>
        /// Returns an empty list unless the type matches, the cutting element's line is parallel to
        /// the beam's initial left normal, and exactly one side plane has moved. Exceptions are
        /// swallowed.
        /// </summary>
        public List<RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes.ICut> Calculate(IParsedElement beamM, CutInfo cut)
        {
            List<RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes.ICut> cuts = new List<RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes.ICut>();
            try
            {
                if (cut.Type == RalnoDor.GeometryAnalyzer.Enums.CutType.LongitudinalRipCut)
                {
                    var ripCutLocationCurve = LocationUtils.GetLocationCurveCurve(cut.CuttingElement);
                    if (ripCutLocationCurve != null)
                    {
                        // The cutting line must be parallel to the initial left normal, in either
                        // direction, within 0.0001.
                        if (ripCutLocationCurve.Direction().AreEqualInAnyDirection(beamM.BPInitial.Left.Normal, 0.0001))
                        {
                            Solid ripCutSolid = null;
                            _docH.StartSubTransaction();
                            try
                            {
                            DocumentUtils.DeleteElement(cut.CuttingElement);
                            _docH.RegenerateDocument();
                            var solids = _solidsExtractor.Get(beamM.E, Transform.Identity, SolidUtilities.GetVisibleSolids);
                            if (!solids.IsNullOrEmptyIList())
                            {
                                // Solids with zero or negative volume are dropped. The first solid
                                // left is cloned so that later steps do not read geometry taken
                                // from the element inside the sub-transaction.
                                solids?.RemoveAll(x => x.Volume.IsLessOrEqual(0));
                                if (!solids.IsNullOrEmptyIList())
                                {
                                    ripCutSolid = SolidUtils.Clone(solids.FirstOrDefault());
                                }
                            }
                            }
                            finally
                            {
                                // The sub-transaction is closed in finally, so it ends even when
                                // the delete or the extraction throws.
                                _docH.CommitSubTransaction(true, false);
                            }
                            _docH.RegenerateDocument();
                            if (ripCutSolid != null)
                            {
                                var ripCutFaces = _beamFacesCollector.Provide(new List<Solid>() { ripCutSolid });
                                if (!ripCutFaces.IsNullOrEmptyIList())
                                {
                                    var ripCutSolidBp = _boundaryPlanesParser.Parse(beamM.PV, ripCutFaces, Transform.Identity);
                                    if (ripCutSolidBp != null)
                                    {
                                        //compare side planes
                                        var differentSidePlanes = beamM.BPInitial.SidePlanes.FindAll(x => !ripCutSolidBp.SidePlanes.Find(y => y.Normal.AreEqual(x.Normal)).IsOnPlane(x.Origin));
                                        // Zero moved sides or several moved sides give no cut.
                                        if (differentSidePlanes?.Count == 1)
                                        {
                                            var datumPlane = differentSidePlanes[0];
                                            // The reference side is taken from the cut solid, as
                                            // its plane that faces the same way as the moved side.
                                            var referenceSidePlane = ripCutSolidBp.FindPlaneByNormal(datumPlane.Normal, false);
                                            var cutPlane = beamM.BPInitial.FindSideCutPositionByPlaneOnRight(datumPlane);
                                            if (cutPlane != null)
                                            {
                                                RipCut ripCut = new RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.CutTypes.RipCut(cut);
                                                ripCut.Type = RalnoDor.GeometryAnalyzer.Enums.CutType.LongitudinalRipCut;
                                                ripCut.CutPositionPlane = cutPlane;
                                                ripCut.Position = beamM.BPInitial.FindPositionByNormal(cutPlane.Normal);
                                                ripCut.ReferenceSidePlane = referenceSidePlane;
                                                ripCut.CutDatumPlane = datumPlane;
                                                // The angle is fixed at a right angle and the depth
                                                // at zero.
                                                ripCut.Angle = Math.PI / 2;
                                                ripCut.Depth = 0;
                                                // For example, a side plane that lies 20 units
                                                // inward in the cut solid gives a distance of 20
                                                // here.
                                                ripCut.DistanceFromReferenceSide = datumPlane.DistanceTo(referenceSidePlane);
                                                cuts.Add(ripCut);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return cuts;
        }
        /// <summary>
        /// Returns true only when the detail command name, lowercased, equals "longitudinal rip
        /// cut" and the "CNC Command Proceed" parameter reads as the integer 1. A null element, a
        /// missing parameter or any exception gives false.
        /// </summary>
        public static bool IsLongitudinalRipCutElement(Element e)
        {
            try
            {
                if (e != null)
                {
                    if (CutsByDetailsHelperUtils.GetDetailCommandName(e, false).ToLower() == "longitudinal rip cut")
                    {
                        var s = e.GetParameter_InstanceOrType("CNC Command Proceed")?.AsInteger() == 1;
                        return s;
                    }
                    return false;
                }
            }
            catch
            {

            }
            return false;
        }
    }
}
