/*
 * Exports a grouped table to a Microsoft Project XML file in the temp folder and opens it. Every
 * listed column must exist, or a message is shown and nothing is written. Tasks are nested by
 * Level, Category, Family and then Mark with Type.
 */
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace RalnoDor.Revit.Extentions.MSProject
{
    public class ExportMain
    {
        public void ExportToMSProject(DataTable dt)
        {
            string[] requiredFields = new string[] { "Level", "Category", "Family", "Mark", "Type", "Duration", "Cost", "BID_Phase" };
            foreach (string field in requiredFields)
            {
                if (!dt.Columns.Contains(field))
                {
                    MessageBox.Show("Please make sure that Level, Category, Family, Mark, Type, Duration, Cost, BID_Phase are selected in grouping");
                    return;
                }
            }


            // "Mark+Type" makes one outline level from both columns, joined by a space.
            MSProjectCreator creator = new MSProjectCreator(dt, new string[] { "Level", "Category", "Family", "Mark+Type" });
            creator.Create();
            string filePath = Path.Combine(Path.GetTempPath(), (System.Guid.NewGuid().ToString()) + ".xml");
            creator.WriteToXML(filePath);
            try
            {
                // If WinProj.exe can't be started, Explorer opens with the file selected instead.
                Process.Start("WinProj.exe", "\"" + filePath + "\"");
            }
            catch
            {
                Process.Start("explorer.exe", "/select, " + filePath);
            }
        }
    }
}
