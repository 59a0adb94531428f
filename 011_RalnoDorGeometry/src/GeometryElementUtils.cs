using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.Geometry
{
    /// <summary>
    /// An element's geometry read with options, and the lines found in it.
    /// </summary>
    public static class GeometryElementUtils
    {
        /// <summary>
        /// The element's geometry read with the options given; where none are given, new options are made from
        /// the other arguments (the view where one is given, else the detail level).
        /// </summary>
        public static GeometryElement GetGeometryElement(this Element element, Options options, bool computeReferences, bool includeNonVisibleObjects, ViewDetailLevel detailLevel, View view)
        {
            if (options == null)
            {
                options = new Options() { ComputeReferences = computeReferences, IncludeNonVisibleObjects = includeNonVisibleObjects };
                if (view != null)
                    options.View = view;
                else
                    options.DetailLevel = detailLevel;
            }
            return element.get_Geometry(options);
        }

        /// <summary>
        /// The first line of the geometry that carries a reference, or null where there is none.
        /// </summary>
        public static Line GetFirstLineWithreference(this GeometryElement geometry)
        {
            return geometry?.OfType<Line>().FirstOrDefault(x => x.Reference != null);
        }
    }
}
