using System;

namespace RalnoDor.Revit.Extentions.InsertElements.VirtualGrid.Binding
{
    /// <summary>
    /// A group bound to another group, kept with the group's schema data.
    /// </summary>
    [Serializable]
    public class GroupToGroupBinding
    {
    }
}
