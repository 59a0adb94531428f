using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueConverter.Implementations;
using RalnoDor.Common.ValueConverter.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.Filtering.Implementations.Filters.ParameterFilters
{
    /// <summary>
    /// One rule as a filter: an element belongs where the value read from it meets the criterion, converted for the
    /// comparison first.
    /// </summary>
    public class ParameterValueFilter<TElement, TParameter> : IFilter<TElement>
    {
        #region Properties

        public string Criteria { get; set; }

        public IValueConverter<object, object> CriteriaValueConverterToApi { get; set; } = new EmptyValueConverter();

        public ICriteriaComparer<TElement, TParameter, object> CriteriaComparer { get; set; }

        public IValueGeterAndSetter<TElement, TParameter, object> ValueProvider { get; set; }

        #endregion Properties

        #region Methods

        public bool Belongs(TElement item)
        {
            var criteria = CriteriaValueConverterToApi != null ? CriteriaValueConverterToApi.Convert(Criteria) : Criteria;
            return CriteriaComparer?.MeetsCriteria(item, ValueProvider, criteria) ?? true;
        }

        #endregion Methods
    }
}
