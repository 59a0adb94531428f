// Stand-in of the host's process-wide ribbon (the Autodesk.Windows ribbon that the Revit UI classes wrap):
// the tabs, panels and items the add-ins created, as the host shows them.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// The ribbon of the running host; a new host session starts it empty.
        /// </summary>
        public static RibbonControl Ribbon { get; internal set; } = new RibbonControl();
    }

    public class RibbonControl
    {
        public List<RibbonTab> Tabs { get; } = new List<RibbonTab>();

        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(x => x.Id == id);
        }
    }

    public class RibbonTab
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; } = new RibbonPanelSource();
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }

        /// <summary>
        /// The items on the panel, stacked ones included, in the order they were added.
        /// </summary>
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Text { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool ShowText { get; set; } = true;
    }

    /// <summary>
    /// A drop-down (pulldown or split button) with its own items.
    /// </summary>
    public class RibbonListButton : RibbonItem
    {
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();

        public bool IsSynchronizedWithCurrentItem { get; set; }
    }
}
