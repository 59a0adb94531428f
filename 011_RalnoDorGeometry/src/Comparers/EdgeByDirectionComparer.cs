using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.Comparers
{
    /// <summary>
    /// Orders edges along a direction by their middle points, as CurveByDirectionComparer orders curves: the edge
    /// furthest against it comes first.
    /// </summary>
    public class EdgeByDirectionComparer : IComparer<Edge>
    {
        private readonly CurveByDirectionComparer _comparer;
        private readonly Transform _transform;

        /// <summary>
        /// The transform places the edges (an instance's geometry); null where they stand in place. The document is
        /// not read.
        /// </summary>
        public EdgeByDirectionComparer(XYZ direction, Document doc, Transform transform)
        {
            _comparer = new CurveByDirectionComparer(direction);
            _transform = transform;
        }

        public int Compare(Edge x, Edge y)
        {
            return _comparer.Compare(Placed(x), Placed(y));
        }

        private Curve Placed(Edge edge)
        {
            return _transform == null ? edge.AsCurve() : edge.AsCurve().CreateTransformed(_transform);
        }
    }
}
