using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Points are equal when they are closer than CurveUtils.Tolerance.
    /// </summary>
    public class XYZEqualityComparer : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ x, XYZ y)
        {
            return x.IsAlmostEqualTo(y, CurveUtils.Tolerance);
        }

        /// <summary>
        /// One for all points, so that points within the tolerance are always compared by Equals.
        /// </summary>
        public int GetHashCode(XYZ obj)
        {
            return 0;
        }
    }
}
