/*
 * Builds a reduced ParsedBeam that stops after the bounding planes. It computes PV through the
 * per-element calculator and applies the optional frame adjustment. It then collects faces from
 * the extracted solids and returns only PV, BP and Faces. The caller's transform t is passed to
 * the calculator, the solid extractor and the bounding-planes parser alike. Any exception, null
 * PV, empty face list or null BP yields null.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using System;
using System.Collections.Generic;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.GeometryParsers.CutParsing.Cuts;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations.PositionVectorsCalculators.PositionVectorsByFrameCorrection;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class BeamParserOnlyBoundingPlanes : IBeamParserWithMarkingCollector, IBeamParserBase
    {
        /// <summary>
        /// Can be replaced before Parse, and it decides which solids supply the faces.
        /// </summary>
        public Func<Element, Transform, List<Solid>> SolidExtractionFunc { get; set; } = SolidUtilities.GetVisibleSolids;
        public IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }
        public ICutsPrecollector InitialCutsCollector { get; set; }
        public IMarkingInfoCollector MarkingCollector { get; set; }

        /// <summary>
        /// The adjuster runs only when this property, FrameVectors and FrameBP are all non-null.
        /// </summary>
        public IPositionVectorsByFrameAdjuster BeamPositionVectorsByFrameAdjuster { get; set; }
        public FrameVectorBase FrameVectors { get; set; }
        public BoundingPlanes FrameBP { get; set; }

        public IParsedBeam Parse(Element beam, Transform t)
        {
            // Every failure inside the pipeline is caught and becomes a null result rather than
            // being propagated. This includes a collaborator property left null.
            try
            {
                // Here PV is calculated with t, not with the identity transform.
                var PV = PositionVectorsCalculatorProvider.Provide(beam).Calculate(beam, t);

                if (PV != null)
                {
                    if (this.BeamPositionVectorsByFrameAdjuster != null && FrameVectors != null && FrameBP != null)
                    {
                        // The adjuster's result replaces PV for all later steps.
                        PV = this.BeamPositionVectorsByFrameAdjuster.Provide(new PositionVectorsByFrameAdjusterArgs(FrameVectors, FrameBP, beam, PV));
                    }
                    
                    var solids = this.SolidsExtractor.Get(beam, t, SolidExtractionFunc);
                    var faces = this.BeamFacesCollector.Provide(solids);

                    if (!CollectionUtils.IsNullOrEmptyIList(faces))
                    {
                        // Bounding planes are parsed with t as well.
                        var BP = this.BoundaryPlanesParser.Parse(PV, faces, t);

                        if (BP != null)
                        {
                            // Only PV, BP and Faces are filled, and no bounding faces are
                            // computed.
                            return new ParsedBeam(beam) { PV = PV, BP = BP, Faces = faces};
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return null;
        }

    }
}
