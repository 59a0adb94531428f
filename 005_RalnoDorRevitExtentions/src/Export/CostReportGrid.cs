/*
 * Builds the same HTML cost report from the rows selected in a grid instead of from Revit
 * elements. Quantities come from named cells, and area and length are converted from the
 * document's units through the unit helpers named for square meters and meters. Each row whose
 * keynote has a job becomes its own report line carrying its Mark, with no summing per keynote.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RalnoDor.Revit.UnitUtilities;

namespace RalnoDor.Revit.Extentions.Export
{
    public class CostReportGrid
    {
        public void Export(Document document, DataGridView dg, string path)
        {
            Dictionary<string, Job> JobDic = new Dictionary<string, Job>(10000);
            List<ReportLine> Lines = new List<ReportLine>(dg.SelectedRows.Count + 1);
            JobReader.ReadJobFolder(JobDic, path);
            foreach (DataGridViewRow row in dg.SelectedRows)
            {
                string Keynote;
                double Area = 0.0;
                double Volume = 0.0;
                double Weight = 0.0;
                double Perimeter = 0.0;
                double Count = 0.0;
                string Mark = "";
                // If reading the keynote cell throws, for instance when the grid has no column of
                // that name, the outer catch skips the row. Each quantity has its own try, so a
                // missing or unreadable cell leaves that value at 0 or empty.
                try
                {

                    Keynote = row.Cells["BID_Keynote"].Value as string;
                    try
                    {
                        // The unboxing casts need the exact boxed type: a Count cell holding
                        // anything but an int, or a quantity cell holding anything but a double,
                        // throws and leaves 0.
                        Count = (int)row.Cells["Count"].Value;
                    }
                    catch (Exception) { };
                    try
                    {
                        Volume = (double)row.Cells["Calculated Volume"].Value;
                    }
                    catch (Exception) { };
                    try
                    {
                        Weight = (double)row.Cells["Calculated Weight"].Value;
                    }
                    catch (Exception) { };
                    try
                    {
                        Area = (double)row.Cells["Area"].Value;
                        // The conversion has two steps: the cell value in the document's area
                        // units goes to Revit internal units, then on through the square-meter
                        // helper.
                        Area = UnitsToApiConversionExtensionMethods.Document_Area_DUT_ToApi(Area, document);
                        Area = UnitsFromApiConversionExtensionMethods.DUT_SQUARE_METERS_FromApi(Area);
                    }
                    catch (Exception) { };
                    try
                    {
                        Perimeter = (double)row.Cells["Length"].Value;
                        Perimeter = UnitsToApiConversionExtensionMethods.Document_Length_DUT_ToApi(Perimeter, document);
                        Perimeter = UnitsFromApiConversionExtensionMethods.DUT_METERS_FromApi(Perimeter);
                    }
                    catch (Exception) { };
                    try{
                        Mark = row.Cells["Mark"].Value as string;
                        }
                    catch (Exception) { };
                }
                catch (Exception) { continue; }
                // Rows with no keynote, or with one that has no job, add no line; the last
                // argument to GetAmount is the row's Count.
                if (Keynote != null && JobDic.ContainsKey(Keynote))
                {
                    Job job = JobDic[Keynote];
                    double amount = 0.0;
                    amount = job.GetAmount(Volume, Area, Perimeter, Weight, Count);
                    ReportLine line = new ReportLine();
                    line.Keynote = Keynote;
                    line.Amount = amount;
                    line.Mark = Mark;
                    Lines.Add(line);
                }
            }
            HTMLReport.MakeHtmlReport(JobDic, Lines, document.ProjectInformation.Name);
        }
    }
}
