using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Lines are equal when they run between the same ends, either way.
    /// </summary>
    public class IgnoreDirectionLineEqualityComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line x, Line y)
        {
            return LineUtils.AreLinesEqual(x, y)
                || (x.GetEndPoint(0).IsAlmostEqualTo(y.GetEndPoint(1)) && x.GetEndPoint(1).IsAlmostEqualTo(y.GetEndPoint(0)));
        }

        /// <summary>
        /// Made from the ends rounded and put in order, so a line and its reverse share it.
        /// </summary>
        public int GetHashCode(Line obj)
        {
            var ends = new[] { obj.GetEndPoint(0), obj.GetEndPoint(1) }
                .Select(p => $"{System.Math.Round(p.X, 6)};{System.Math.Round(p.Y, 6)};{System.Math.Round(p.Z, 6)}")
                .OrderBy(x => x);
            return string.Join("|", ends).GetHashCode();
        }
    }
}
