using System;

namespace RalnoDor.Revit.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// The virtual grid a group's cell belongs to, kept with the group's schema data.
    /// </summary>
    [Serializable]
    public class VirtualGridInfo
    {
    }
}
