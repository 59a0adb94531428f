using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Common shape for every menu item type; Name is the key used for Parent and stack lookups.
    /// </summary>
    public interface IMenuItem
    {
        #region Interface Properties

        /// <summary>
        /// Name of menu item.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Title of menu item.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Name of the containing item, or empty for an item placed on the panel.
        /// </summary>
        string Parent { get; set; }

        /// <summary>
        /// Icon to be used as small image for the button.
        /// </summary>
        Bitmap SmallImage { get; set; }

        /// <summary>
        /// Icon to be used as large image for the button.
        /// </summary>
        Bitmap LargeImage { get; set; }

        /// <summary>
        /// ToolTip for button.
        /// </summary>
        string ToolTip { get; set; }

        /// <summary>
        /// Long description for button.
        /// </summary>
        string LongDescription { get; set; }

        /// <summary>
        /// Creates children for this menu item. 
        /// Children could be of type PullDown, Split or Push object.
        /// </summary>
        IList<IMenuItem> Items { get; set; }

        #endregion
    }
}
