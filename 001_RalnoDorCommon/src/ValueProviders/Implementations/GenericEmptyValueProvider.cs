/*
 * Identity provider: Provide returns its input unchanged, acting as a no-op step wherever a value
 * provider is expected.
 */
using RalnoDor.Common.ValueProviders.Interfaces;

namespace RalnoDor.Common.ValueProviders.Implementations
{
    public class GenericEmptyValueProvider<T> : IValueProvider<T, T>
    {
        public T Provide(T item)
        {
            return item;
        }
    }
}
