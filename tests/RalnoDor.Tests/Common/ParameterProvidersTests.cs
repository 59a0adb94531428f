/*
 * Tests providers that find one Parameter of an element by looking on the instance, its type, its
 * family, its host or the host's type, matched by built-in id or by name and, for some, by the
 * shared flag. The constructor builds a floor with its floor type and a sleeve instance whose
 * HOST_ID_PARAM points at the floor. Tests put same-named shared and non-shared pairs on one
 * element, so a flag-aware provider has to pick the right one. Results are compared by reference,
 * so a provider must return the very object added.
 */
using System;
using Autodesk.Revit.DB;
using RalnoDor.Common.ValueProviders.Implementations.Parameters;
using RalnoDor.Common.ValueProviders.Interfaces;
using RalnoDor.Tests.ElementUtils;
using Xunit;

namespace RalnoDor.Tests.Common
{
    /// <summary>
    /// Finding a parameter of an element: on the instance, its type, its family, its host or its host's type; by
    /// built-in id or by name; shared or not (part 001's parameter providers).
    /// </summary>
    public class ParameterProvidersTests
    {
        private readonly Document _document = new Document();
        private readonly Floor _floor;
        private readonly FamilySymbol _sleeveType;
        private readonly FamilyInstance _sleeve;

        public ParameterProvidersTests()
        {
            var floorType = _document.AddElement(new FloorType() { Name = "Slab 200" });
            _floor = _document.AddElement(new Floor() { FloorType = floorType, Category = Model.Category(BuiltInCategory.OST_Floors) });
            _sleeveType = Model.Symbol(_document, "Sleeve", "D100");
            _sleeve = _document.AddElement(new FamilyInstance(_sleeveType));
            // The sleeve's link to the floor; an instance made without it has no host for the host
            // providers to search.
            _sleeve.AddParameter(new Parameter(BuiltInParameter.HOST_ID_PARAM, _floor.Id));
        }

        /// <summary>
        /// Adds a named parameter with an empty value and returns the object AddParameter gives
        /// back, for Assert.Same.
        /// </summary>
        private static Parameter Add(Element element, string name, bool isShared)
        {
            return element.AddParameter(new Parameter(name, "") { IsShared = isShared });
        }

        [Fact]
        public void EachProviderFindsTheParameterWhereItLooks()
        {
            var family = _sleeve.AddParameter(new Parameter(BuiltInParameter.ELEM_FAMILY_PARAM, _sleeveType.Family.Id));
            var mark = Add(_sleeve, "Mark", false);
            // Same name as the one above but shared; the name-only provider is expected to return
            // the non-shared one and the flag-aware provider this one.
            var sharedMark = Add(_sleeve, "Mark", true);
            var familyName = _sleeveType.AddParameter(new Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM, "Sleeve"));
            var width = Add(_sleeveType, "Width", false);
            var sharedWidth = Add(_sleeveType, "Width", true);
            // The hosting behaviour is stored as the integer of the enum value.
            var hosting = _sleeveType.Family.AddParameter(new Parameter(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR, (int)FamilyHostingBehavior.Floor));
            var maker = Add(_sleeveType.Family, "Maker", false);
            var sharedMaker = Add(_sleeveType.Family, "Maker", true);
            // Put on the floor, not the sleeve, so only a host lookup can find it.
            var category = _floor.AddParameter(new Parameter(BuiltInParameter.ELEM_CATEGORY_PARAM, _floor.Category.Id));
            var sharedZone = Add(_floor, "Zone", true);
            // Put on the floor's type, reached from the sleeve through host then type.
            var typeName = _floor.FloorType.AddParameter(new Parameter(BuiltInParameter.SYMBOL_NAME_PARAM, "Slab 200"));
            var fireRating = Add(_floor.FloorType, "Fire Rating", false);

