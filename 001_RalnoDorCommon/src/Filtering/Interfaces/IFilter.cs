namespace RalnoDor.Common.Filtering.Interfaces
{
    /// <summary>
    /// Tells whether an item belongs to a set, such as elements a rule allows.
    /// </summary>
    public interface IFilter<T>
    {
        bool Belongs(T item);
    }
}
