namespace RalnoDor.Revit.ExcelReader.Properties
{
    /// <summary>
    /// The reader's resources: the names of the per-user application data folders that hold the temporary copy of a
    /// workbook.
    /// </summary>
    public static class Resources
    {
        public static string ApplicationData_ProductD81 => RalnoDor.Utilities.Properties.Resources.ApplicationData_ProductD81;

        public static string ApplicationData_SubProductD81 => RalnoDor.Utilities.Properties.Resources.ApplicationData_SubProductD81;
    }
}
