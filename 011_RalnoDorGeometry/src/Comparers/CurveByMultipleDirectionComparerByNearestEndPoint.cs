using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders curves by their end that comes first along the first direction (the curve whose end is furthest
    /// against it first); curves level there are ordered by that end along the second direction, and curves whose
    /// nearer ends are level both ways by their other ends in the same way.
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
            var endsX = Ends(x);
            var endsY = Ends(y);
            return new[] { 0, 1 }.SelectMany(i => new[] { _first, _second }.Select(c => c.Compare(endsX[i], endsY[i]))).FirstOrDefault(r => r != 0);
        }

        /// <summary>
        /// The curve's ends, the nearer along the first direction first.
        /// </summary>
        private List<XYZ> Ends(Curve curve)
        {
            return new List<XYZ>() { curve.GetEndPoint(0), curve.GetEndPoint(1) }.OrderBy(p => p, _first).ToList();
        }
    }
}
