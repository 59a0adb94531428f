using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Revit;
using Autodesk.Revit.UI;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// A push button that runs the command class named by ClassName; ClassType is not used when the
    /// button is built.
    /// </summary>
    public class PushMenuItem: MenuItemBase, IMenuItem
    {
        #region Class Properties

        /// <summary>
        /// Type of object to be used on click event.
        /// </summary>
        public Type ClassType { get; set; }

        /// <summary>
        /// Creates children for this menu item. 
        /// Children could be of type PullDown, Split or Push object.
        /// </summary>
        public IList<IMenuItem> Items { get; set; } = new List<IMenuItem>();

        /// <summary>
        /// When set, the button is added inside the pulldown with this Name instead of onto the
        /// panel.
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
        #endregion

        /// <summary>
        /// Full class name, looked up in the assembly given to MenuBuilder.
        /// </summary>
        public string ClassName { get; set; }

        public string LongDescription { get; set; }

        public Bitmap ToolTipImage { get; set; }
    }
}
