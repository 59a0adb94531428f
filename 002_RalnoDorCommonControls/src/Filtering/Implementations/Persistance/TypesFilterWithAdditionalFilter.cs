/*
 * Extends a TypesFilter with an element predicate and a suffix appended to its Uid. It takes the
 * given filter's list object itself, not a copy, or a fresh default three-rule list when the given
 * filter is null.
 */
namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    using Autodesk.Revit.DB;
    using System;

    public class TypesFilterWithAdditionalFilter : TypesFilter
    {
        public readonly Predicate<Element> AdditionalFilter;
        public string UidPostfix { get; }

        public TypesFilterWithAdditionalFilter(TypesFilter typesFilter, Predicate<Element> additionalFilter, string uidPostfix)
        {
            this.AdditionalFilter = additionalFilter;
            this.UidPostfix = uidPostfix;

            if (typesFilter is object)
            {
                Filters = typesFilter.Filters;
            }
            else
            {
                Filters = new TypesFilter().Filters;
            }
        }
        public override string GetUid()
        {
            return base.GetUid() + UidPostfix;
        }
    }

}
