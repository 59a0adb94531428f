/*
 * Lists the item kinds that MenuBuilder.GetMenuItemType returns when it classifies items.
 */
using System.Collections.Generic;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    public enum MenuItemType
    {
        Push,
        Pull,
        Split,
        Stack,
        Separator
    }
}
