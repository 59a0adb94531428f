using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils.WallUtils
{
    /// <summary>
    /// Sweeps and reveals run along walls.
    /// </summary>
    public static class WallSweepUtils
    {
        /// <summary>
        /// Deletes the sweeps and reveals that run along the host; whether any was deleted.
        /// </summary>
        public static bool RemoveSweepsAndReveals(HostObject host)
        {
            var sweeps = new FilteredElementCollector(host.Document).OfClass(typeof(WallSweep)).Cast<WallSweep>()
                .Where(x => x.GetHostIds().Contains(host.Id)).ToList();
            sweeps.ForEach(x => x.DeleteElement());
            return sweeps.Count > 0;
        }
    }
}
