/*
 * Exposes virtual-grid group lookup as an IGroupingManager by passing each space and group ID
 * straight to RvtGroup.GetGroupElementsVG.
 */
using RalnoDor.Revit.Extentions.InsertElements.VirtualGrid.Grouping;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using RalnoDor.Revit.Extentions.InsertElements.Grouping;
using Autodesk.Revit.DB.Mechanical;
using RvtGroup = RalnoDor.Revit.Extentions.InsertElements.Grouping.RvtGroup;

namespace RalnoDor.Revit.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager : IGroupingManager
    {
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            // This method does no filtering of its own; the caller gets whatever list RvtGroup
            // returns.
            return RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
