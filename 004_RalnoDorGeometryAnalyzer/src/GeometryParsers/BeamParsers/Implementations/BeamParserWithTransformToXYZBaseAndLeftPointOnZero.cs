/*
 * Parses a Revit element into a ParsedBeam in a derived local frame. A composed transform tr is
 * built from PV's Right, TopSide and FenceSideOp and the global basis at the origin. It is then
 * translated so that the start of BP.TableFenceL lands at the origin. PV is transformed in place
 * by GetTransformTo, while tr is what the solid extractor receives, so faces arrive already in the
 * local frame and BP is parsed with identity. After the final extraction, PV sides may be swapped
 * depending on plane distances. A null PV, empty faces or null BP yields null.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Geometry;
using RalnoDor.Geometry.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using RalnoDor.GeometryAnalyzer.ValueObjects;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.GeometryAnalyzer.Models;
using RalnoDor.Utilities;

namespace RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations
{
    public class BeamParserWithTransformToXYZBaseAndLeftPointOnZero : IBeamParserBase
    {
        public Func<Element, Transform, List<Solid>> SolidExtractionFunc { get; set; } = SolidUtilities.GetVisibleSolids;
        public Func<Element, Transform, List<Solid>> SolidOriginalExtractionFunc { get; set; } = SolidUtilities.GetOriginalGeometryForFamilyInstance;
        public IValueProvider<Element, IPositionVectorsCalculator> PositionVectorsCalculatorProvider { get; set; }
        public ISolidExtractor SolidsExtractor { get; set; }
        public IValueProvider<List<Solid>, List<FaceInfo>> BeamFacesCollector { get; set; }
        public IBoundingPlanesParser BoundaryPlanesParser { get; set; }
        public IValueProvider<Element, IBoundingFacesParser> BoundaryFacesParserProvider { get; set; }

        public IParsedBeam Parse(Element member, Transform t)
        {
            // PV is calculated in the element's own coordinates, because tr is derived from it.
            var PV = this.PositionVectorsCalculatorProvider.Provide(member).Calculate(member, Autodesk.Revit.DB.Transform.Identity);
            if (PV != null)
            {
                var tr = Autodesk.Revit.DB.Transform.Identity;
                tr = TransformUtils.GetTransformToXYZPlane(PV.Right,
                    PV.TopSide,
                    PV.FenceSideOp,
                    XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, XYZ.Zero);
                // Called for its effect on PV, which moves it into the frame of tr.
                PV.GetTransformTo(tr);
                // A second correction follows if Right is not yet +X. Right may equal -X, or it
                // may be any other direction. In both cases a transform from GetTransformToXPlane
                // is applied to PV.
                if (PV.Right.AreEqual(XYZ.BasisX.Negate()))
                {
                    var trR = TransformUtils.GetTransformToXPlane(PV.Right, null);
                    PV.GetTransformTo(trR);
                    PV.AppliedTransform = tr;
                }
                else if (!PV.Right.IsTwoPointsEqualByDoubleComparison(XYZ.BasisX))
                {
                    var trR = TransformUtils.GetTransformToXPlane(PV.Right, null);
                    PV.GetTransformTo(trR);
                    // Revit composition applies tr first and then trR, so later solid extraction
                    // gets the same extra correction as PV.
                    tr = trR * tr;
                    PV.AppliedTransform = tr;
                }

                // Solids are extracted with tr, so BP parsing below can use identity.
                var solids = this.SolidsExtractor.Get(member, tr, SolidExtractionFunc);
                var faces = this.BeamFacesCollector.Provide(solids);

                if (!CollectionUtils.IsNullOrEmptyIList(faces))
                {
                    var BP = this.BoundaryPlanesParser.Parse(PV, faces, Autodesk.Revit.DB.Transform.Identity);

                    if (BP != null)
                    {
                        // Start point of TableFenceL. If it is at (2, -1, 0.5), a translation by
                        // (-2, 1, -0.5) is composed after tr, which moves that point to the
                        // origin.
                        var vLeftPoint = CurveUtils.GetEndPoint(BP.TableFenceL, 0);
                        tr = Transform.CreateTranslation(XYZ.Zero - vLeftPoint) * tr;

                        // Solids, faces and BP are recomputed because the earlier ones were taken
                        // before the translation.
                        solids = this.SolidsExtractor.Get(member, tr, SolidExtractionFunc);
                        faces = this.BeamFacesCollector.Provide(solids);
                        BP = this.BoundaryPlanesParser.Parse(PV, faces, Autodesk.Revit.DB.Transform.Identity);

                        // dfs is the distance from FenceSide to FenceSideOp, and dts is the
                        // distance from TableSide to TopSide.
                        var dfs = PlaneUtils.GetDistanceBetweenPlanes(BP.FenceSide, BP.FenceSideOp);
                        var dts = PlaneUtils.GetDistanceBetweenPlanes(BP.TableSide, BP.TopSide);

                        // The sides are swapped only when the distances differ beyond tolerance
                        // and dfs is smaller. For example, dfs 0.1 and dts 0.2 triggers SwapSides
                        // and a fresh BP. Equal distances, or a larger dfs, leave PV unchanged.
                        if (!DoubleUtilities.IsDoublesEqual(dfs, dts))
                        {
                            if (dfs < dts)
                            {
                                PV.SwapSides();
                                BP = this.BoundaryPlanesParser.Parse(PV, faces, Autodesk.Revit.DB.Transform.Identity);
                                dfs = PlaneUtils.GetDistanceBetweenPlanes(BP.FenceSide, BP.FenceSideOp);
                                dts = PlaneUtils.GetDistanceBetweenPlanes(BP.TableSide, BP.TopSide);
                            }
                        }

                        // The original geometry is extracted with the same final tr, so its faces
                        // can be compared with the visible ones.
                        var orignalSolids = this.SolidsExtractor.Get(member, tr, SolidOriginalExtractionFunc);
                        var allFacesOriginal = this.BeamFacesCollector.Provide(orignalSolids);
                        // This is the same filter as in BeamParser, except that it also accepts a
                        // face IsFacesEqual judges equal to an original face.
                        var facesOfInterest = faces.FindAll(x => allFacesOriginal.Any(f => f.F.IsOnFaceByPointDoubleCompare(x.F) || f.F.IsFacesEqual(x.F)) || BP.FaceIsOnSidePlane(x));
                        var BF = this.BoundaryFacesParserProvider.Provide(member).Parse(PV, BP, facesOfInterest);

                        // ElementPv, the original-geometry planes and JoinedSolid are not set
                        // here.
                        return new ParsedBeam(member) { PV = PV, BP = BP, BF = BF, Faces = faces };
                    }
                }
            }

            return null;
        }
    }
}
