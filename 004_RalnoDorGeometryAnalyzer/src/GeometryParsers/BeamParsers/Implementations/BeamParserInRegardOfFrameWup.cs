/*
 * Builds a parsed beam from a Revit element, orienting its position vectors against a frame's
 * vectors before it locates bounding planes and faces. Position vectors come from a calculator
 * chosen for each element. When the frame is not flipped, the fence and top sides may be swapped;
 * otherwise a half-turn rotation is chosen from whichever local axis matches the frame. Visible
 * solids then give the beam faces, from which bounding planes are parsed. Faces that match the
 * element's original family geometry, or that lie on a side plane, become candidates for the
 * bounding-faces parser. Any exception, or a null result at any stage, makes Parse return null.
 */
using System;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.Utilities;
using RalnoDor.Geometry.Extensions;
using RalnoDor.GeometryAnalyzer.Models;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class BeamParserInRegardOfFrameWup : IBeamParserBase
    {
        /// <summary>
        /// Visible solids feed the face and bounding-plane analysis; the setter lets callers
        /// substitute another extraction routine.
        /// </summary>
        public Func<Element, Transform, List<Solid>> SolidExtractionFunc { get; set; }  = SolidUtilities.GetVisibleSolids;
        /// <summary>
        /// Original family geometry is read only after bounding planes are found, to decide which
        /// visible faces count as boundary candidates.
        /// </summary>
        public Func<Element, Transform, List<Solid>> SolidOriginalExtractionFunc { get; set; } = SolidUtilities.GetOriginalGeometryForFamilyInstance;
        public IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }
        /// <summary>
        /// Must be set before Parse; its Fliped flag chooses between swapping and rotating the
        /// position vectors.
        /// </summary>
        public FrameVectorBase FrameVectors { get; set; }

        public IParsedBeam Parse(Element member, Transform t)
        {
            try
            {
                // Vectors are calculated in model coordinates with an identity transform, so the t
                // argument plays no part here.
                PositionVectors pV = PositionVectorsCalculatorProvider.Provide(member).Calculate(member, Transform.Identity);

                if (pV != null)
                {
                    if (!FrameVectors.Fliped)
                    {
                        pV = SwapVectorsByFrame(member, pV, FrameVectors);
                    }
                    else
                    {
                        Transform rT = Transform.Identity;
                        // The checks run in order with a 0.0001 tolerance and match vectors in
                        // either direction. Only the first match picks the rotation axis, and if
                        // none match the transform stays identity.
                        if (pV.Left.IsVectorsEqualAnySideByPointCompare(FrameVectors.BottomToTop, 0.0001))
                        {
                            rT = Transform.CreateRotation(pV.Left, Math.PI);
                        }
                        else if (pV.TopSide.IsVectorsEqualAnySideByPointCompare(FrameVectors.Normal, 0.0001))
                        {
                            rT = Transform.CreateRotation(pV.FenceSide, Math.PI);
                        }
                        else if (pV.FenceSide.IsVectorsEqualAnySideByPointCompare(FrameVectors.Normal, 0.0001))
                        {
                            rT = Transform.CreateRotation(pV.TopSide, Math.PI);
                        }
                        pV.GetTransformTo(rT);
                    }

                    var solids = SolidsExtractor.Get(member, Transform.Identity, SolidExtractionFunc);

                    var beamFaces = BeamFacesCollector.Provide(solids);

                    if (!CollectionUtils.IsNullOrEmptyIList(beamFaces))
                    {
                        BoundingPlanes bP = BoundaryPlanesParser.Parse(pV, beamFaces, Transform.Identity);
                        if (bP != null)
                        {                            
                            var originalSolids = SolidsExtractor.Get(member, Transform.Identity, SolidOriginalExtractionFunc);
                            var allFacesOriginal = BeamFacesCollector.Provide(originalSolids);
                            // A visible face is kept if some original-geometry face coincides with
                            // it by point comparison or equality, or if it lies on a side bounding
                            // plane. Faces that exist only in the visible solids and lie off the
                            // side planes are dropped.
                            var boundaryCandidates = beamFaces.FindAll(x => allFacesOriginal.Any(f => FaceUtils.IsOnFaceByPointDoubleCompare(f.F, x.F, 0.0001) ||
                                                                                                     FaceUtils.IsFacesEqual(f.F, x.F)) ||
                                                                            bP.FaceIsOnSidePlane(x));
                            BoundingFaces bF = BoundaryFacesParserProvider.Provide(member).Parse(pV, bP, boundaryCandidates);
                            return new ParsedBeam(member) { PV = pV, BP = bP, BF = bF, Faces = beamFaces };
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return null;
        }
        /// <summary>
        /// Acts only when the fence side equals the frame normal. Fence and its opposite are
        /// exchanged, and table and top are exchanged. The same instance is modified and returned.
        /// </summary>
        private PositionVectors SwapVectorsByFrame(Element member, PositionVectors pV, FrameVectorBase frameVectors)
        {
            if (pV.FenceSide.AreEqual(frameVectors.Normal))
            {
                var temp = pV.FenceSide;
                pV.FenceSide = pV.FenceSideOp;
                pV.FenceSideOp = temp;
                var temp1 = pV.TableSide;
                pV.TableSide = pV.TopSide;
                pV.TopSide = temp1;
            }

            return pV;
        }
    }
}
