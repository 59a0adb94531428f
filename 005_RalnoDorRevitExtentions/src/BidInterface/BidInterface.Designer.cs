using RalnoDor.Common.Excecutors.AppDomainBasedStatic;

namespace RalnoDor.Revit.Extentions.BidInterface
{
    public class BidInterface
    {
        public static void DrawTable(System.Windows.Forms.DataGridView dgData,
            Autodesk.Revit.UI.UIApplication uiApp,
            bool initTransaction4Modless)
        {
            DrawDataTable.TableDataFormatForm form = new DrawDataTable.TableDataFormatForm(dgData, uiApp,
                TaskExecutor.GetModellesTaskExecutor(
                    "RalnoDor.Revit.Extentions.Modeless_Task_Executor"))
            {
                initTransaction4Modless = initTransaction4Modless
            };
            form.ShowDialog();
        }

        public static void DrawTable(System.Windows.Forms.DataGridView dgData, Autodesk.Revit.UI.UIApplication uiApp, string caption)
        {
            DrawDataTable.TableDataFormatForm form = new DrawDataTable.TableDataFormatForm(dgData, uiApp, caption,
            TaskExecutor.GetModellesTaskExecutor(
            "RalnoDor.Revit.Extentions.Modeless_Task_Executor"));
            form.ShowDialog();
        }

        public static void DrawTableModal(System.Windows.Forms.DataGridView dgData, Autodesk.Revit.UI.UIApplication uiApp, string caption)
        {
            DrawDataTable.TableDataFormatForm form = new DrawDataTable.TableDataFormatForm(dgData, uiApp, caption, null);
            form.ShowDialog();
        }

    }


}
