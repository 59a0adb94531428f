/*
 * Holds the group name used when creating sort-mark shared parameters.
 */
using Autodesk.Revit.DB;


namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses
{
    public static class SortMarkGlobalParameters
    {
        public static string SortMarkSharedParameterGroup = "SortMark";
    }
}
