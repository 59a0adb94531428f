using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.Filtering.Implementations.FiltersBy;
using RalnoDor.Common.Filtering.Interfaces;

namespace RalnoDor.Common.Filtering.Model
{
    /// <summary>
    /// The state of one rule row of a filter view: what it filters by, the comparison, the criterion the user typed
    /// and how it joins the next row.
    /// </summary>
    public class FilterVmModelExtended<TElement, TParameter, TValue>
    {
        #region Fields

        private IFilterBy<TElement, TParameter, TValue> _currentFilter;

        #endregion Fields

        #region Properties

        public List<IFilterBy<TElement, TParameter, TValue>> AvailableFilters { get; set; } = new List<IFilterBy<TElement, TParameter, TValue>>();

        /// <summary>
        /// The comparisons the current filter offers.
        /// </summary>
        public List<ICriteriaComparer<TElement, TParameter, TValue>> AvailableCriterias { get; private set; } = new List<ICriteriaComparer<TElement, TParameter, TValue>>();

        /// <summary>
        /// Choosing what to filter by offers its comparisons.
        /// </summary>
        public IFilterBy<TElement, TParameter, TValue> CurrentFilter
        {
            get => _currentFilter;
            set
            {
                _currentFilter = value;
                AvailableCriterias = value?.Criterias ?? new List<ICriteriaComparer<TElement, TParameter, TValue>>();
            }
        }

        public ICriteriaComparer<TElement, TParameter, TValue> CurrentCriteria { get; set; }

        public string CurrentSearchTerm { get; set; }

        public FilterBooleanOperation CurrentBooleanOperation { get; set; }

        /// <summary>
        /// Whether the row has taken its values from a saved rule.
        /// </summary>
        public bool Lodaded { get; set; }

        /// <summary>
        /// Whether the row asks for a comparison and a criterion: it filters by something that offers comparisons.
        /// </summary>
        public bool SearchCriteriasAreAvailable { get; private set; }

        #endregion Properties

        #region Methods

        public void CheckIfSearchCriteriasAreAvailable()
        {
            SearchCriteriasAreAvailable = CurrentFilter != null && CurrentFilter.Guid != FilterByConstants.EmptyFilterByGuid && AvailableCriterias.Any();
        }

        #endregion Methods
    }
}
