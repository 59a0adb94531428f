using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace RalnoDor.CollectionExtensions
{
    /// <summary>
    /// Orders texts as a person reads them: runs of digits by their number, the rest by the invariant culture, ignoring
    /// case. "Slab 2" comes before "Slab 10".
    /// </summary>
    public class AlphanumComparatorIvariantCultureInfo<T> : IComparer<T>
    {
        private static readonly Regex Chunks = new Regex(@"\d+|\D+");

        public int Compare(T x, T y)
        {
            var chunksX = Chunks.Matches(x?.ToString() ?? string.Empty);
            var chunksY = Chunks.Matches(y?.ToString() ?? string.Empty);
            for (var i = 0; i < chunksX.Count && i < chunksY.Count; i++)
            {
                var a = chunksX[i].Value;
                var b = chunksY[i].Value;
                var result = char.IsDigit(a[0]) && char.IsDigit(b[0])
                    ? decimal.Parse(a, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(b, CultureInfo.InvariantCulture))
                    : string.Compare(a, b, true, CultureInfo.InvariantCulture);
                if (result != 0)
                    return result;
            }
            return chunksX.Count.CompareTo(chunksY.Count);
        }
    }
}
