/*
 * Maps a boolean to one of two values fixed at construction: false gives the false value and true
 * gives the true value.
 */
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class QuickProviderByBool<T> : IValueProvider<bool, T>
    {
        private T _trueValue;
        private T _falseValue;

        /// <summary>
        /// The single-value form stores the value in both slots, so Provide returns it whatever the
        /// condition.
        /// </summary>
        public QuickProviderByBool(T alwaySameValue) : this(alwaySameValue, alwaySameValue)
        {
        }

        public QuickProviderByBool(T trueValue, T falseValue)
        {
            _trueValue = trueValue;
            _falseValue = falseValue;
        }

        public T Provide(bool condition)
        {
            if (condition == false)
            {
                return _falseValue;
            }

            return _trueValue;
        }
    }
}
