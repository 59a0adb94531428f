using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders curves by their end that comes first along the first direction (the curve whose end is furthest
    /// against it first); curves level there are ordered by that end along the second direction.
    /// </summary>
    public class CurveByMultipleDirectionComparerByNearestEndPoint : IComparer<Curve>
    {
        private readonly XYZ_ByDirectionComparer _first;
        private readonly XYZ_ByDirectionComparer _second;

        /// <summary>
        /// The document is not read.
        /// </summary>
        public CurveByMultipleDirectionComparerByNearestEndPoint(XYZ firstDirection, XYZ secondDirection, Document doc = null)
        {
            _first = new XYZ_ByDirectionComparer(firstDirection);
            _second = new XYZ_ByDirectionComparer(secondDirection);
        }

        public int Compare(Curve x, Curve y)
        {
            var endX = NearestEnd(x);
            var endY = NearestEnd(y);
            var result = _first.Compare(endX, endY);
            return result != 0 ? result : _second.Compare(endX, endY);
        }

        private XYZ NearestEnd(Curve curve)
        {
            return new List<XYZ>() { curve.GetEndPoint(0), curve.GetEndPoint(1) }.OrderBy(p => p, _first).First();
        }
    }
}
