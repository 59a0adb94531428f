/*
 * Wraps a one-argument delegate as a value provider. Each Provide call runs the delegate on the
 * item, so any caching or null handling must live in the delegate.
 */
using System;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class QuickValProvider<T, TValue> : IValueProvider<T, TValue>
    {
        private Func<T, TValue> _valueProvider;

        public QuickValProvider(Func<T, TValue> valueProvider)
        {
            _valueProvider = valueProvider;
        }

        public TValue Provide(T item)
        {
            return _valueProvider(item);
        }
    }
}
