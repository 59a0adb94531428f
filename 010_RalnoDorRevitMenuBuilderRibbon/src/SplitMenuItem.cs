using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// A split button shows its push and separator children; other child types are dropped when it
    /// is built.
    /// </summary>
    public class SplitMenuItem : MenuItemBase, IMenuItem
    {
        #region Class Properties

        /// <summary>
        /// Creates children for this menu item. 
        /// Children could be of type PullDown, Split, Push object or stack of three items.
        /// </summary>
        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();

        /// <summary>
        /// Parent names the containing item by its Name.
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

        /// <summary>
        /// Holds an image for the tooltip; no code here reads it.
        /// </summary>
        public Bitmap ToolTipImage { get; set; }
        #endregion

        #region SplitMenuItem class specific properties

        /// <summary>
        /// Indicates if split button control should be synchronized with current selected item (the last selected item) 
        /// (like in aligning panel).
        /// </summary>
        public bool? IsSynchronizedWithCurrentItem { get; set; }

        #endregion
    }
}
