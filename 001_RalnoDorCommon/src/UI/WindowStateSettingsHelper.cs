using System.Windows;

namespace RalnoDor.Common.UI
{
    /// <summary>
    /// Where windows open.
    /// </summary>
    public static class WindowStateSettingsHelper
    {
        /// <summary>
        /// Puts the window's top left corner at the mouse pointer, moved so that the window stays on the work area.
        /// </summary>
        public static void SetFormLocationByMouse(Window window)
        {
            var mouse = System.Windows.Forms.Control.MousePosition;
            var source = PresentationSource.FromVisual(window);
            var toWindow = source?.CompositionTarget?.TransformFromDevice ?? System.Windows.Media.Matrix.Identity;
            var point = toWindow.Transform(new Point(mouse.X, mouse.Y));
            var workArea = SystemParameters.WorkArea;
            window.Left = System.Math.Max(workArea.Left, System.Math.Min(point.X, workArea.Right - window.ActualWidth));
            window.Top = System.Math.Max(workArea.Top, System.Math.Min(point.Y, workArea.Bottom - window.ActualHeight));
        }
    }
}
