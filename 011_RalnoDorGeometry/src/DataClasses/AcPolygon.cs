using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry.DataClasses
{
    /// <summary>
    /// A loop of curves as a plane polygon: the curves' start points measured along two axes of their plane.
    /// </summary>
    public class AcPolygon
    {
        /// <summary>
        /// The corners, (along the x axis, along the y axis), in the loop's order.
        /// </summary>
        public List<UV> Vertices { get; }

        public AcPolygon(List<Curve> loop, XYZ xAxis, XYZ yAxis)
        {
            Vertices = loop.Select(x => x.GetEndPoint(0)).Select(p => new UV(p.DotProduct(xAxis), p.DotProduct(yAxis))).ToList();
        }
    }
}
