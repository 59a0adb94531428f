using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using RalnoDor.Revit.MenuBuilder.Ribbon;

namespace RalnoDor.Revit.MenuBuilder
{
    /// <summary>
    /// Builds a panel's items on the host's ribbon through the menu builder.
    /// </summary>
    public static class MenuCreator
    {
        /// <summary>
        /// Builds the panel on the tab, then hands each drop-down button the host button built for it. The commands'
        /// texts are used as given; no resource lookups are made.
        /// </summary>
        public static void Create(UIControlledApplication application, Panel panel, string tabName, string panelName)
        {
            var assembly = GetCommands(panel.Items).Select(x => x.AssemblyLocation).FirstOrDefault();
            var menuBuilder = new Ribbon.MenuBuilder(application, assembly, null, null);
            var menu = new Menu(menuBuilder);

            foreach (var item in panel.Items)
            {
                menuBuilder.AddMenuItem(GetMenuItem(menu, item));
            }
            menuBuilder.BuildMenu(tabName, panelName);

            var ribbonPanel = application.GetRibbonPanels(tabName).First(x => x.Name == panelName);
            foreach (var dropDownButton in panel.Items.OfType<DropDownButton>())
            {
                dropDownButton.CreatedButton = ribbonPanel.GetItems().OfType<PulldownButton>().FirstOrDefault(x => x.Name == dropDownButton.Name);
            }
        }

        private static IMenuItem GetMenuItem(Menu menu, object item)
        {
            if (item is DropDownButton dropDownButton)
            {
                return menu.GetPullDownItem(new PulldownMenuItem()
                {
                    Name = dropDownButton.Name,
                    Title = dropDownButton.Text,
                    LargeImage = dropDownButton.LargeImage,
                    Items = dropDownButton.Items.Select(x => GetMenuItem(menu, x)).ToList()
                });
            }

            return item is Separator ? menu.CreateSeparator() : menu.CreatePushItem((Command)item);
        }

        private static IEnumerable<Command> GetCommands(IEnumerable<object> items)
        {
            return items.OfType<Command>().Concat(items.OfType<DropDownButton>().SelectMany(x => GetCommands(x.Items)));
        }
    }
}
