/*
 * Tests how a rafter finds its roof: BeamRoofProvider parses only the rafter's position vectors,
 * asks a factory for a filter built on that parsed beam, and returns the one roof that passes.
 * Roofs here are plain elements with a roof category and a bounding box. BoxTestFactory builds a
 * filter on boxes alone, the alternative to the default factory and the solids test.
 */
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Implementations;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.ElementExtentions;
using RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup;
using RalnoDor.GeometryAnalyzer.Analyzers.PositionAnalyzers.RafterBeamsHostLookup.RafterHostLookup;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Implementations;
using RalnoDor.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.Repository.Data.Factory.Interfaces;
using Xunit;
using static RalnoDor.Tests.ElementUtils.Model;

namespace RalnoDor.Tests.GeometryAnalyzer
{
    public class RoofLookupTests
    {
        private readonly Document _document = new Document();
        private readonly FamilyInstance _rafter;

        public RoofLookupTests()
        {
            // The rafter rises from (0,0,3) to (0,4,5), so its line climbs 2 over 4 along Y.
            _rafter = Framing.Beam(_document, new XYZ(0, 0, 3), new XYZ(0, 4, 5));
        }

        /// <summary>
        /// A roof here has only a category and a box, no geometry.
        /// </summary>
        private Element Roof(XYZ min, XYZ max) => _document.AddElement(new Element() { Category = Category(BuiltInCategory.OST_Roofs) }).WithBox(min, max);

        /// <summary>
        /// The roof test that runs without the host's kernel: the rafter's centre line within the roof's box.
        /// </summary>
        private class BoxTestFactory : IFactory<ICompositionFilter<Element>, IParsedBeam>
        {
            /// <summary>
            /// The box filter is the only member of an AND composite, so it alone decides.
            /// </summary>
            public ICompositionFilter<Element> Construct(IParsedBeam helper) => new CompositeElementAndFilter<Element>() { Filters = { new RoofBelongsToBeamByBoundingBoxFilter(helper) } };
        }

        private BeamRoofProvider Provider(IFactory<ICompositionFilter<Element>, IParsedBeam> factory)
        {
            return new BeamRoofProvider(new DocumentContainer(_document), new RoofProvider(), new BeamParserOnlyPositionVectors() { PositionVectorsCalculatorProvider = Framing.BeamVectors() }, factory);
        }

        [Fact]
        public void RafterGetsTheOneRoofWhoseBoxHoldsItsLine()
        {
            // This box holds the whole line; the second one starts at y = 3 and leaves the
            // rafter's lower end out.
            var roof = Roof(new XYZ(-1, -0.2, 2.9), new XYZ(1, 4.2, 5.1));
            Roof(new XYZ(-1, 3, 4), new XYZ(1, 8, 6));

            Assert.Same(roof, Provider(new BoxTestFactory()).Provide(_rafter));
        }

        [Fact]
        public void RafterInTwoRoofsOrWhereTheKernelIsNeededGetsNone()
        {
            Roof(new XYZ(-1, -0.2, 2.9), new XYZ(1, 4.2, 5.1));
            Roof(new XYZ(-2, -1, 2), new XYZ(2, 5, 6));

            // Both boxes hold the whole line, and with two matching roofs the provider gives none.
            Assert.Null(Provider(new BoxTestFactory()).Provide(_rafter));
            // The default factory's provider also gives none for this rafter.
            Assert.Null(new BeamRoofProviderFactory(new DocumentContainer(_document)).Construct().Provide(_rafter));
        }

        [Fact]
        public void BoxTestAllowsTheToleranceAndKeepsItsFilterOnTheBeam()
        {
            var parsed = new BeamParserOnlyPositionVectors() { PositionVectorsCalculatorProvider = Framing.BeamVectors() }.Parse(_rafter, Transform.Identity);
            var filter = new RoofBelongsToBeamByBoundingBoxFilter(parsed);

            // This box stops 0.3 short of each end in Y and Z (0.3 against 0, 3.3 against 3, 3.7
            // against 4, 4.7 against 5) and still passes; stopping 0.4 short in Y fails.
            Assert.True(filter.Belongs(Roof(new XYZ(-0.3, 0.3, 3.3), new XYZ(0.3, 3.7, 4.7))));
            Assert.False(filter.Belongs(Roof(new XYZ(-0.3, 0.4, 3.3), new XYZ(0.3, 3.7, 4.7))));
            // The box filter stores its combined filter on the parsed beam under this key.
            Assert.True(parsed.AdditionalCachedProperties.ContainsKey("BoundingBoxContainsPointFilterLogicalAndFilter"));
            // The start and end solids test does not accept the rafter itself.
            Assert.False(new RoofBelongsToBeamByStardEndSolidsIntersection(parsed).Belongs(_rafter));
        }
    }
}
