namespace RalnoDor.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Gives the value that belongs to an item, such as a parameter of an element.
    /// </summary>
    public interface IValueProvider<T, TValue>
    {
        TValue Provide(T item);
    }
}
