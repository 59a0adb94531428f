/*
 * Produces a document-to-elements provider that collects structural framing beams and keeps only
 * those passing the rafter filter built for the chosen structural material. Unlike the lookup
 * factory, it adds no requirement that beams carry the host-mark parameter.
 */
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.Elements;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.BeamPositionAnalyzer.AllRaftersByNama;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System.Collections.Generic;

namespace RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup
{
    public class RaftersProviderFactory : IFactory<IValueProvider<Document, List<Element>>>
    {
        StructuralMaterialType _beamsMaterialType = StructuralMaterialType.Wood;

        public RaftersProviderFactory(StructuralMaterialType materialType)
        {
            // The constructor argument replaces the Wood initializer, so the filter always follows
            // the material given here.
            _beamsMaterialType = materialType;
        }
        public IValueProvider<Document, List<Element>> Construct()
        {
            return new ElementsProviderWithFiler(new StructuralFramingBeamsProvider(), RaftersPositionAnalyzerFactory.ConstructRaftersFilter(_beamsMaterialType));
        }
    }
}