            // Each pair is a provider and the exact parameter it must return for the sleeve. The
            // family provider takes the shared flag as its second argument. The instance has no
            // "Width", so instance-or-type falls through to the type; the empty provider gives
            // null.
            var found = new (IValueProvider<Element, Parameter> provider, Parameter parameter)[]
            {
                (new ParameterByBuiltInProvider(BuiltInParameter.ELEM_FAMILY_PARAM), family),
                (new ParameterByParameterNameProvider("Mark"), mark),
                (new ParameterByParameterNameProviderAndSharedOrNot("Mark", true), sharedMark),
                (new ParameterByTypeBuiltInProvider(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM), familyName),
                (new ParameterByTypeParameterNameProvider("Width"), width),
                (new ParameterByTypeParameterNameProviderAndSharedOrNot("Width", true), sharedWidth),
                (new ParameterByFamilyBuiltInProvider(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR), hosting),
                (new ParameterByFamilyParameterNameProvider("Maker", false), maker),
                (new ParameterByFamilyParameterNameProvider("Maker", true), sharedMaker),
                (new ParameterByHostBuiltInProvider(BuiltInParameter.ELEM_CATEGORY_PARAM), category),
                (new ParameterByHostParameterNameProviderAndSharedOrNot("Zone", true), sharedZone),
                (new ParameterByHostTypeBuiltInProvider(BuiltInParameter.SYMBOL_NAME_PARAM), typeName),
                (new ParameterByHostTypeParameterNameProviderAndSharedOrNot("Fire Rating", false), fireRating),
                (new ParameterInstanceOrTypeByParameterNameProvider("Width"), width),
                (new ParameterInstanceOrTypeByParameterNameProviderAndSharedOrNot("Mark", true), sharedMark),
                (new EmptyParameterProvider(), null)
            };

            // Assert.Same checks identity, so a copy with equal values would fail.
            Assert.All(found, x => Assert.Same(x.parameter, x.provider.Provide(_sleeve)));
        }

        /// <summary>
        /// The type is asked only where the instance has no parameter of the name (and of the shared flag).
        /// </summary>
        [Fact]
        public void InstanceOrTypeAsksTheTypeWhereTheInstanceLacksTheParameter()
        {
            var code = Add(_sleeve, "Code", false);
            var sharedCode = Add(_sleeveType, "Code", true);
            // The type also has a non-shared "Code", which the instance's own "Code" must win
            // over.
            Add(_sleeveType, "Code", false);

            // The instance has "Code", so the type is never asked.
            Assert.Same(code, new ParameterInstanceOrTypeByParameterNameProvider("Code").Provide(_sleeve));
            Assert.Same(code, new ParameterInstanceOrTypeByParameterNameProviderAndSharedOrNot("Code", false).Provide(_sleeve));
            // The instance's "Code" is not shared, so with the flag set the type's shared one is
            // found.
            Assert.Same(sharedCode, new ParameterInstanceOrTypeByParameterNameProviderAndSharedOrNot("Code", true).Provide(_sleeve));
        }

        /// <summary>
        /// No host, no type, no family or no element gives no parameter; only the type's built-in lookup lets a
        /// missing element through.
        /// </summary>
        [Fact]
        public void WhereThereIsNothingToLookOnNoParameterIsFound()
        {
            // Made without HOST_ID_PARAM, so it has no host.
            var free = _document.AddElement(new FamilyInstance(_sleeveType));
            // A bare wall has neither a type nor a family to look on.
            var wall = _document.AddElement(new Wall());
            // "Width" exists on a type, so a null result below comes from the wall having no type
            // and not from the name being missing everywhere.
            Add(_sleeveType, "Width", false);

            Assert.Null(new ParameterByHostBuiltInProvider(BuiltInParameter.ELEM_CATEGORY_PARAM).Provide(free));
            Assert.Null(new ParameterByHostParameterNameProviderAndSharedOrNot("Zone", false).Provide(free));
            Assert.Null(new ParameterByHostTypeBuiltInProvider(BuiltInParameter.SYMBOL_NAME_PARAM).Provide(free));
            Assert.Null(new ParameterByHostTypeParameterNameProviderAndSharedOrNot("Fire Rating", false).Provide(free));
            Assert.Null(new ParameterByTypeParameterNameProviderAndSharedOrNot("Width", false).Provide(wall));
            Assert.Null(new ParameterByFamilyBuiltInProvider(BuiltInParameter.FAMILY_HOSTING_BEHAVIOR).Provide(wall));
            Assert.Null(new ParameterInstanceOrTypeByParameterNameProvider("Width").Provide(null));
            Assert.Null(new ParameterByParameterNameProviderAndSharedOrNot("Width", false).Provide(null));
            // Unlike the lookups above, this one is not guarded against a null element and throws.
            Assert.Throws<NullReferenceException>(() => new ParameterByTypeBuiltInProvider(BuiltInParameter.SYMBOL_NAME_PARAM).Provide(null));
        }
    }
}
