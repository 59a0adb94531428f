using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalnoDor.ElementUtils
{
    public static class CompoundStructureLayerUtils
    {
        /// <summary>
        /// The layers of the floor type, from top to bottom; none where it has no structure.
        /// </summary>
        public static IList<CompoundStructureLayer> GetCompoundStructureLayers(FloorType floorType)
        {
            return floorType.GetCompoundStructure()?.GetLayers() ?? new List<CompoundStructureLayer>();
        }
    }
}
