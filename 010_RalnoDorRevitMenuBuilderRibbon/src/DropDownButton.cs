using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder
{
    /// <summary>
    /// A drop-down button holding commands and separators.
    /// </summary>
    public class DropDownButton
    {
        public DropDownButton(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public Bitmap LargeImage { get; set; }

        /// <summary>
        /// Commands and separators, in the order shown.
        /// </summary>
        public IList<object> Items { get; } = new List<object>();

        /// <summary>
        /// The host's button built for it by MenuCreator.Create; null before.
        /// </summary>
        public PulldownButton CreatedButton { get; set; }
    }
}
