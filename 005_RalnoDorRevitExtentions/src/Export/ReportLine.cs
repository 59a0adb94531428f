/*
 * One report entry: the job code to look up, its quantity, and an optional mark shown under Nr.
 */
namespace RalnoDor.Revit.Extentions.Export
{
    public class ReportLine
    {
        public string Keynote;
        public double Amount;
        public string Mark;
    }
}
