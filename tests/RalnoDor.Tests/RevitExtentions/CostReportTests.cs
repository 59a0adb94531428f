using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalnoDor.Revit.Extentions.Export;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Part 005's cost report: a job catalogue applied to elements, the values written back and the HTML estimate.
    /// </summary>
    public class CostReportTests : IDisposable
    {
        private const double SquareFeetInSquareMetre = 1 / 0.3048 / 0.3048;

        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "RalnoDor.Tests", Guid.NewGuid().ToString(), "Kodai")).Parent.FullName;
        private readonly Document _document = new Document();

        public CostReportTests()
        {
            // Per 10 m2 of plaster: 2 h of work at 10, 3 kg of plaster at 5, 0.5 h of a mixer at 40.
            File.WriteAllText(Path.Combine(_folder, "Kodai", "plaster.xml"), @"<jobs>
  <job code=""K1"" unit=""10 m2  "" name=""Plastering"">
    <resource type=""1"" norm=""2"" price=""10"" name=""Plasterer"" code=""R1"" unit=""h"" />
    <resource type=""20"" norm=""3"" price=""5"" name=""Plaster"" code=""M1"" unit=""kg"" />
    <resource type=""70"" norm=""0.5"" price=""40"" name=""Mixer"" code=""T1"" unit=""h"" />
  </job>
</jobs>");
            _document.ProjectInformation.Name = "School";
        }

        public void Dispose() => Directory.Delete(_folder, true);

        private Wall AddWall(Document document, string keynote, double squareMetres)
        {
            var wall = document.AddElement(new Wall());
            wall.AddParameter(new Parameter("BID_Keynote", keynote));
            wall.AddParameter(new Parameter(BuiltInParameter.HOST_AREA_COMPUTED, squareMetres * SquareFeetInSquareMetre));
            foreach (var name in new[] { "BID_Cost", "BID_Duration", "BID_Job", "BID_Machinery", "BID_Materials" })
                wall.AddParameter(new Parameter(name, 99.0));
            return wall;
        }

        private static double[] Values(Element element) => new[] { "BID_Cost", "BID_Duration", "BID_Job", "BID_Machinery", "BID_Materials" }.Select(x => element.LookupParameter(x).AsDouble()).ToArray();

        /// <summary>
        /// Runs the report and returns the estimate it wrote to the temporary folder.
        /// </summary>
        private static string Estimate(Action export)
        {
            var before = Directory.GetFiles(Path.GetTempPath(), "*.html");
            export();
            var written = Directory.GetFiles(Path.GetTempPath(), "*.html").Except(before).Single();
            var html = File.ReadAllText(written);
            File.Delete(written);
            return html;
        }

        [Fact]
        public void ElementsArePricedByTheirJobAndTheEstimateIsWritten()
        {
            var wall = AddWall(_document, "K1", 20);
            var unknown = AddWall(_document, "K9", 20);
            var other = new Document();
            var linked = AddWall(other, "K1", 10);
            var uiApp = new UIApplication();
            uiApp.ActiveUIDocument = new UIDocument(uiApp, _document);

            var html = Estimate(() => new CostReport().Export(uiApp, new List<Element>() { wall, unknown, linked }, _folder));

            // 20 m2 is 2 units: price 2 x (20 + 15 + 20), 4 hours, work 40, mixer 40, plaster 30.
            Assert.Equal(new[] { 110.0, 4, 40, 40, 30 }, Values(wall));
            // An element without a job is written zeros; one of another document is left alone but counted.
            Assert.Equal(new double[5], Values(unknown));
            Assert.Equal(99, linked.LookupParameter("BID_Cost").AsDouble());
            Assert.Contains("Objektas:School", html);
            Assert.Contains("<td>Plastering</td>", html);
            Assert.Contains("<td align=\"right\">3</td>", html);
            Assert.Contains("<td align=\"right\">165</td>", html);
        }

        [Fact]
        public void SelectedGridRowsArePricedOneLineEach()
        {
            using (var grid = new DataGridView() { AllowUserToAddRows = false })
            {
                foreach (var column in new[] { "BID_Keynote", "Count", "Area", "Mark" })
                    grid.Columns.Add(column, column);
                // Areas as the document shows them (square metres); a row whose job the catalogue lacks is left out.
                grid.Rows.Add("K1", 1, 20.0, "W1");
                grid.Rows.Add("K9", 1, 20.0, "W2");
                grid.Rows.Add("K1", 1, 10.0, null);
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.SelectAll();

                var html = Estimate(() => new CostReportGrid().Export(_document, grid, _folder));

                // One line a row, not one a job: the marked row's 20 m2 are 2 units at 55.
                Assert.Equal(2, Regex.Matches(html, "class=\"grouptitle\"").Count);
                Assert.Contains("W1</td><td>Plastering</td><td>K1</td><td>10 m2</td><td align=\"right\">&nbsp;</td><td align=\"right\">55</td><td align=\"right\">2</td>", html);
                Assert.DoesNotContain("W2", html);
            }
        }
    }
}
