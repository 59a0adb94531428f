using System.Collections.Generic;
using System.Linq;
using RalnoDor.Common.Filtering.Interfaces;

namespace RalnoDor.Common.Filtering.Implementations
{
    /// <summary>
    /// Allows an item that every one of its filters allows.
    /// </summary>
    public class CompositeElementAndFilter<T> : ICompositionFilter<T>
    {
        public List<IFilter<T>> Filters { get; } = new List<IFilter<T>>();

        /// <summary>
        /// The filters are asked in order and the first refusal ends it.
        /// </summary>
        public bool Belongs(T item) => Filters.All(f => f.Belongs(item));
    }
}
