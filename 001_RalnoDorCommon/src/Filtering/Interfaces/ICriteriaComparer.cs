using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.Filtering.Interfaces
{
    /// <summary>
    /// A way of comparing an element's value with the criterion of a rule (equal to, contains, ...); the Guid names
    /// it in saved rules.
    /// </summary>
    public interface ICriteriaComparer<TElement, TParameter, TValue>
    {
        string Guid { get; }

        /// <summary>
        /// True where the value the provider reads from the element meets the criterion.
        /// </summary>
        bool MeetsCriteria(TElement element, IValueGeterAndSetter<TElement, TParameter, TValue> valueProvider, object criteria);
    }
}
