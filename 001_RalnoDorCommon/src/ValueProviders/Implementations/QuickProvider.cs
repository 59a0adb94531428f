/*
 * Holds one value fixed at construction and returns that same value from every Provide call.
 * Provide is virtual, so subclasses can override it.
 */
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class QuickProvider<T> : IProvider<T>
    {
        private T _item;

        public QuickProvider(T item)
        {
            _item = item;
        }

        public virtual T Provide()
        {
            return _item;
        }
    }
}
