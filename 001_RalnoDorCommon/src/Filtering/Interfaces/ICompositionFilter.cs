using System.Collections.Generic;

namespace RalnoDor.Common.Filtering.Interfaces
{
    /// <summary>
    /// A filter made of other filters.
    /// </summary>
    public interface ICompositionFilter<T> : IFilter<T>
    {
        List<IFilter<T>> Filters { get; }
    }
}
