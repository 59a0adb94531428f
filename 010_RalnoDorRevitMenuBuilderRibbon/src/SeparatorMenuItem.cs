using System.Collections.Generic;
using System.Drawing;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Draws a divider on the panel, or inside the pulldown named by Parent.
    /// </summary>
    public class SeparatorMenuItem : MenuItemBase, IMenuItem
    {
        /// <summary>
        /// When empty, the separator goes on the panel.
        /// </summary>
        public string Parent { get; set; }

        /// <summary>
        /// Icon to be used as small image for the button.
        /// </summary>
        public Bitmap SmallImage { get; set; }

        /// <summary>
        /// Icon to be used as large image for the button.
        /// </summary>
        public Bitmap LargeImage { get; set; }

        /// <summary>
        /// ToolTip for button.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Long description for button.
        /// </summary>
        public string LongDescription { get; set; }
        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();
    }
}
