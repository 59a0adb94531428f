using System.Collections;
using System.Collections.Generic;

namespace RalnoDor.Utilities
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionUtils
    {
        public static bool IsNullOrEmptyIList(this IList list)
        {
            return list == null || list.Count == 0;
        }

        public static bool IsNullOrEmpty<T>(ICollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }
    }
}
