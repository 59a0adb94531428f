using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.GeometryAnalyzer.Analyzers
{
    /// <summary>
    /// The lines of a profile arranged into the runs they make end to end.
    /// </summary>
    public class ProceedLinesData
    {
        private readonly List<Line> _lines;

        public ProceedLinesData(List<Line> lines)
        {
            _lines = lines;
        }

        /// <summary>
        /// The runs of lines each starting where the one before it ends (as a face's edge loops run): a run grows at
        /// both ends from the first line left over.
        /// </summary>
        public List<List<Curve>> GetLinesContinuos()
        {
            var remaining = _lines.Cast<Curve>().ToList();
            var runs = new List<List<Curve>>();
            while (remaining.Count > 0)
            {
                var run = new List<Curve>() { remaining[0] };
                remaining.RemoveAt(0);
                Curve next;
                while ((next = remaining.Find(x => x.GetEndPoint(0).IsAlmostEqualTo(run.Last().GetEndPoint(1)))) != null)
                {
                    run.Add(next);
                    remaining.Remove(next);
                }
                while ((next = remaining.Find(x => x.GetEndPoint(1).IsAlmostEqualTo(run[0].GetEndPoint(0)))) != null)
                {
                    run.Insert(0, next);
                    remaining.Remove(next);
                }
                runs.Add(run);
            }
            return runs;
        }
    }
}
