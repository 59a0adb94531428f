using System.Drawing;
using System.Windows.Forms;

namespace RalnoDor.Revit.Extentions.Common.FormSettings
{
    /// <summary>
    /// A form's place, size and window state, as saved between sessions.
    /// </summary>
    public class FormData
    {
        public FormData()
        {
        }

        public FormData(Form form)
        {
            Left = form.Left;
            Top = form.Top;
            Width = form.Width;
            Height = form.Height;
            WindowState = form.WindowState;
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public FormWindowState WindowState { get; set; }

        /// <summary>
        /// Puts the form where and as large as it was saved; the form is placed manually.
        /// </summary>
        public void SetData(Form form)
        {
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = new Rectangle(Left, Top, Width, Height);
            form.WindowState = WindowState;
        }
    }
}
