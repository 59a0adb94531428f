/*
 * Null and emptiness checks for lists and collections, plus a ForEach over any sequence; the
 * helpers are independent and share no state.
 */
using System;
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

        /// <summary>
        /// A null list throws here, unlike IsNullOrEmptyIList.
        /// </summary>
        public static bool IsEmptyIList(IList list)
        {
            return list.Count == 0;
        }

        /// <summary>
        /// Runs the action on each item.
        /// </summary>
        public static void ForEachExt<T>(this IEnumerable<T> items, Action<T> action)
        {
            // The sequence is enumerated once, and an action that throws stops the loop.
            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
