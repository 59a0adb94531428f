/*
 * Decides whether a roof belongs to a parsed beam through three Revit element tests, which
 * RoofBelongsToBeamFilterFactory places in one composite per beam. One test checks that the roof's
 * bounding box holds every point of the beam's solid-based location curve. Another checks that the
 * roof intersects the beam element, and the third that small spheres at both ends of the trimmed
 * curve both touch the roof. Each test turns any exception into false, and the first two only pass
 * elements in the roofs category. Two tests read the beam's AdditionalCachedProperties so one
 * filter object can be shared across roofs.
 */
using RalnoDor.Common.Filtering.Implementations;
using RalnoDor.Common.Filtering.Implementations.Filters.ParameterFilters;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Geometry;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Revit.UnitUtilities;
using Autodesk.Revit.DB;
using System.Linq;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup
{
    public class RoofBelongsToBeamByStardEndSolidsIntersection : IFilter<Element>
    {

        public string Name { get; set; }
        public string Guid { get; set; }
        public IParsedBeam PB { get; set; }

        /// <summary>
        /// Sphere radius in model units; the curve is also trimmed by this amount at each end.
        /// </summary>
        public double Radius = 0.03280839895;

        public RoofBelongsToBeamByStardEndSolidsIntersection(IParsedBeam pb)
        {
            PB = pb;
        }

        public bool Belongs(Element roof)
        {
            try
            {
                var curve = PB.LC_by_Solids;
                // Trimming pulls the sphere centres inside the beam ends and is skipped for short
                // curves. The threshold is 2.5 × 0.0328 ≈ 0.082: a curve of length 1.0 is
                // shortened to about 0.934, while one of length 0.05 keeps its ends.
                if (curve.ApproximateLength > Radius * 2.5)
                {
                    curve = CurveUtils.LenthenCurve(curve, -Radius, -Radius);
                }
                var sphereStart = SolidUtilities.CreateSphereAt(CurveUtils.GetEndPoint(curve, 0), Radius);
                var sphereEnd = SolidUtilities.CreateSphereAt(CurveUtils.GetEndPoint(curve, 1), Radius);
                var fl1 = new ElementIntersectsSolidFilter(sphereStart);
                var fl2 = new ElementIntersectsSolidFilter(sphereEnd);

                // Both spheres must intersect the roof geometry, so a roof touching only one end
                // of the beam is rejected.
                var bothEndsFilter = new LogicalAndFilter(fl1, fl2);
                return bothEndsFilter.PassesFilter(roof);
            }
            catch { }
            return false;
        }

        public void Reset()
        {
        }
    }
    public class RoofBelongsToBeamByElementInstersection : IFilter<Element>
    {

        public string Name { get; set; }
        public string Guid { get; set; }
        public IParsedBeam PB { get; set; }

        public RoofBelongsToBeamByElementInstersection(IParsedBeam pb)
        {
            PB = pb;
        }

        public bool Belongs(Element roof)
        {
            try
            {
                // Reuses a filter cached on the parsed beam under this key when present; otherwise
                // one is built from the beam element.
                var fl = PB.AdditionalCachedProperties.ContainsKey("ElementIntersectsElementFilter") ? PB.AdditionalCachedProperties["ElementIntersectsElementFilter"] as ElementIntersectsElementFilter : null;
                if (fl == null)
                {
                    fl = new ElementIntersectsElementFilter(PB.E);
                }
                // The collector is limited to this one roof id, so Any reports whether that roof
                // is in the roofs category and intersects the beam.
                var fec = new FilteredElementCollector(PB.E.Document, new System.Collections.Generic.List<ElementId>() { roof.Id });
                fec = fec.OfCategory(BuiltInCategory.OST_Roofs)
                    .WherePasses(fl);
                if (fec.Any())
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        public void Reset()
        {
        }
    }
    public class RoofBelongsToBeamByBoundingBoxFilter : IFilter<Element>
    {

        public string Name { get; set; }
        public string Guid { get; set; }
        public IParsedBeam PB { get; set; }
        public RoofBelongsToBeamByBoundingBoxFilter(IParsedBeam pb)
        {
            PB = pb;
        }

        public bool Belongs(Element roof)
        {
            try
            {
                // The AND filter is built once per parsed beam and cached on it, so later roofs
                // tested against the same beam skip the rebuild.
                var lg = PB.AdditionalCachedProperties.ContainsKey("BoundingBoxContainsPointFilterLogicalAndFilter") ? PB.AdditionalCachedProperties["BoundingBoxContainsPointFilterLogicalAndFilter"] as LogicalAndFilter : null;
                if (lg == null)
                {
                    var flList = new System.Collections.Generic.List<ElementFilter>();

                    foreach (XYZ p in PB.LC_by_Solids.GetCurvePointsAll())
                    {
                        // Each curve point must lie in the roof's bounding box widened by this
                        // tolerance; under LogicalAndFilter, one point outside rejects the roof.
                        flList.Add(new BoundingBoxContainsPointFilter(p, 0.3280839895));
                    }
                    lg = new LogicalAndFilter(flList);
                    PB.AdditionalCachedProperties["BoundingBoxContainsPointFilterLogicalAndFilter"] = lg;
                }

                var fec = new FilteredElementCollector(PB.E.Document, new System.Collections.Generic.List<ElementId>() { roof.Id });
                fec = fec.OfCategory(BuiltInCategory.OST_Roofs)
                    .WherePasses(lg);
                if (fec.Any())
                {
                    return true;
                }
            }
            catch { }
            return false;
        }
        public void Reset()
        {
        }
    }
    public class RoofBelongsToBeamFilterFactory : RalnoDor.Repository.Data.Factory.Interfaces.IFactory<ICompositionFilter<Element>, IParsedBeam>
    {
        /// <summary>
        /// The tests are added in this order: bounding box, element intersection, then end spheres,
        /// all sharing the same parsed beam.
        /// </summary>
        public ICompositionFilter<Element> Construct(IParsedBeam helper)
        {
            var cmf = new CompositeElementAndFilter<Element>();
            cmf.Filters.Add(new RoofBelongsToBeamByBoundingBoxFilter(helper));
            cmf.Filters.Add(new RoofBelongsToBeamByElementInstersection(helper));
            cmf.Filters.Add(new RoofBelongsToBeamByStardEndSolidsIntersection(helper));
            return cmf;
        }

    }
}
