/*
 * Turns a Revit element into a ParsedBeam through a chain of injected collaborators. A calculator
 * chosen per element produces PV, and an optional frame adjuster may replace it. Solids are then
 * extracted and turned into faces, from which bounding planes and bounding faces are derived.
 * Bounding planes are built from the faces of both solid-extraction functions, with the adjusted
 * PV and with an unadjusted copy, and all of these are stored side by side. Every collaborator
 * property except FrameVectors and FrameBP must be set before Parse is called, and a null PV, an
 * empty face list or a null BP yields null.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.PositionVectorsCalculators.PositionVectorsByFrameCorrection;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class BeamParser : IBeamParserBase
    {
        /// <summary>
        /// Optional. When this field is null, or FrameVectors or FrameBP is unset, Parse skips the
        /// frame correction.
        /// </summary>
        private IPositionVectorsByFrameAdjuster _positionVectorsByFrameAdjuster;

        /// <summary>
        /// Can be swapped before Parse. The faces from this extraction drive BP and the returned
        /// Faces.
        /// </summary>
        public Func<Element, Transform, List<Solid>> SolidExtractionFunc { get; set; } = SolidUtilities.GetVisibleSolids;
        /// <summary>
        /// Its faces decide which visible faces reach the bounding-faces parser, and they feed the
        /// two extra bounding-plane results.
        /// </summary>
        public Func<Element, Transform, List<Solid>> SolidOriginalExtractionFunc { get; set; } = SolidUtilities.GetOriginalGeometryForFamilyInstance;
        public IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }

        /// <summary>
        /// FrameVectors and FrameBP must both be non-null for the adjuster to run.
        /// </summary>
        public FrameVectorBase FrameVectors { get; set; }
        public BoundingPlanes FrameBP { get; set; }

        public BeamParser(IPositionVectorsByFrameAdjuster positionVectorsByFrameAdjuster)
        {
            this._positionVectorsByFrameAdjuster = positionVectorsByFrameAdjuster;
        }

        public IParsedBeam Parse(Element beam, Transform t)
        {
            // PV is calculated with the identity transform, while the solids below are extracted
            // with t.
            var PV = PositionVectorsCalculatorProvider.Provide(beam).Calculate(beam, Transform.Identity);

            if (PV != null)
            {
                // The copy is taken before any adjustment, so ElementPv and BpByElementPv reflect
                // the calculator's own result.
                var cloned = PV.Clone();

                if (this._positionVectorsByFrameAdjuster != null && FrameVectors != null && FrameBP != null)
                {
                    PV = this._positionVectorsByFrameAdjuster.Provide(new PositionVectorsByFrameAdjusterArgs(FrameVectors, FrameBP, beam, PV));
                }
                
                var solids = this.SolidsExtractor.Get(beam, t, SolidExtractionFunc);
                var faces = this.BeamFacesCollector.Provide(solids);

                // A null or empty face list ends parsing with null.
                if (!CollectionUtils.IsNullOrEmptyIList(faces))
                {
                    var BP = this.BoundaryPlanesParser.Parse(PV, faces, Autodesk.Revit.DB.Transform.Identity);

                    if (BP != null)
                    {
                        var orignalSolids = this.SolidsExtractor.Get(beam, t, SolidOriginalExtractionFunc);
                        var allFacesOriginal = this.BeamFacesCollector.Provide(orignalSolids);
                        // Keeps a face if it lies on any face of the original geometry, or if BP
                        // places it on a side plane. Only these faces reach the bounding-faces
                        // parser.
                        var facesOfInterest = faces.FindAll(x => allFacesOriginal.Any(f => f.F.IsOnFaceByPointDoubleCompare(x.F)) || BP.FaceIsOnSidePlane(x));
                        var BF = this.BoundaryFacesParserProvider.Provide(beam).Parse(PV, BP, facesOfInterest);
                        // Bounding planes are also parsed from the original-geometry faces, once
                        // with the adjusted PV and once with the unadjusted copy.
                        var BpOriginalGeometry = this.BoundaryPlanesParser.Parse(PV, allFacesOriginal, Autodesk.Revit.DB.Transform.Identity);
                        var BpByElementPv = this.BoundaryPlanesParser.Parse(cloned, allFacesOriginal, Autodesk.Revit.DB.Transform.Identity);

                        // JoinedSolid is the first solid in the extracted list.
                        return new ParsedBeam(beam) { ElementPv = cloned, PV = PV, BP = BP, BF = BF, BpOriginalGeometry = BpOriginalGeometry, BpByElementPv = BpByElementPv, Faces = faces, JoinedSolid = solids[0] };
                    }
                }
            }

            return null;
        }
    }
}
