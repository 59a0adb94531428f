using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders curves along a direction by their middle points: the curve furthest against it comes first.
    /// </summary>
    public class CurveByDirectionComparer : IComparer<Curve>
    {
        private readonly XYZ_ByDirectionComparer _comparer;

        public CurveByDirectionComparer(XYZ direction)
        {
            _comparer = new XYZ_ByDirectionComparer(direction);
        }

        /// <summary>
        /// With descending, the curve furthest along the direction comes first.
        /// </summary>
        public CurveByDirectionComparer(XYZ direction, bool descending) : this(descending ? direction.Negate() : direction)
        {
        }

        public int Compare(Curve x, Curve y)
        {
            return _comparer.Compare(CurveUtils.GetMiddlePointOfCurve(x), CurveUtils.GetMiddlePointOfCurve(y));
        }
    }
}
