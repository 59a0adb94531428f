using System;
using System.Data;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using RalnoDor.Revit.ExcelReader;

namespace RalnoDor.Examples
{
    /// <summary>
    /// Part 012: reads a worksheet of the workbook given (.xlsx; the first sheet unless one is named) into the table of
    /// cells and prints it, column names first, a row a line, values separated by tabs.
    /// </summary>
    public static class Example012
    {
        public static void Run(string[] args)
        {
            using (var package = new ExcelPackage(new FileInfo(args[0])))
            {
                var sheet = args.Length > 1 ? args[1] : package.Workbook.Worksheets.First().Name;
                var table = Commands.GetAllFromExcelSheet(package, sheet);
                Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(x => x.ColumnName)));
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(string.Join("\t", row.ItemArray.Select(x => x.ToString().Replace("\n", "\\n"))));
            }
        }
    }
}
