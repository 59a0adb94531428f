using System.Collections.Generic;
using System.Drawing;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Stacks two or three existing items, referred to by Name, in one panel column.
    /// </summary>
    public class StackMenuItem : MenuItemBase, IMenuItem
    {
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
        /// Creates children for this menu item. 
        /// Children could be of type PullDown, Split or Push object.
        /// </summary>
        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();

        #region StackMenuItem class specific properties

        /// <summary>
        /// Item1 and Item2 must both be set for any stack to be built; Item3 is optional.
        /// </summary>
        public string Item1 { get; set; }
        public string Item2 { get; set; }
        public string Item3 { get; set; }

        /// <summary>
        /// These flags are not read by the builder here.
        /// </summary>
        public bool? IsSplitItem1 { get; set; }
        public bool? IsSplitItem2 { get; set; }
        public bool? IsSplitItem3 { get; set; }

        /// <summary>
        /// ToolTip for button.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Long description for button.
        /// </summary>
        public string LongDescription { get; set; }

        /// <summary>
        /// Shows Title in Name if Title doesn't exist, 
        /// else shows Name of the item in stack. 
        /// </summary>
        public bool? ShowMenuItemTitle { get; set; }

        /// <summary>
        /// Use large image and hide title if set to false.
        /// </summary>
        public bool? UseMenuItemLargeImage { get; set; }

        #endregion
    }
}
