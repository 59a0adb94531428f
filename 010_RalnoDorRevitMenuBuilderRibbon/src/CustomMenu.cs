using System.Collections.Generic;
using System.Linq;
using Autodesk.Windows;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Changes a built panel through the host's ribbon, where the ribbon API that builds it cannot: item visibility,
    /// the titles of stacked items and the synchronization of split buttons.
    /// </summary>
    public class CustomMenu
    {
        /// <summary>
        /// Hides the titles of the items of a stack whose ShowMenuItemTitle is false, and makes each split button follow
        /// its current item when its IsSynchronizedWithCurrentItem is true.
        /// </summary>
        public void CustomizeMenu(string tabName, string panelName, IEnumerable<IMenuItem> menuItems)
        {
            var panelItems = GetPanelItems(tabName, panelName).ToList();

            foreach (var stack in menuItems.OfType<StackMenuItem>().Where(x => x.ShowMenuItemTitle == false))
            {
                foreach (var item in panelItems.Where(x => x.Id == stack.Item1 || x.Id == stack.Item2 || x.Id == stack.Item3))
                {
                    item.ShowText = false;
                }
            }

            foreach (var split in menuItems.OfType<SplitMenuItem>())
            {
                foreach (var item in panelItems.OfType<RibbonListButton>().Where(x => x.Id == split.Name))
                {
                    item.IsSynchronizedWithCurrentItem = split.IsSynchronizedWithCurrentItem == true;
                }
            }
        }

        /// <summary>
        /// Names each top-level item that has no name after the tab, the panel and its place in the list, e.g.
        /// "Tab_Panel_2".
        /// </summary>
        public void CreateNamesForUnnamedTopLevelMenuItems(IList<IMenuItem> menuItems, string tabName, string panelName)
        {
            for (var i = 0; i < menuItems.Count; i++)
            {
                if (string.IsNullOrEmpty(menuItems[i].Name))
                {
                    menuItems[i].Name = $"{tabName}_{panelName}_{i}";
                }
            }
        }

        /// <summary>
        /// Shows or hides the items of that name on the panel, those in drop-downs included; with no value given,
        /// turns their visibility over.
        /// </summary>
        public void CustomizeMenuItemVisibility(string tabName, string panelName, string itemName, bool? isVisible)
        {
            foreach (var item in GetPanelItems(tabName, panelName).Where(x => x.Id == itemName))
            {
                item.IsVisible = isVisible ?? !item.IsVisible;
            }
        }

        private static IEnumerable<RibbonItem> GetPanelItems(string tabName, string panelName)
        {
            var panels = ComponentManager.Ribbon.FindTab(tabName)?.Panels.Where(x => x.Source.Title == panelName) ?? Enumerable.Empty<RibbonPanel>();
            var items = panels.SelectMany(x => x.Source.Items).ToList();
            return items.Concat(items.OfType<RibbonListButton>().SelectMany(x => x.Items));
        }
    }
}
