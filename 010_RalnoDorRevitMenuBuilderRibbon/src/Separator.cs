namespace RalnoDor.Revit.MenuBuilder
{
    /// <summary>
    /// A divider between the items of a panel or a drop-down.
    /// </summary>
    public class Separator
    {
    }
}
