/*
 * Checks that MSProjectCreator turns a table into a nested task list, one outline level for each
 * grouping column. The file it writes is read back through XmlSerializer into Project. A grouping
 * entry such as "Mark+Type" joins the two columns into one task name, for example "W1 200". Each
 * test uses its own GUID-named file, deleted in Dispose. The last test checks that ExportMain
 * shows a message for a table without the required columns, captured by DialogCloser.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RalnoDor.Revit.Extentions.MSProject;
using RevitHost;
using Xunit;

namespace RalnoDor.Tests.RevitExtentions
{
    /// <summary>
    /// Part 005's export of a grouped table to the scheduling tool's XML file.
    /// </summary>
    public class MSProjectTests : IDisposable
    {
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose() => File.Delete(_file);

        /// <summary>
        /// Columns added without a type default to string, so every cell is text; each row gives
        /// its values in the column order listed.
        /// </summary>
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            foreach (var column in new[] { "Level", "Category", "Family", "Mark", "Type", "Duration", "Cost", "BID_Phase" })
                table.Columns.Add(column);
            foreach (var row in rows)
                table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void AGroupedTableBecomesTasksWithOutlineLevelsAndPhaseLinks()
        {
            // Durations are in hours and are turned into time spans: 2.75 gives 2 h 45 min. Costs
            // are multiplied by 100: 100.5 gives 10050.
            var creator = new MSProjectCreator(Table(
                new object[] { "L1", "Walls", "Basic", "W1", "200", "2.75", "100.5", "1" },
                new object[] { "L1", "Walls", "Basic", "W2", "200", "1", "50", "2" },
                new object[] { "L1", "Floors", "Slab", "F1", "300", "0.5", "10", "2" },
                new object[] { "L1", "Walls", "Basic", "W3", "200", "0", "5", "1" },
                new object[] { "L2", "Walls", "Basic", "", "", "3", "10", "1" }), new[] { "Level", "Category", "Family", "Mark+Type" });
            creator.Create();
            creator.WriteToXML(_file);

            var text = File.ReadAllText(_file);
            Project project;
            using (var reader = new StringReader(text))
                project = (Project)new XmlSerializer(typeof(Project)).Deserialize(reader);

            // Depth first, a row a leaf; a row under a minute is left out, one with an empty level ends its path.
            Assert.Equal(new[] { "1 L1", "2 Walls", "3 Basic", "4 W1 200", "4 W2 200", "2 Floors", "3 Slab", "4 F1 300", "1 L2", "2 Walls", "3 Basic" },
                project.Tasks.Select(x => x.OutlineLevel + " " + x.Name));
            // UIDs are numbered 1 to 11 in output order.
            Assert.Equal(Enumerable.Range(1, 11).Select(x => x.ToString()), project.Tasks.Select(x => x.UID));
            var w1 = project.Tasks[3];
            Assert.Equal(("PT2H45M0S", 10050m, 10050f), (w1.RemainingDuration, w1.Cost, w1.FixedCost));
            // The second phase's tasks follow each task of the first; the first's follow none.
            Assert.Null(w1.PredecessorLink);
            // Tasks[4] is W2, a phase 2 task; its only predecessor is UID 4, W1. W3 would be the
            // other phase 1 task, but it was dropped for its zero duration.
            Assert.Equal(new[] { "4" }, project.Tasks[4].PredecessorLink.Select(x => x.PredecessorUID));
            // Tasks[7] is F1, UID 8, also in phase 2, so it too follows W1.
            Assert.Equal(new[] { "4" }, project.Tasks[7].PredecessorLink.Select(x => x.PredecessorUID));
            Assert.Equal("Standard", Assert.Single(project.Calendars).Name);
            // The file is the tool's format: its namespace, plain Task elements, booleans as 0 and 1.
            Assert.Contains("xmlns=\"http://schemas.microsoft.com/project\"", text);
            Assert.DoesNotContain("xsi:type", text);
            // Carriage returns are removed so the check holds for either line ending.
            Assert.Contains("<UID>1</UID>\n      <Name>Standard</Name>\n      <IsBaseCalendar>1</IsBaseCalendar>", text.Replace("\r", ""));
        }

        [Fact]
        public void ARowWithoutADurationIsLeftOutAndOneWithoutACostCostsNothing()
        {
            // W1 has an empty Duration and W2 an empty Cost.
            var creator = new MSProjectCreator(Table(
                new object[] { "L1", "Walls", "Basic", "W1", "200", "", "10", "1" },
                new object[] { "L1", "Walls", "Basic", "W2", "200", "1", "", "1" }), new[] { "Level", "Category", "Family", "Mark+Type" });

            // Create returns the project directly, so no file needs to be written.
            var project = creator.Create();

            Assert.Equal(new[] { "L1", "Walls", "Basic", "W2 200" }, project.Tasks.Select(x => x.Name));
            // An empty cost becomes 0.
            Assert.Equal(0m, project.Tasks[3].Cost);
        }

        [Fact]
        public void ATableWithoutTheGroupingColumnsIsRefused()
        {
            var table = Table();
            // Removing just one required column is enough to trigger the refusal.
            table.Columns.Remove("BID_Phase");
            using (var dialogs = new DialogCloser())
            {
                // The refusal comes as a dialog, not an exception.
                new ExportMain().ExportToMSProject(table);

                // The message lists all eight required columns.
                Assert.StartsWith(": Please make sure that Level, Category, Family, Mark, Type, Duration, Cost, BID_Phase are selected", Assert.Single(dialogs.Dialogs));
            }
        }
    }
}
