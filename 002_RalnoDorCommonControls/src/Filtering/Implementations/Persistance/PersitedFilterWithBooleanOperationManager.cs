/*
 * Translates filter rules between a view model's live selection and a persisted record that holds
 * filter and criteria Guids, search text and a boolean operation. Convert reads the view model
 * into a record, SetValuesByConfig writes a record back into it, and ConvertToParameterValueFilter
 * builds an executable filter from a record. Unreadable or unmatched data falls back to the empty
 * Guids or to the first available entries instead of throwing.
 */
using Autodesk.Revit.DB;

namespace RalnoDor.CommonControls.Filtering.Implementations.Persistance
{
    using Common.Filtering.Implementations.CriteriaComparers;
    using Common.Filtering.Implementations.FiltersBy;
    using Common.Filtering.Interfaces;
    using Common.Filtering.Model;
    using Common.ValueConverter.Implementations;
    using Common.ValueProviders.Implementations.ParameterValues;
    using System.Collections.Generic;
    using System.Linq;
    using Common.Filtering.Implementations.Filters.ParameterFilters;

    public class PersitedFilterWithBooleanOperationManager<TElement, TParameter>
    {
        public static PersistedFilterWithBooleanOperation Convert(FilterVmModelExtended<TElement, TParameter, object> filterBy)
        {
            PersistedFilterWithBooleanOperation persistedFilter = null;

            // Any exception while reading or converting the selection is caught below and yields a
            // record with only the empty Guids, the same record GetNone builds.
            try
            {
                // Criteria keeps the typed term and CriteriaApi its converted form; a null
                // conversion result is stored as an empty string.
                persistedFilter = new PersistedFilterWithBooleanOperation
                {
                    FilterByGuid = filterBy.CurrentFilter.Guid,
                    FilterCriteriaGuid = filterBy.CurrentCriteria.Guid,
                    Criteria = filterBy.CurrentSearchTerm,
                    CriteriaApi = filterBy.CurrentFilter.CriteriaValueConverterToApi.Convert(filterBy.CurrentSearchTerm)?.ToString() ?? "",
                    BooleanOperation = filterBy.CurrentBooleanOperation
                };
            }
            catch 
            {
                persistedFilter = new PersistedFilterWithBooleanOperation
                {
                    FilterByGuid = FilterByConstants.EmptyFilterByGuid,
                    FilterCriteriaGuid = CriteriaComparersConstants.EmptyCriteriaComparerGuid
                };
            }

            return persistedFilter;
        }

        public static PersistedFilterWithBooleanOperation GetNone()
        {
            return new PersistedFilterWithBooleanOperation
            {
                FilterByGuid = FilterByConstants.EmptyFilterByGuid,
                FilterCriteriaGuid = CriteriaComparersConstants.EmptyCriteriaComparerGuid,
            };
        }

        /// <summary>
        /// Returns false only when a non-null record names a filter that is not available; the
        /// first filter and first criteria are then chosen and the search term is cleared. A null
        /// record changes nothing and returns true.
        /// </summary>
        public static bool SetValuesByConfig(FilterVmModelExtended<TElement, TParameter, object> filterVm, PersistedFilterWithBooleanOperation filterRule)
        {
            var setValue = true;
            if (filterRule != null && filterVm.AvailableFilters.Any(x => x.Guid == filterRule.FilterByGuid))
            {
                filterVm.CurrentFilter = filterVm.AvailableFilters.Find(x => x.Guid == filterRule.FilterByGuid);

                // An unknown criteria Guid falls back to the first criteria, and the check below
                // then clears the search term instead of converting the stored text.
                filterVm.CurrentCriteria = filterVm.AvailableCriterias.Any(x => x.Guid == filterRule.FilterCriteriaGuid)
                    ? filterVm.AvailableCriterias.Find(x => x.Guid == filterRule.FilterCriteriaGuid)
                    : filterVm.AvailableCriterias.First();

                if (filterVm.AvailableCriterias.Any(x => x.Guid == filterRule.FilterCriteriaGuid))
                {
                    filterVm.CurrentSearchTerm = filterVm.CurrentFilter.CriteriaValueConverterFromApi.Convert(filterRule.CriteriaApi)?.ToString() ?? "";
                }
                else
                {
                    filterVm.CurrentSearchTerm = "";
                }

                filterVm.CurrentBooleanOperation = filterRule.BooleanOperation;

                filterVm.CheckIfSearchCriteriasAreAvailable();
            }
            else if (filterRule != null)
            {
                filterVm.CurrentFilter = filterVm.AvailableFilters.First();
                filterVm.CurrentCriteria = filterVm.AvailableCriterias?.First();
                filterVm.CurrentSearchTerm = "";
                setValue = false;
            }

            // Lodaded is set for any non-null view model, even when the record was null.
            if (filterVm != null)
            {
                filterVm.Lodaded = true;
            }

            return setValue;
        }

        public static ParameterValueFilter<TElement, TParameter> ConvertToParameterValueFilter(
            List<IFilterBy<TElement, TParameter, object>> availableFilters,
            PersistedFilterWithBooleanOperation persistedFilter)
        {
            // The result is null for the empty filter or criteria Guid, an unknown filter Guid, a
            // filter without a value provider, or a criteria Guid the filter does not offer.
            if (persistedFilter.FilterByGuid != new EmptyFilterBy<TElement, TParameter>().Guid && persistedFilter.FilterCriteriaGuid != new EmptyCriteriaComparer<TElement, TParameter>().Guid)
            {
                if (availableFilters.Any(x => x.Guid == persistedFilter.FilterByGuid))
                {
                    var filterBy = availableFilters.Find(x => x.Guid == persistedFilter.FilterByGuid);

                    if (filterBy.ValueProvider != null && filterBy.Criterias.Any(x => x.Guid == persistedFilter.FilterCriteriaGuid))
                    {
                        // CriteriaApi was already converted when Convert made the record, so it is
                        // paired with an EmptyValueConverter rather than with the filter's own
                        // converter.
                        var filterToTransfer = new ParameterValueFilter<TElement, TParameter>
                        {
                            Criteria = persistedFilter.CriteriaApi,
                            CriteriaValueConverterToApi = new EmptyValueConverter(),
                            CriteriaComparer = filterBy.Criterias.Find(x => x.Guid == persistedFilter.FilterCriteriaGuid),
                            ValueProvider = filterBy.ValueProvider ?? new EmptyValueProvider<TElement, TParameter, object>()
                        };

                        return filterToTransfer;
                    }
                }
            }

            return null;
        }
    }

}
