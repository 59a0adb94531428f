/*
 * Prices a list of Revit elements against job definitions read from a folder and produces an HTML
 * cost report. Each element's keynote picks a Job, and the element's area, volume, length and
 * weight give that job's amount. The amount yields a price, hours and three resource prices, which
 * are written back into the element's cost parameters. Amounts are summed per keynote across all
 * elements, and those totals become the report lines passed to HTMLReport with the active
 * project's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RalnoDor.ElementUtils;
using Autodesk.Revit.UI;
using RalnoDor.Revit.UnitUtilities;

namespace RalnoDor.Revit.Extentions.Export
{
    public class CostReport
    {
        public void Export(UIApplication uiApp, IList<Element> elements, string path)
        {
            // JobDic maps keynote to Job and is filled by JobReader from the folder at path;
            // KeyDic collects the summed amount per keynote. The capacities only size the
            // dictionaries.
            Dictionary<string, Job> JobDic = new Dictionary<string, Job>(10000);
            Dictionary<string, double> KeyDic = new Dictionary<string, double>(1000);
            JobReader.ReadJobFolder(JobDic, path);
            foreach (Element element in elements)
            {
                Parameter par;
                par = element.GetParameter(BuiltInParameter.ALL_MODEL_MARK);
                if (par != null)
                {
                    string Mark = par.AsString();
                }
                string Keynote = "";
                double Area = 0.0;
                double Volume = 0.0;
                double Weight = 0.0;
                double Perimeter = 0.0;
                par = element.GetParameter("BID_Keynote");
                if (par != null)
                {
                    Keynote = par.AsString();
                }
                par = element.GetParameter(BuiltInParameter.HOST_AREA_COMPUTED);
                if (par != null)
                {
                   // Area and length go through the unit helpers named for square meters and
                   // meters, while volume and weight are passed on as stored, with no conversion.
                   Area = UnitsFromApiConversionExtensionMethods.DUT_SQUARE_METERS_FromApi(par.AsDouble());
                }
                par = element.GetParameter("BID_Volume");
                if (par != null)
                {
                    Volume = par.AsDouble();
                }
                par = element.GetParameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                if (par != null)
                {
                    Perimeter = UnitsFromApiConversionExtensionMethods.DUT_METERS_FromApi(par.AsDouble());
                }
                par = element.GetParameter("BID_Weight");
                if (par != null)
                {
                    Weight = par.AsDouble();
                }
                par = element.GetParameter("BID_Phase");
                if (par != null)
                {
                    int Phase = par.AsInteger();
                }
                double price = 0.0;
                double Hours = 0.0;
                double price1 = 0.0;
                double price70 = 0.0;
                double price20 = 0.0;
                // An element with no keynote, or with a keynote that has no job, keeps all five
                // values at zero, and those zeros are still written to its parameters below.
                if (Keynote != null && JobDic.ContainsKey(Keynote))
                {
                    Job job = JobDic[Keynote];
                    double amount = 0.0;
                    // The last argument is the count: each element counts as 1.0 here, while the
                    // grid export passes a row's Count.
                    amount = job.GetAmount(Volume, Area, Perimeter, Weight, 1.0);
                    // Amounts add up per keynote, so two elements under one keynote with amounts
                    // 12.5 and 7.5 leave 20 in KeyDic.
                    if (KeyDic.ContainsKey(Keynote))
                    {
                        KeyDic[Keynote] = KeyDic[Keynote] + amount;
                    }
                    else
                    {
                        KeyDic.Add(Keynote, amount);
                    }
                    price = job.GetPrice(amount);
                    Hours = job.GetHours(amount);
                    price1 = job.GetResourcePrice(amount, Resource.HUMAN);
                    price70 = job.GetResourcePrice(amount, Resource.MACHINERY);
                    price20 = job.GetResourcePrice(amount, Resource.MATERIALS);
                }
                // Costs are rounded to two decimals and hours to one before writing, so 3.27 hours
                // becomes 3.3; Math.Round rounds midpoints to even by default.
                price = Math.Round(price, 2);
                Hours = Math.Round(Hours, 1);
                price1 = Math.Round(price1, 2);
                price70 = Math.Round(price70, 2);
                price20 = Math.Round(price20, 2);
                // Parameters are written only when IsActiveUIDocument accepts the element's
                // document; elements that fail this check still count toward the report totals.
                if (uiApp.IsActiveUIDocument(element.Document))
                {
                    par = element.GetParameter("BID_Cost");
                    // Each target parameter is set only if it exists, stores a double and is
                    // writable; otherwise it is skipped without notice.
                    if (par != null && par.StorageType == StorageType.Double && !par.IsReadOnly) par.Set(price);
                    par = element.GetParameter("BID_Duration");
                    if (par != null && par.StorageType == StorageType.Double && !par.IsReadOnly) par.Set(Hours);
                    par = element.GetParameter("BID_Job");
                    if (par != null && par.StorageType == StorageType.Double && !par.IsReadOnly) par.Set(price1);
                    par = element.GetParameter("BID_Machinery");
                    if (par != null && par.StorageType == StorageType.Double && !par.IsReadOnly) par.Set(price70);
                    par = element.GetParameter("BID_Materials");
                    if (par != null && par.StorageType == StorageType.Double && !par.IsReadOnly) par.Set(price20);
                }
            }
            // There is one report line per keynote, carrying its summed amount, in dictionary
            // enumeration order; Mark is left unset here.
            List<ReportLine> Lines = new List<ReportLine>(KeyDic.Count);
            foreach (KeyValuePair<string, double> item in KeyDic)
            {
                ReportLine line = new ReportLine();
                line.Keynote = item.Key;
                line.Amount = item.Value;
                Lines.Add(line);
            }
            HTMLReport.MakeHtmlReport(JobDic, Lines, uiApp.ActiveUIDocument.Document.ProjectInformation.Name);
        }
    }
}
