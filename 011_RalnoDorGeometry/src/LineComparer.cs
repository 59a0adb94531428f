/*
 * Lets hash-based collections compare Revit Line objects, using LineUtils.AreLinesEqual for
 * equality and a hash built from the text of both end points.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.Geometry
{
    public class LineComparer : IEqualityComparer<Line>
    {
        public bool Equals(Line x, Line y)
        {
            return LineUtils.AreLinesEqual(x, y);
        }

        public int GetHashCode(Line obj)
        {
            try
            {
                return (CurveUtils.GetEndPoint(obj, 0).ToString() + CurveUtils.GetEndPoint(obj, 1).ToString()).GetHashCode();
            }
            catch { }

            // Reached only when reading either end point throws.
            return obj.GetHashCode();
        }
    }
}
