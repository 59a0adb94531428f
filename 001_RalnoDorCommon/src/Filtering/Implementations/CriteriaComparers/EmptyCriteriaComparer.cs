using RalnoDor.Common.Filtering.Interfaces;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.Filtering.Implementations.CriteriaComparers
{
    /// <summary>
    /// The comparison of a rule that is not set: every element meets it.
    /// </summary>
    public class EmptyCriteriaComparer<TElement, TParameter> : ICriteriaComparer<TElement, TParameter, object>
    {
        public string Guid => CriteriaComparersConstants.EmptyCriteriaComparerGuid;

        public bool MeetsCriteria(TElement element, IValueGeterAndSetter<TElement, TParameter, object> valueProvider, object criteria)
        {
            return true;
        }
    }
}
