using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils
{
    public static class CurveArrayUtils
    {
        /// <summary>
        /// The curves with each run of lines that meet end to end on one line joined into a single line.
        /// </summary>
        public static List<Curve> GetContinuosLinesFromCurveList(List<Curve> curves)
        {
            var result = curves.ToList();
            for (var i = 0; i < result.Count; i++)
            {
                for (var j = i + 1; j < result.Count; j++)
                {
                    XYZ commonPoint = null;
                    if (CurveUtils.IsCollinearCurves(result[i], result[j], ref commonPoint) && commonPoint != null)
                    {
                        var ends = new[] { result[i].GetEndPoint(0), result[i].GetEndPoint(1), result[j].GetEndPoint(0), result[j].GetEndPoint(1) }
                            .Where(x => !x.IsAlmostEqualTo(commonPoint, CurveUtils.Tolerance)).ToList();
                        result[i] = LineUtils.NewLineBound(ends[0], ends[1]);
                        result.RemoveAt(j);
                        j = i;
                    }
                }
            }
            return result;
        }
    }
}
