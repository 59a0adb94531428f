namespace RalnoDor.Common.Filtering.Interfaces
{
    /// <summary>
    /// A filter made of composition filters.
    /// </summary>
    public interface IMultiCompositionFilter<T> : IFilter<T>
    {
    }
}
