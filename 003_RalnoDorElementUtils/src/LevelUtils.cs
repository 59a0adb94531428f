using System.Linq;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class LevelUtils
    {
        /// <summary>
        /// The element's level; with fromAssemblyMembers, an assembly's lowest member level. Null where there is none.
        /// </summary>
        public static Level GetLevel(this Element element, bool fromAssemblyMembers)
        {
            if (fromAssemblyMembers)
            {
                return new FilteredElementCollector(element.Document).Where(x => x.AssemblyInstanceId == element.Id)
                    .Select(x => x.GetLevel(false)).Where(x => x != null).OrderBy(x => x.Elevation).FirstOrDefault();
            }
            return element.Document.GetElement(element.LevelId) as Level;
        }

        /// <summary>
        /// The level the element stands on; null where it has none.
        /// </summary>
        public static Level Level(Element element)
        {
            return element.GetLevel(false);
        }

        /// <summary>
        /// The next level up in the level's document; null where there is none, or no level is given.
        /// </summary>
        public static Level GetLevelAbove(Level level)
        {
            return level == null ? null : CollectorUtils.GetElements<Level>(level.Document).Where(x => x.Elevation > level.Elevation).OrderBy(x => x.Elevation).FirstOrDefault();
        }

        /// <summary>
        /// The name of the element's level (GetLevel); null where there is none.
        /// </summary>
        public static string GetLevelName(Element element, bool fromAssemblyMembers)
        {
            return element.GetLevel(fromAssemblyMembers)?.Name;
        }
    }
}
