namespace RalnoDor.Common.ValueProviders.Interfaces
{
    /// <summary>
    /// Gives the value that belongs to an item, of whatever type it has.
    /// </summary>
    public interface IValueAsObjectProvider<T>
    {
        object Provide(T item);
    }
}
