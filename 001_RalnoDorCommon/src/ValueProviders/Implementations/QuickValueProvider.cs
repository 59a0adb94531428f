/*
 * Wraps a delegate that returns object as an IValueAsObjectProvider. Each Provide call passes the
 * item to the delegate and returns its result untouched.
 */
using System;
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class QuickValueProvider<T> : IValueAsObjectProvider<T>
    {
        private Func<T, object> _valueProvider;

        public QuickValueProvider(Func<T, object> valueProvider)
        {
            _valueProvider = valueProvider;
        }

        public object Provide(T item)
        {
            return _valueProvider(item);
        }
    }
}
