/*
 * Tests providers that collect elements from a document by category, by class, through a filter
 * over another provider, or cast to a class. The constructor adds two walls and one beam instance
 * that every test reads. Providers nest: a filtering provider wraps a source provider and a
 * casting provider wraps a filtering one, so the document is passed in at the outer Provide call.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.Elements;
using RalnoDor.Common.ValueProviders.Implementations.ElementValues;
using RalnoDor.ElementExtentions;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.Common
{
    /// <summary>
    /// Collecting elements from a document by category, by class and by filter (part 001's element providers).
    /// </summary>
    public class ElementsProvidersTests
    {
        private readonly Document _document = new Document();
        private readonly Wall _outer;
        private readonly Wall _inner;
        private readonly Element _beam;

        public ElementsProvidersTests()
        {
            // Walls are added outer first, and the category provider is expected to give them back
            // in this order.
            _outer = _document.AddElement(new Wall() { Name = "Outer", Category = Model.Category(BuiltInCategory.OST_Walls) });
            _inner = _document.AddElement(new Wall() { Name = "Inner", Category = Model.Category(BuiltInCategory.OST_Walls) });
            // The beam is the only FamilyInstance and the only structural framing element, so the
            // class and beam providers both give just this one.
            _beam = _document.AddElement(new FamilyInstance(Model.Symbol(_document, "Beam", "IPE 200")) { Name = "IPE 200", Category = Model.Category(BuiltInCategory.OST_StructuralFraming) });
        }

        /// <summary>
        /// The filter of the tests: elements of a name.
        /// </summary>
        private class NameFilter : IFilter<Element>
        {
            private readonly string _name;

            public NameFilter(string name) => _name = name;

            /// <summary>
            /// Exact, case-sensitive comparison of Element.Name.
            /// </summary>
            public bool Belongs(Element item) => item.Name == _name;
        }

        [Fact]
        public void ElementsAreCollectedByCategoryClassAndFilter()
        {
            var walls = new ElementsProviderOfCategory(BuiltInCategory.OST_Walls);
            // Spelled "Filer" as the type is; it keeps only the walls of the inner provider that
            // pass the name filter.
            var outer = new ElementsProviderWithFiler(walls, new NameFilter("Outer"));

            Assert.Equal(new Element[] { _outer, _inner }, walls.Provide(_document));
            Assert.Equal(new[] { _beam }, new StructuralFramingBeamsProvider().Provide(_document));
            // No roof was added, so the roof provider gives nothing.
            Assert.Empty(new RoofProvider().Provide(_document));
            Assert.Equal(new[] { _beam }, new ElementsProviderOfType(typeof(FamilyInstance)).Provide(_document));
            Assert.Equal(new[] { _outer }, outer.Provide(_document));
            Assert.Equal(new[] { _outer }, new ElementProviderWithCast<Wall>(outer).Provide(_document));
            // The element filter narrows the document to walls, then the name filter keeps
            // "Inner".
            Assert.Equal(new[] { _inner }, new ElementsProviderByElementFilerProvider(new DocumentContainer(_document), new ElementCategoryFilter(BuiltInCategory.OST_Walls), new NameFilter("Inner")).Provide());
        }

        /// <summary>
        /// No filter gives no elements rather than all; an element of another class cannot be cast; a provider
        /// needs both its parts.
        /// </summary>
        [Fact]
        public void WithoutAFilterOrOfAnotherClassNoElementsAreGiven()
        {
            // Every element passes the class, and the name keeps only the beam, which is not a
            // Wall.
            var all = new ElementsProviderWithFiler(new ElementsProviderOfType(typeof(Element)), new NameFilter("IPE 200"));

            // A null second filter gives an empty result, not every wall.
            Assert.Empty(new ElementsProviderByElementFilerProvider(new DocumentContainer(_document), new ElementCategoryFilter(BuiltInCategory.OST_Walls), null).Provide());
            Assert.Throws<InvalidCastException>(() => new ElementProviderWithCast<Wall>(all).Provide(_document));
            // An empty source stays empty through both the filter and the cast, so nothing is
            // cast.
            Assert.Empty(new ElementProviderWithCast<Wall>(new ElementsProviderWithFiler(new ElementsProviderEmpty(), new NameFilter("Outer"))).Provide(_document));
            // The null source is refused at construction, before any Provide call.
            Assert.Throws<ArgumentNullException>(() => new ElementsProviderWithFiler(null, new NameFilter("Outer")));
        }
    }
}
