namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controllers
{
    /// <summary>
    /// How writing a value to an element's parameter ended.
    /// </summary>
    public enum RenumberSetParameterResult
    {
        Ok,
        Err,
        NoParameter
    }
}
