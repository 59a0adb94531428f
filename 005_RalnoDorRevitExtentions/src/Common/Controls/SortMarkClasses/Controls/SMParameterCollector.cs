using System.Windows.Forms;

namespace RalnoDor.Revit.Extentions.Common.Controls.SortMarkClasses.Controls
{
    /// <summary>
    /// The control where the parameters to sort and mark by are chosen, with the tolerance of sorting by model lines.
    /// </summary>
    public class SMParameterCollector : UserControl
    {
        public TextBox tbTolerance = new TextBox();
    }
}
