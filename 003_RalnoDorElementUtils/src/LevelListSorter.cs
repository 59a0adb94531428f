/*
 * Sorts levels by ascending elevation; levels with equal elevations compare as equal.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace RalnoDor.ElementUtils
{
    public class LevelListSorter : IComparer<Level>
    {
        public int Compare(Level level1, Level level2)
        {
            return level1.Elevation.CompareTo(level2.Elevation);
        }
    }
}
