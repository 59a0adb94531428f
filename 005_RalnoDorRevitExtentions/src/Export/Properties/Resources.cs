namespace RalnoDor.Revit.Extentions.Export.Properties
{
    /// <summary>
    /// The estimate's resources: the style sheet of its tables.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The outer table ("top") holds the title and the data table ("datatable"); a job's row is a "grouptitle",
        /// the sums at the end are "total" rows.
        /// </summary>
        public static string tableStyle => @"<style type=""text/css"">
body { font-family: Arial, sans-serif; font-size: 10pt; }
table.top { width: 100%; border-collapse: collapse; }
table.top th { font-size: 14pt; padding: 8px; }
table.datatable { width: 100%; border-collapse: collapse; }
table.datatable th, table.datatable td { border: 1px solid #808080; padding: 2px 4px; }
table.datatable th { background-color: #d9d9d9; }
tr.grouptitle td { font-weight: bold; background-color: #f2f2f2; }
tr.total td { font-weight: bold; border-top: 2px solid #000000; }
</style>";
    }
}
