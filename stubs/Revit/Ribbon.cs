// Stand-in of the Revit API (Autodesk.Revit.UI ribbon): the panels and buttons an add-in creates. Each item wraps
// its entry in the host's ribbon (Autodesk.Windows), which holds its name, text and visibility.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name)
        {
            Text = text;
        }

        public string Text { get; set; }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }

        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text)
        {
        }
    }

    public class RibbonItem
    {
        private ContextualHelp _contextualHelp;

        internal RibbonItem(Autodesk.Windows.RibbonItem item)
        {
            Item = item;
        }

        internal Autodesk.Windows.RibbonItem Item { get; }

        public string Name => Item.Id;

        public string ItemText
        {
            get => Item.Text;
            set => Item.Text = value;
        }

        public bool Visible
        {
            get => Item.IsVisible;
            set => Item.IsVisible = value;
        }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            _contextualHelp = contextualHelp;
        }

        public ContextualHelp GetContextualHelp()
        {
            return _contextualHelp;
        }

        /// <summary>
        /// Creates the item a button data describes, with its entry in the host's ribbon.
        /// </summary>
        internal static RibbonItem Create(RibbonItemData data)
        {
            var button = (ButtonData)data;
            RibbonButton result;
            if (data is PushButtonData push)
                result = new PushButton(new Autodesk.Windows.RibbonItem()) { AssemblyName = push.AssemblyName, ClassName = push.ClassName };
            else if (data is SplitButtonData)
                result = new SplitButton(new Autodesk.Windows.RibbonListButton());
            else
                result = new PulldownButton(new Autodesk.Windows.RibbonListButton());

            result.Item.Id = data.Name;
            result.Item.Text = button.Text;
            result.Image = button.Image;
            result.LargeImage = button.LargeImage;
            result.ToolTip = data.ToolTip;
            result.LongDescription = data.LongDescription;
            return result;
        }
    }

    public class RibbonButton : RibbonItem
    {
        internal RibbonButton(Autodesk.Windows.RibbonItem item) : base(item)
        {
        }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(Autodesk.Windows.RibbonItem item) : base(item)
        {
        }

        public string AssemblyName { get; internal set; }

        public string ClassName { get; internal set; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new List<PushButton>();

        internal PulldownButton(Autodesk.Windows.RibbonListButton item) : base(item)
        {
        }

        internal Autodesk.Windows.RibbonListButton ListButton => (Autodesk.Windows.RibbonListButton)Item;

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = (PushButton)Create(buttonData);
            _items.Add(button);
            ListButton.Items.Add(button.Item);
            return button;
        }

        public void AddSeparator()
        {
            ListButton.Items.Add(new Autodesk.Windows.RibbonItem { Id = "Separator" });
        }

        public IList<PushButton> GetItems()
        {
            return _items.ToList();
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(Autodesk.Windows.RibbonListButton item) : base(item)
        {
        }

        public bool IsSynchronizedWithCurrentItem
        {
            get => ListButton.IsSynchronizedWithCurrentItem;
            set => ListButton.IsSynchronizedWithCurrentItem = value;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Panel.Source.Title = name;
        }

        internal Autodesk.Windows.RibbonPanel Panel { get; } = new Autodesk.Windows.RibbonPanel();

        public string Name => Panel.Source.Title;

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // This stub adds an item even when its name is already in the panel, unlike Revit,
            // which throws an ArgumentException for a duplicate name.
            var item = RibbonItem.Create(itemData);
            _items.Add(item);
            Panel.Source.Items.Add(item.Item);
            return item;
        }

        /// <summary>
        /// Two or three items stacked in one column of the panel.
        /// </summary>
        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2)
        {
            // Each item goes into the panel on its own, as AddItem puts it, so this stub does not
            // stack them in one column as Revit does. The three-item overload below works the same
            // way.
            return new[] { item1, item2 }.Select(AddItem).ToList();
        }

        public IList<RibbonItem> AddStackedItems(RibbonItemData item1, RibbonItemData item2, RibbonItemData item3)
        {
            return new[] { item1, item2, item3 }.Select(AddItem).ToList();
        }

        public void AddSeparator()
        {
            Panel.Source.Items.Add(new Autodesk.Windows.RibbonItem { Id = "Separator" });
        }

        public IList<RibbonItem> GetItems()
        {
            return _items.ToList();
        }
    }
}
