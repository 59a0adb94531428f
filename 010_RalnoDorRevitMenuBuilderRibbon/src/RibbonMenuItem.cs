using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Only records the target tab and panel names; no button is built from it.
    /// </summary>
    public class RibbonMenuItem : MenuItemBase, IMenuItem
    {
        /// <summary>
        /// Kept only to satisfy the shared interface.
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
        public string TabName { get; set; }

        public string PanelName { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();
    }
}
