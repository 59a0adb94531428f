using System.Collections.Generic;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// Cut-outs from the side of a profile: the runs of its curves that leave a side and come back to it.
    /// </summary>
    public static class SideCutOutAnalyzer
    {
        /// <summary>
        /// The run of curves closed into a loop across its open ends (along the side it was cut from).
        /// </summary>
        public static List<Curve> CloseLoop(List<Curve> curves)
        {
            return CurveUtils.TryToCloseLoopByOneMissing(curves);
        }
    }
}
