using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations.Elements;
using RalnoDor.Common.ValueProviders.Implementations.ElementUniqueIds;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.Common
{
    /// <summary>
    /// Values derived from elements: the family of an instance, the key of elements of one kind, a new drafting view
    /// (part 001's element providers).
    /// </summary>
    public class DerivedValuesTests
    {
        private readonly Document _document = new Document();
        private readonly FamilySymbol _sleeveType;

        public DerivedValuesTests()
        {
            _sleeveType = Model.Symbol(_document, "Sleeve", "D100");
        }

        [Fact]
        public void TheFamilyOfAnInstanceIsItsTypesFamily()
        {
            var sleeve = _document.AddElement(new FamilyInstance(_sleeveType));

            Assert.Same(_sleeveType.Family, new ElementAsFamilyProvider().Provide(sleeve));
            Assert.Null(new ElementAsFamilyProvider().Provide(_sleeveType));
        }

        /// <summary>
        /// The key is "category id-family name-A-G": A in an assembly, G in a group. The family is the one the
        /// element's family parameter names; without it, its type's family name, or for an element with no type its
        /// own name.
        /// </summary>
        [Theory]
        [InlineData(true, false, "family", "-2000011-Basic Wall--G")]
        [InlineData(false, true, "family", "-2000011-Basic Wall-A-")]
        [InlineData(false, false, "type", "-2000011-Sleeve--")]
        [InlineData(false, false, "name", "-2000011-W1--")]
        public void TheKeyNamesCategoryFamilyAssemblyAndGroup(bool grouped, bool inAssembly, string familyFrom, string key)
        {
            var family = _document.AddElement(new Family() { Name = "Basic Wall" });
            var element = _document.AddElement(familyFrom == "type" ? new FamilyInstance(_sleeveType) : new Element());
            element.Name = "W1";
            element.Category = Model.Category(BuiltInCategory.OST_Walls);
            element.GroupId = grouped ? new ElementId(900) : ElementId.InvalidElementId;
            element.AssemblyInstanceId = inAssembly ? new ElementId(901) : ElementId.InvalidElementId;
            if (familyFrom == "type")
                _sleeveType.AddParameter(new Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Sleeve"));
            if (familyFrom == "family")
                element.AddParameter(new Parameter(BuiltInParameter.ELEM_FAMILY_PARAM, family.Id));

            Assert.Equal(key, new ElementCategoryFamilyAssemblyGroupKeyProvider().Provide(element));
        }

        /// <summary>
        /// A drafting view is made in a transaction at scale 1:1; with no drafting view type, or outside a transaction,
        /// none is made.
        /// </summary>
        [Fact]
        public void ANewDraftingViewIsMadeAtScaleOneInATransaction()
        {
            Assert.Null(new NewDraftingViewProvider().Provide(_document));
            var type = _document.AddElement(new ViewFamilyType() { Name = "Drafting View", ViewFamily = ViewFamily.Drafting });
            Assert.Null(new NewDraftingViewProvider().Provide(_document));

            using (var transaction = new Transaction(_document, "Drafting"))
            {
                transaction.Start();
                var view = new NewDraftingViewProvider().Provide(_document);
                transaction.Commit();

                Assert.IsType<ViewDrafting>(view);
                Assert.Equal((1, type.Id, "Drafting 1"), (view.Scale, view.GetTypeId(), view.Name));
                Assert.Same(view, _document.GetElement(view.Id));
            }
        }
    }
}
