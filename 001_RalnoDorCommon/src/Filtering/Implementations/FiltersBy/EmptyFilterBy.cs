/*
 * Gives rules a choice that filters by nothing: its one comparison, EmptyCriteriaComparer, returns
 * true for every element, and FilterVmModelExtended, seeing this Guid, marks the row as asking for
 * no comparison or criterion.
 */
using System.Collections.Generic;
using RalnoDor.Common.Filtering.Implementations.CriteriaComparers;
using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Implementations.ParameterValues;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.Filtering.Implementations.FiltersBy
{
    /// <summary>
    /// The choice "filter by nothing" of a rule: it reads no value and offers only the comparison every element meets.
    /// </summary>
    public class EmptyFilterBy<TElement, TParameter> : IFilterBy<TElement, TParameter, object>
    {
        /// <summary>
        /// Saved rules name this choice by this Guid, and CheckIfSearchCriteriasAreAvailable tests
        /// the same constant.
        /// </summary>
        public string Guid => FilterByConstants.EmptyFilterByGuid;

        public IValueGeterAndSetter<TElement, TParameter, object> ValueProvider { get; } = new EmptyValueProvider<TElement, TParameter, object>();

        /// <summary>
        /// A row that picks this choice gets this one-comparer list as its AvailableCriterias.
        /// </summary>
        public List<ICriteriaComparer<TElement, TParameter, object>> Criterias { get; } = new List<ICriteriaComparer<TElement, TParameter, object>>
        {
            new EmptyCriteriaComparer<TElement, TParameter>()
        };

        public IValueConverter<object, object> CriteriaValueConverterToApi { get; } = new EmptyValueConverter();

        public IValueConverter<object, object> CriteriaValueConverterFromApi { get; } = new EmptyValueConverter();
    }
}
