using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// A drop-down button; its children are built on their own and attach to it through their
    /// Parent name.
    /// </summary>
    public class PulldownMenuItem : MenuItemBase, IMenuItem
    {
        #region Class Properties

        /// <summary>
        /// Creates children for this menu item. 
        /// Children could be of type PullDown, Split or Push object.
        /// </summary>
        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();

        /// <summary>
        /// For a child, this must equal the Name of a pulldown already on the panel.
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

        public Bitmap ToolTipImage { get; set; }

        #endregion

        #region PulldownMenuItem class specific properties

        /// <summary>
        /// Indicates if pulldown button is a split button. If this property is set to true all pull down menu 
        /// items will be added into the drop down menu.
        /// </summary>
        public bool? IsSplitButton { get; set; }

        /// <summary>
        /// Indicates whether the child items should use their smallImage image in the drop down menu.
        /// If set to false child item of pull down menu will use their large image in the drop down menu.
        /// </summary>
        public bool? UseSmallImagesForChildItems { get; set; }

        #endregion

    }
}
