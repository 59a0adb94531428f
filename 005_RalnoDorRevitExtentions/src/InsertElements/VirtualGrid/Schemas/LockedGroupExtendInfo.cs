using System;

namespace RalnoDor.Revit.Extentions.InsertElements.VirtualGrid.Schemas
{
    /// <summary>
    /// How a locked group extends over the virtual grid, kept with the group's schema data.
    /// </summary>
    [Serializable]
    public class LockedGroupExtendInfo
    {
    }
}
