/*
 * Adapts a one-argument delegate into a value provider. Provide hands its input straight to the
 * delegate and returns the delegate's result, with no caching or null checks.
 */
using RalnoDor.Common.ValueProviders.Interfaces;
using System;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class FucValueProvider<T, TValue> : IValueProvider<T, TValue>
    {
        private readonly Func<T, TValue> _itemProvider;

        public FucValueProvider(Func<T, TValue> itemProvider)
        {
            _itemProvider = itemProvider;
        }

        public virtual TValue Provide(T value)
        {
            return _itemProvider(value);
        }
    }
}
