/*
 * Tests for the ribbon menu builder. Each test adds item descriptions made through a Menu to a
 * MenuBuilder, builds them into panel "Panel" of tab "Tab", and then checks two things: the Revit
 * ribbon items the application returns, and the items of the matching Autodesk.Windows panel.
 * Texts come from a fixed dictionary looked up by key. xUnit creates a new instance for each test,
 * so every test starts with its own application and builder.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using RalnoDor.Revit.MenuBuilder.Ribbon;
using Xunit;

namespace RalnoDor.Tests.MenuBuilder
{
    /// <summary>
    /// These empty types only serve as type arguments. The assertions expect a command's short name
    /// as the item Id and its full name as the button's class name.
    /// </summary>
    public class ExportCommand { }

    public class ImportCommand { }

    public class PrintCommand { }

    public class SaveCommand { }

    /// <summary>
    /// The menu builder turning item descriptions and their resource texts into a ribbon panel.
    /// </summary>
    public class MenuBuilderTests
    {
        /// <summary>
        /// Keys are a name plus a suffix such as "Ribbon", "Tooltip" or "TooltipLong".
        /// "ImportCommand" has no "Ribbon" entry, only the bare name.
        /// </summary>
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>()
        {
            ["ExportCommandRibbon"] = "Export",
            ["ExportCommandTooltip"] = "Exports the model",
            ["ImportCommand"] = "Import",
            ["PrintCommandRibbon"] = "Print",
            ["SaveCommandRibbon"] = "Save",
            ["FileRibbon"] = "File",
            ["FileTooltipLong"] = "File commands"
        };

        private readonly UIControlledApplication _application = new UIControlledApplication();
        private readonly Revit.MenuBuilder.Ribbon.MenuBuilder _menuBuilder;
        private readonly Menu _menu;

        public MenuBuilderTests()
        {
            // A missing resource is answered with a '$' text, as the builder expects.
            _menuBuilder = new Revit.MenuBuilder.Ribbon.MenuBuilder(_application, "Commands.dll", key => Texts.TryGetValue(key, out var text) ? text : "$" + key, key => null);
            // Items created through this Menu are described for this builder.
            _menu = new Menu(_menuBuilder);
        }

        private Autodesk.Revit.UI.RibbonPanel Build()
        {
            // Places every item added so far; the panel is then expected to be the only one on the
            // tab.
            _menuBuilder.BuildMenu("Tab", "Panel");
            return _application.GetRibbonPanels("Tab").Single();
        }

        /// <summary>
        /// The host panel still shows separators, while the Revit item list leaves them out: export
        /// and File sit at indexes 0 and 1 there.
        /// </summary>
        private static Autodesk.Windows.RibbonPanelSource GetHostPanel()
        {
            return ComponentManager.Ribbon.FindTab("Tab").Panels.Single().Source;
        }

        [Fact]
        public void PushPulldownAndSeparatorItemsAreBuiltWithTheirResourceTexts()
        {
            // The small image is made from the large one.
            var export = (PushMenuItem)_menu.CreatePushItem<ExportCommand>();
            export.LargeImage = new Bitmap(32, 32);
            _menuBuilder.AddMenuItem(export);
            _menuBuilder.AddMenuItem(_menu.CreateSeparator());
            _menuBuilder.AddMenuItem(_menu.CreatePullDownItem("File", null, new List<IMenuItem>() { _menu.CreatePushItem<ImportCommand>(), _menu.CreateSeparator(), _menu.CreatePushItem<PrintCommand>() }));

            var items = Build().GetItems();

            var exportButton = (PushButton)items[0];
            // The title comes from "ExportCommandRibbon" and the tooltip from
            // "ExportCommandTooltip"; the assembly is the one passed to the builder.
            Assert.Equal(("Export", "Exports the model", typeof(ExportCommand).FullName, "Commands.dll"), (exportButton.ItemText, exportButton.ToolTip, exportButton.ClassName, exportButton.AssemblyName));

            var file = (PulldownButton)items[1];
            // There is no "FileTooltip" key, so the lookup yields "$FileTooltip", and the test
            // expects an empty tooltip.
            Assert.Equal(("File", "", "File commands"), (file.ItemText, file.ToolTip, file.LongDescription));
            Assert.Equal(new[] { "Import", "Print" }, file.GetItems().Select(x => x.ItemText));
            Assert.Equal(new[] { "ExportCommand", "Separator", "File" }, GetHostPanel().Items.Select(x => x.Id));
            // Index 2 is the File pulldown, because the separator takes index 1.
            Assert.Equal(new[] { "ImportCommand", "Separator", "PrintCommand" }, ((RibbonListButton)GetHostPanel().Items[2]).Items.Select(x => x.Id));
        }

        [Fact]
        public void SplitAndStackItemsAreBuiltOnceWithTheirChildrenAndCustomized()
        {
            _menuBuilder.AddMenuItem(_menu.CreateSplitMenuItem(new SplitMenuItem()
            {
                Name = "Split",
                Title = "Split",
                IsSynchronizedWithCurrentItem = true,
                Items = new List<IMenuItem>() { _menu.CreatePushItem<ExportCommand>(), _menu.CreatePushItem<ImportCommand>() }
            }));
            _menuBuilder.AddMenuItem(_menu.CreateStackMenuItem(new StackMenuItem()
            {
                Name = "Stack",
                ShowMenuItemTitle = false,
                // A pull-down without a name is left out.
                Items = new List<IMenuItem>() { new PulldownMenuItem(), _menu.CreatePushItem<PrintCommand>(), _menu.CreatePushItem<SaveCommand>() }
            }));

            var items = Build().GetItems();

            var split = (SplitButton)items[0];
            Assert.Equal(new[] { "Export", "Import" }, split.GetItems().Select(x => x.ItemText));
            Assert.True(split.IsSynchronizedWithCurrentItem);
            // The unnamed pulldown is dropped, so the stack adds only Print and Save, giving three
            // items in all.
            Assert.Equal(new[] { "Print", "Save" }, items.Skip(1).Select(x => x.ItemText));
            Assert.Equal(3, items.Count);
            // ShowMenuItemTitle false is expected to hide the text of every stacked item.
            Assert.All(GetHostPanel().Items.Skip(1), x => Assert.False(x.ShowText));
        }

        [Fact]
        public void AnItemIsHiddenShownAndTurnedOverByName()
        {
            _menuBuilder.AddMenuItem(_menu.CreatePushItem<ExportCommand>());
            var export = Build().GetItems().Single();

            // Items are found by their Id, which is the command's short name.
            _menuBuilder.UpdateMenuItemVisibility("Tab", "Panel", "ExportCommand", false);
            Assert.False(export.Visible);
            // Calling without the flag is expected to make the item visible again.
            _menuBuilder.UpdateMenuItemVisibility("Tab", "Panel", "ExportCommand");
            Assert.True(export.Visible);
        }

        [Fact]
        public void APushItemTakesTheTitleItIsGivenOrElseTheResourceOfItsNameOrClass()
        {
            _menuBuilder.AddMenuItem(_menu.CreatePushItem<ExportCommand>("Named", "Given title"));
            // "Unknown" has no entry, so the expected text "Import" comes from the "ImportCommand"
            // key.
            _menuBuilder.AddMenuItem(_menu.CreatePushItem<ImportCommand>("Unknown"));
            // With no name or title, the text comes from "PrintCommandRibbon".
            _menuBuilder.AddMenuItem(_menu.CreatePushItem<PrintCommand>());

            Assert.Equal(new[] { "Given title", "Import", "Print" }, Build().GetItems().Select(x => x.ItemText));
        }
    }
}
