namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Config
{
    /// <summary>
    /// What a sort mark configuration is for.
    /// </summary>
    public enum SmConfigType
    {
        Marking
    }
}
