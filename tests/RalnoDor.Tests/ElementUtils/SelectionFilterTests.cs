/*
 * Checks which of five shared elements each pick filter allows, and how some filters judge
 * references. The elements and filters are static, so every case sees the same instances. A floor
 * type filed under the walls category shows how filters treat types. Each case names a filter and
 * gives the letters of the elements it must allow, in the order W, D, C, U, T.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using RalnoDor.ElementUtils;
using RalnoDor.Tests.Geometry;
using Xunit;

namespace RalnoDor.Tests.ElementUtils
{
    /// <summary>
    /// What the pick filters let the user pick (part 003's SelectionFilter).
    /// </summary>
    public class SelectionFilterTests
    {
        private static readonly Document Document = new Document();
        private static readonly Wall Wall = Document.AddElement(new Wall() { Category = Model.Category(BuiltInCategory.OST_Walls), Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(5, 0, 0))) });
        private static readonly FamilyInstance Door = Document.AddElement(new FamilyInstance(Model.Symbol(Document, "Door", "900")) { Category = Model.Category(BuiltInCategory.OST_Doors) });
        private static readonly Element Curved = Document.AddElement(new Wall() { Category = Model.Category(BuiltInCategory.OST_Walls), Location = new LocationCurve(Arc.Create(new XYZ(1, 0, 0), new XYZ(-1, 0, 0), new XYZ(0, 1, 0))) });
        private static readonly Element Uncategorised = Document.AddElement(new Wall());
        /// <summary>
        /// Because the type is filed under walls, category-based filters pass it, while
        /// instance-only filters reject it.
        /// </summary>
        private static readonly FloorType Type = Document.AddElement(new FloorType() { Category = Model.Category(BuiltInCategory.OST_Walls) });

        /// <summary>
        /// The keys match the cases below. A true second argument to SelectionFilterByCategory
        /// inverts the match: "walls" passes WCT and "not walls" passes D. The element without a
        /// category passes neither, and an empty category list matches nothing.
        /// </summary>
        private static readonly Dictionary<string, ISelectionFilter> Filters = new Dictionary<string, ISelectionFilter>()
        {
            { "walls", new SelectionFilter.SelectionFilterByCategory(new List<int>() { (int)BuiltInCategory.OST_Walls }) },
            { "not walls", new SelectionFilter.SelectionFilterByCategory(new List<int>() { (int)BuiltInCategory.OST_Walls }, true) },
            { "no category", new SelectionFilter.SelectionFilterByCategory(new List<int>()) },
            { "any but no category", new SelectionFilter.SelectionFilterByCategory(new List<int>(), true) },
            { "wall instances", new SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Walls }, true) },
            { "walls checked", new SelectionFilter.ElementCategoryFilter(new[] { BuiltInCategory.OST_Walls }, true, x => x.Location != null) },
            { "straight", new SelectionFilter.CurveDrivenElementsFilter() },
            { "instances", new SelectionFilter.FamilyInstanceFilter() },
            { "the door", new SelectionFilter.PredefinedElementFilter(new List<ElementId>() { Door.Id }) },
            { "not picked", new SelectionFilter.DistinctElementFiler(new List<string>() { Wall.UniqueId.ToUpper() }, new SelectionFilter.ElementFiler()) },
            { "walls or doors", new SelectionFilter.LogicalOrSelectionFilter(Filters0("walls"), new SelectionFilter.PipeFilter(), new SelectionFilter.LinkedFileDoorWindowSelectionFilter()) },
            { "and of none", new SelectionFilter.LogicalAndSelectionFilter() },
            { "or of none", new SelectionFilter.LogicalOrSelectionFilter() },
            { "no wall", new SelectionFilter.InverseSelectionFilter(Filters0("walls")) },
            { "nested without filter", new SelectionFilter.NestedSelectionFilter() },
            { "all but one", new SelectionFilter.PredicatesSelectionFilter(new System.Predicate<Element>[] { x => x.Category != null, x => x != Curved }) }
        };

        /// <summary>
        /// Returns a fresh filter that allows the walls category. The combined and inverted entries
        /// use it because Filters cannot be read while it is still being initialised.
        /// </summary>
        private static ISelectionFilter Filters0(string name) => new SelectionFilter.SelectionFilterByCategory(new List<int>() { (int)BuiltInCategory.OST_Walls });

        /// <summary>
        /// The elements are the straight wall, the door, the curved wall, an element without category and a type.
        /// </summary>
        [Theory]
        [InlineData("walls", "WCT")]
        [InlineData("not walls", "D")]
        [InlineData("no category", "")]
        [InlineData("any but no category", "WDCT")]
        [InlineData("wall instances", "")]
        [InlineData("walls checked", "")]
        [InlineData("straight", "W")]
        [InlineData("instances", "D")]
        [InlineData("the door", "D")]
        [InlineData("not picked", "DCT")]
        [InlineData("walls or doors", "WDCT")]
        [InlineData("and of none", "WDCUT")]
        [InlineData("or of none", "")]
        [InlineData("no wall", "DU")]
        [InlineData("nested without filter", "")]
        [InlineData("all but one", "WDT")]
        public void AFilterAllowsTheElementsOfItsRule(string filter, string allowed)
        {
            // The expected strings list the letters in the order these entries are added.
            var elements = new Dictionary<char, Element>() { { 'W', Wall }, { 'D', Door }, { 'C', Curved }, { 'U', Uncategorised }, { 'T', Type } };

            // For "no wall", the walls filter passes W, C and T, so its inverse allows D and U. An
            // AND of no filters allows all five elements, while an OR of none allows none.
            Assert.Equal(allowed, string.Concat(elements.Where(x => Filters[filter].AllowElement(x.Value)).Select(x => x.Key)));
        }

        [Fact]
        public void AReferenceIsAllowedByTheFiltersOwnRule()
        {
            var face = Shapes.Bottom();
            var floor = Document.AddElement(new Floor());
            floor.SetGeometry(new GeometryElement(new[] { new Solid(new[] { face }) }));
            // The filter is given the shared document, in which the floor that owns the face has
            // been added.
            var faceFilter = new SelectionFilter.PlanarFaceSelectionFilter(Document);

            // The face's own reference points at a planar face and is allowed. A reference to the
            // whole floor is not.
            Assert.True(faceFilter.AllowReference(face.Reference, XYZ.Zero));
            Assert.False(faceFilter.AllowReference(new Reference(floor), XYZ.Zero));
            // The inverted pipe filter allows even a null reference with a null point.
            Assert.True(new SelectionFilter.InverseSelectionFilter(new SelectionFilter.PipeFilter()).AllowReference(null, null));
            // With the third argument true, the category filter allows a null reference even
            // though its category list is empty.
            Assert.True(new SelectionFilter.SelectionFilterByCategory(new List<int>(), false, true).AllowReference(null, null));
        }
    }
}
