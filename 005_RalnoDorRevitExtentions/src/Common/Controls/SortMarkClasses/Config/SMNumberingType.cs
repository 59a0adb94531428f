namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// How a category's elements are numbered: plainly, structural members by material and usage (with or without
    /// sub-numbers), or walls sub-numbered by function.
    /// </summary>
    public enum SMNumberingType
    {
        Standard,
        StructuralMarking,
        StructuralSubnumberingAndMarking,
        WallSubnumberingAndMarking
    }
}
