namespace RalnoDor.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Reads and writes a value of an item through a source found for the item (a parameter of an element, say).
    /// </summary>
    public interface IValueGeterAndSetter<T, TSource, TValue> : IValueProvider<T, TValue>
    {
        /// <summary>
        /// Finds the source of the value for an item.
        /// </summary>
        IValueProvider<T, TSource> ParameterProvider { get; set; }

        /// <summary>
        /// Writes the value; true where it was written.
        /// </summary>
        bool SetValue(T item, TValue value);
    }
}
