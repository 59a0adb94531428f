using Autodesk.Revit.DB;
using RalnoDor.Geometry;

namespace RalnoDor.ElementUtils.GridUtils
{
    /// <summary>
    /// A grid with its curve and the vertical plane through the curve.
    /// </summary>
    public class GridPlane
    {
        public GridPlane(Grid grid)
        {
            Grid = grid;
            GridCurve = LocationUtils.GetGridCurve(grid);
            GridsPlane = GridUtilities.GetGridPlane(grid);
        }

        public Grid Grid { get; }

        public Curve GridCurve { get; }

        public Plane GridsPlane { get; }
    }
}
