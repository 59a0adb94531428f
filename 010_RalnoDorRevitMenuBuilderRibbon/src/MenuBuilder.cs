/*
 * Collects ribbon menu item descriptions and turns them into Revit ribbon buttons on one tab and
 * panel. Callers register items with AddMenuItem, which stores each item in MenuItemsTopLevelList
 * and stores it plus two levels of its children in MenuItemsList. BuildMenu then creates the tab
 * and panel, filters out panel markers, stack members and split children, and creates the
 * remaining items in registration order. Stack and split builders look their members up by name in
 * MenuItemsList, so members must be registered before BuildMenu runs. Item kinds are chosen by
 * matching the runtime type name, and images are converted from System.Drawing bitmaps to frozen
 * WPF BitmapImage objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    /// <summary>
    /// Each instance keeps its own state: both item lists grow across AddMenuItem calls, and
    /// BuildMenu resets only MenuItemsList, while MenuItemsTopLevelList keeps its items.
    /// </summary>
    public class MenuBuilder
    {
        #region Class Members

        /// <summary>
        /// Revit controlled application.
        /// </summary>
        private UIControlledApplication _application;

        /// <summary>
        /// Assembly containning the code of this plugin.
        /// </summary>
        private string _assembly;

        /// <summary>
        /// Optional lookups supplied by the host; when they are left null, GetLocalizedString
        /// returns an empty string and GetLocalizedBitmap returns null.
        /// </summary>
        private Func<string, string> _getLocalizedString = null;
        private Func<string, System.Drawing.Bitmap> _getLocalizedBitmap = null;

        #endregion

        #region Class Properties

        /// <summary>
        /// A list of menu items. Stores every menu item added to the builder together with its children.
        /// </summary>
        public IList<IMenuItem> MenuItemsList { get; set; } = new List<IMenuItem>();

        /// <summary>
        /// Receives only items passed directly to AddMenuItem, never their children; BuildMenu
        /// hands it to CustomMenu and does not clear it, so a second build on the same instance
        /// also sees the earlier items.
        /// </summary>
        public IList<IMenuItem> MenuItemsTopLevelList { get; set; } = new List<IMenuItem>();

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the application and assembly unset, so BuildMenu, which calls into the
        /// application, can only run on an instance made with the four-argument constructor.
        /// </summary>
        public MenuBuilder()
        {

        }

        /// <summary>
        /// The assembly string goes into every PushButtonData that this class creates, as the
        /// assembly holding each button's command class.
        /// </summary>
        public MenuBuilder(UIControlledApplication application, string assembly, Func<string, string> getLocalizedString, Func<string, System.Drawing.Bitmap> getLocalizedBitmap)
        {
            _application = application;
            _assembly = assembly;
            _getLocalizedString = getLocalizedString;
            _getLocalizedBitmap = getLocalizedBitmap;
        }

        #endregion

        #region Class Implementation 

        /// <summary>
        /// Retrieves a localized string for the specified key.
        /// </summary>
        /// <param name="key">The key for the string to be localized.</param>
        /// <returns>The localized string, or an empty string if localization function is not set.</returns>
        public string GetLocalizedString(string key)
        {
            if (_getLocalizedString != null)
            {
                return _getLocalizedString(key);
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the localized bitmap for the given key.
        /// </summary>
        /// <param name="key">The key to look up the localized bitmap.</param>
        /// <returns>The localized bitmap if the key is valid and the localization function is set, otherwise null.</returns>
        public System.Drawing.Bitmap GetLocalizedBitmap(string key)
        {
            if (_getLocalizedBitmap != null)
            {
                return _getLocalizedBitmap(key);
            }
            return null;
        }

        /// <summary>
        /// A list of ribbon menu items.
        /// </summary>
        private IList<RibbonMenuItem> RibbonMenuItemsList { get; set; }

        /// <summary>
        /// A list of pulldown menu items.
        /// </summary>
        private IList<PulldownMenuItem> PulldownMenuItemsList { get; set; }

        /// <summary>
        /// Creates menu
        /// </summary>
        public void BuildMenu(string tabName, string panelName)
        {
            // CreateRibbonTab throws when the tab already exists; the exception is caught so that
            // several builds can add panels to one shared tab.
            try
            {
                _application.CreateRibbonTab(tabName);
            }
            catch
            {
                // Tab already exists
            }

            // Unlike the tab, panel creation has no try block, so any exception it raises reaches
            // the caller before any item is built.
            RibbonPanel ribbonPanel = _application.CreateRibbonPanel(tabName, panelName);

            // Excluding unnecessary menu items from menu items list before building menu
            IEnumerable<IMenuItem> menuItems = ExcludingUnnecessaryMenuItems(MenuItemsList);
            
            // The filtered sequence is a deferred LINQ query, so it is evaluated here and again
            // when CustomizeMenu enumerates it; it still reads the list captured before
            // MenuItemsList is reassigned below.
            ProcessBuildingMenu(menuItems, ribbonPanel);

            // Runs after the buttons exist on the panel; CustomMenu receives only the tab and
            // panel names plus the item sequences.
            new CustomMenu().CustomizeMenu(tabName, panelName, menuItems);
            new CustomMenu().CreateNamesForUnnamedTopLevelMenuItems(MenuItemsTopLevelList, tabName, panelName);

            // Cleaning list
            MenuItemsList = new List<IMenuItem>();
        }

        /// <summary>
        /// Removes, in three passes, entries that are not built as standalone panel items:
        /// RibbonMenuItem markers, items named by a stack, and direct children of split items,
        /// which their owners create themselves. Example: registering push items A and B plus a
        /// stack naming A and B leaves only the stack, and MakeStack later adds A and B. Except
        /// also drops repeated references, so an item registered twice is built once.
        /// </summary>
        private IEnumerable<IMenuItem> ExcludingUnnecessaryMenuItems(IList<IMenuItem> fullMenuItemsList)
        {
            IEnumerable<IMenuItem> items = ExcludeRibonItemsFromMenuItemsList(fullMenuItemsList);
            items = ExcludeStackItemsFromMenuItemsList(items);
            items = ExcludeSplitItemsFromMenuItemsList(items);

            return items;
        }

        /// <summary>
        /// Matches by type name text, so any item whose full type name contains RibbonMenuItem is
        /// dropped as well.
        /// </summary>
        private IEnumerable<IMenuItem> ExcludeRibonItemsFromMenuItemsList(IList<IMenuItem> menuItemsList)
        {
            return menuItemsList.Where(x => !x.GetType().ToString().Contains(nameof(RibbonMenuItem)));
        }

        /// <summary>
        /// A stack member name with no match adds a null entry to the exclusion list, and that
        /// entry removes nothing.
        /// </summary>
        private IEnumerable<IMenuItem> ExcludeStackItemsFromMenuItemsList(IEnumerable<IMenuItem> menuItemsList)
        {
            var stackMenuItemsList = GetStackMenuItemsList(menuItemsList);
            return menuItemsList.Except(stackMenuItemsList);
        }

        /// <summary>
        /// Split children are in the list because AddChildMenuItems registered them; without this
        /// pass they would also appear as separate buttons on the panel.
        /// </summary>
        private IEnumerable<IMenuItem> ExcludeSplitItemsFromMenuItemsList(IEnumerable<IMenuItem> menuItemsList)
        {
            var splitMenuItemsList = GetSplitMenuListItems(menuItemsList);
            return menuItemsList.Except(splitMenuItemsList);
        }

        /// <summary>
        /// Dispatches each item to its builder by type name, and items of any other type are
        /// skipped without notice. A pulldown must come before the push or separator items that
        /// name it as Parent, because those items search for it among the items already on the
        /// panel.
        /// </summary>
        private void ProcessBuildingMenu(IEnumerable<IMenuItem> menuItemsList, RibbonPanel ribbonPanel)
        {
            if (menuItemsList.Any())
            {
                foreach (var menuItem in menuItemsList)
                {
                    if (menuItem.GetType().ToString().Contains(nameof(PulldownMenuItem)))
                    {
                        MakePullDownButton(menuItem, ribbonPanel);
                    }
                    else if (menuItem.GetType().ToString().Contains(nameof(SplitMenuItem)))
                    {
                        MakeSplitButton(menuItem, ribbonPanel);
                    }
                    else if (menuItem.GetType().ToString().Contains(nameof(PushMenuItem)))
                    {
                        MakePushButton(menuItem, ribbonPanel);
                    }
                    else if (menuItem.GetType().ToString().Contains(nameof(StackMenuItem)))
                    {
                        MakeStack(menuItem, ribbonPanel);
                    }
                    else if (menuItem.GetType().ToString().Contains(nameof(SeparatorMenuItem)))
                    {
                        MakeSeparator(menuItem, ribbonPanel);
                    }
                }
            }
        }

        private RibbonPanel MakeRibbonPanel(IEnumerable<IMenuItem> ribbonsList)
        {
            if (ribbonsList.Any())
            {
                var ribbonMenuItem = ribbonsList.FirstOrDefault() as RibbonMenuItem;
                RibbonPanel ribbonPanel = _application.CreateRibbonPanel(ribbonMenuItem.TabName, ribbonMenuItem.PanelName);

                return ribbonPanel;
            }
            
            return null;
        }

        /// <summary>
        /// Creates the pulldown without children. They are attached later, when their own push or
        /// separator entries carrying this pulldown's name as Parent are processed.
        /// </summary>
        private void MakePullDownButton(IMenuItem menuItem, RibbonPanel ribbonPanel)
        {
            PulldownMenuItem pulldownMenuItem = menuItem as PulldownMenuItem;

            // Creating pulldown button
            PulldownButtonData pulldownData = new PulldownButtonData(pulldownMenuItem.Name, pulldownMenuItem.Title);
            PulldownButton pulldownButton = ribbonPanel.AddItem(pulldownData) as PulldownButton;

            GetPulldownButtonBitmapsAndTooptips(pulldownMenuItem, pulldownButton);
        }

        /// <summary>
        /// Builds the split button in one step from its Items, adding only push and separator
        /// children; other child kinds are skipped.
        /// </summary>
        private void MakeSplitButton(IMenuItem menuItem, RibbonPanel ribbonPanel)
        {
            SplitMenuItem splitMenuItem = menuItem as SplitMenuItem;

            // Creating split button
            SplitButtonData splitData = new SplitButtonData(splitMenuItem.Name, splitMenuItem.Title);

            SplitButton splitButton = ribbonPanel.AddItem(splitData) as SplitButton;

            foreach (var item in splitMenuItem.Items)
            {
                if (GetMenuItemType(item) == MenuItemType.Push)
                {
                    var pushButtonData = GetPushButtonData(item);

                    PushMenuItem pushMenuItem = item as PushMenuItem;
                    RibbonImage ribbonImage = GetRibbonImages(pushMenuItem.SmallImage, pushMenuItem.LargeImage);

                    // Split children get their images and text on the button data before
                    // AddPushButton, whereas top-level buttons are styled only after AddItem
                    // returns them.
                    pushButtonData.Image = ribbonImage.SmallImageOutput;
                    pushButtonData.LargeImage = ribbonImage.LargeImageOutput;

                    pushButtonData.ToolTip = pushMenuItem.ToolTip;
                    pushButtonData.LongDescription = pushMenuItem.LongDescription;

                    splitButton.AddPushButton(pushButtonData);
                }
                else if (GetMenuItemType(item) == MenuItemType.Separator)
                {
                    splitButton.AddSeparator();
                }
            }
        }

        /// <summary>
        /// A push item with an empty Parent goes straight onto the panel; otherwise it is added to
        /// the panel item whose Name equals Parent. ClassName names the command class in _assembly
        /// that Revit runs when the button is clicked.
        /// </summary>
        private void MakePushButton(IMenuItem menuItem, RibbonPanel ribbonPanel)
        {
            var pushMenuItem = menuItem as PushMenuItem;

            PushButton pushButton = null;

            PushButtonData pushButtonData = new PushButtonData(pushMenuItem.Name, pushMenuItem.Title, _assembly, pushMenuItem.ClassName);

            if (string.IsNullOrEmpty(pushMenuItem.Parent))
            {
                pushButton = ribbonPanel.AddItem(pushButtonData) as PushButton;
            }
            else
            {
                // The first panel item with that name is taken; the cast yields null unless a
                // pulldown with that name was built earlier in the list.
                var item = ribbonPanel.GetItems().FirstOrDefault(x => x.Name == pushMenuItem.Parent) as PulldownButton;
                pushButton = item.AddPushButton(pushButtonData);
            }

            GetPushButtonBitmapsAndTooptips(pushMenuItem, pushButton);
            
        }

        /// <summary>
        /// Builds a stack from items looked up by name in MenuItemsList, which still holds the
        /// members that the filter removed from the build list. Example: Item1 = A, Item2 = B and
        /// an empty Item3 give a two-row stack of A and B; setting Item3 = C skips the two-item
        /// call, and the second block adds A, B and C. If Item1 or Item2 is empty, nothing is
        /// added.
        /// </summary>
        private void MakeStack(IMenuItem menuItem, RibbonPanel ribbonPanel)
        {
            RibbonItemData item1 = null;
            RibbonItemData item2 = null;
            RibbonItemData item3 = null;
            
            var stackMenuItem = menuItem as StackMenuItem;

            // Menu item in stack with expand two drop down menu
            if (!string.IsNullOrEmpty(stackMenuItem.Item1) && !string.IsNullOrEmpty(stackMenuItem.Item2))
            {
                // Make Push button data
                item1 = GetRibbonItemData(MenuItemsList.FirstOrDefault(x => x.Name == stackMenuItem.Item1));
                item2 = GetRibbonItemData(MenuItemsList.FirstOrDefault(x => x.Name == stackMenuItem.Item2));

                if(string.IsNullOrEmpty(stackMenuItem.Item3))
                {
                    ribbonPanel.AddStackedItems(item1, item2);
                }
            }

            // Menu item in stack with expand three drop down menu
            if (!string.IsNullOrEmpty(stackMenuItem.Item1) && !string.IsNullOrEmpty(stackMenuItem.Item2) && !string.IsNullOrEmpty(stackMenuItem.Item3))
            {
                item3 = GetRibbonItemData(MenuItemsList.FirstOrDefault(x => x.Name == stackMenuItem.Item3));

                // item1 and item2 were set by the first block, whose condition is implied by this
                // one.
                ribbonPanel.AddStackedItems(item1, item2, item3);
            }
        }

        /// <summary>
        /// A separator with an empty Parent divides the panel; otherwise it goes inside the
        /// pulldown named by Parent, which must already be on the panel.
        /// </summary>
        private void MakeSeparator(IMenuItem menuItem, RibbonPanel ribbonPanel)
        {
            var separatorMenuItem = menuItem as SeparatorMenuItem;

            if (string.IsNullOrEmpty(separatorMenuItem.Parent))
            {
                ribbonPanel.AddSeparator();
            }
            else
            {
                ((PulldownButton)ribbonPanel.GetItems().FirstOrDefault(x => x.Name == separatorMenuItem.Parent)).AddSeparator();
            }
        }

        /// <summary>
        /// Registers a RibbonMenuItem marker that carries the tab and panel names; BuildMenu
        /// filters such markers out, so no panel is created from them.
        /// </summary>
        public void AddPanel(string panelName, string tabName)
        {
            AddMenuItem(new RibbonMenuItem() { PanelName = panelName, TabName = tabName });

            TaskDialog mainDialog = new TaskDialog("Hello, Revit!");
            mainDialog.MainInstruction = "Hello, Revit!";
            mainDialog.MainContent = "This sample shows how to use a Revit task dialog to communicate with the user." +
                "The command links below open additional task dialogs with more information.";
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink1,
                "View information about the Revit installation");
            mainDialog.AddCommandLink(TaskDialogCommandLinkId.CommandLink2,
                "View information about the active document");
        }

        /// <summary>
        /// Passes the same tab and panel names used in BuildMenu to CustomMenu, together with the
        /// item name and the visibility flag, which may be null.
        /// </summary>
        public void UpdateMenuItemVisibility(string tabName, string panelName, string itemName, bool? isVisible = null)
        {
            new CustomMenu().CustomizeMenuItemVisibility(tabName, panelName, itemName, isVisible);
        }


        /// <summary>
        /// Adds menu item to list of menu items.
        /// </summary>
        /// <param name="menuItem">Menu item to add</param>
        public void AddMenuItem(IMenuItem menuItem)
        {
            // A top-level item goes into both lists, and its children go only into MenuItemsList.
            MenuItemsList.Add(menuItem);

            // Collecting top level menu items
            MenuItemsTopLevelList.Add(menuItem);

            AddChildMenuItems(menuItem);
        }

        /// <summary>
        /// Adds menu item childs to list of menu items.
        /// </summary>
        /// <param name="menuItem">Parent menu item</param>
        private void AddChildMenuItems(IMenuItem menuItem)
        {
            // Flattens two levels only, children and then grandchildren, so deeper descendants are
            // never registered and cannot be found by name. Example: pulldown P with push A, where
            // A has child B, adds A and then B after P.
            List<IMenuItem> listParentChildItems = new List<IMenuItem>();

            // Child items
            listParentChildItems.AddRange(menuItem.Items);

            // All childs items of child items
            listParentChildItems.AddRange(menuItem.Items.SelectMany(x => x.Items).ToList());

            AddMenuItems(listParentChildItems);
        }


        /// <summary>
        /// A null list is ignored; items are appended without any check, so duplicates and repeated
        /// names stay in the list.
        /// </summary>
        private void AddMenuItems(IList<IMenuItem> menuItems)
        {
            if (menuItems == null)
            {
                return;
            }

            foreach (var menuItem in menuItems)
            {
                MenuItemsList.Add(menuItem);
            }
        }

        /// <summary>
        /// For every stack, collects the items named by Item1 and Item2 when both are set, and the
        /// item named by Item3 when all three are set, matching Name against the given sequence.
        /// The first item with a matching name wins, and a name with no match contributes null.
        /// </summary>
        public IList<IMenuItem> GetStackMenuItemsList(IEnumerable<IMenuItem> menuItemsList)
        {
            var stackMenuItems = menuItemsList.Where(x => x.GetType().ToString().Contains(nameof(StackMenuItem)));
            IList<IMenuItem> list = new List<IMenuItem>();

            if (!stackMenuItems.Any())
            {
                return list;
            }

            foreach (var stackMenuItem in stackMenuItems)
            {
                var item = stackMenuItem as StackMenuItem;

                if (!string.IsNullOrEmpty(item.Item1) && !string.IsNullOrEmpty(item.Item2))
                {
                    list.Add(menuItemsList.FirstOrDefault(x => x.Name == item.Item1));
                    list.Add(menuItemsList.FirstOrDefault(x => x.Name == item.Item2));
                }

                if (!string.IsNullOrEmpty(item.Item1) && !string.IsNullOrEmpty(item.Item2) && !string.IsNullOrEmpty(item.Item3))
                {
                    list.Add(menuItemsList.FirstOrDefault(x => x.Name == item.Item3));
                }
            }

            return list;
        }

        /// <summary>
        /// Returns the direct children of every split item, which MakeSplitButton builds itself;
        /// grandchildren are not included.
        /// </summary>
        public IList<IMenuItem> GetSplitMenuListItems(IEnumerable<IMenuItem> menuItemsList)
        {
            var splitMenuItems = menuItemsList.Where(x => x.GetType().ToString().Contains(nameof(SplitMenuItem)));

            IList<IMenuItem> list = new List<IMenuItem>();

            if (!splitMenuItems.Any())
            {
                return list;
            }

            foreach (var splitMenuItem in splitMenuItems)
            {
                foreach (var item in splitMenuItem.Items)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Produces stack member data: push items get data bound to their command class, and
        /// pulldown items get pulldown data, both with images and text. The check compares exact
        /// types, unlike the name matching elsewhere, so subclasses and all other kinds return
        /// null.
        /// </summary>
        private RibbonItemData GetRibbonItemData(IMenuItem menuItem)
        {
            if(menuItem.GetType() == typeof(PushMenuItem))
            {
                var pushMenuItem = menuItem as PushMenuItem;

                PushButtonData pushButtonData = new PushButtonData(pushMenuItem.Name, pushMenuItem.Title, _assembly, pushMenuItem.ClassName);

                RibbonImage ribbonImage = GetRibbonImages(pushMenuItem.SmallImage, pushMenuItem.LargeImage);

                pushButtonData.Image = ribbonImage.SmallImageOutput;
                pushButtonData.LargeImage = ribbonImage.LargeImageOutput;

                pushButtonData.ToolTip = pushMenuItem.ToolTip;
                pushButtonData.LongDescription = pushMenuItem.LongDescription;

                return pushButtonData;
            }

            if(menuItem.GetType() == typeof(PulldownMenuItem))
            {
                var pullMenuItem = menuItem as PulldownMenuItem;

                PulldownButtonData pulldownButtonData = new PulldownButtonData(pullMenuItem.Name, pullMenuItem.Title);

                RibbonImage ribbonImage = GetRibbonImages(pullMenuItem.SmallImage, pullMenuItem.LargeImage);

                pulldownButtonData.Image = ribbonImage.SmallImageOutput;
                pulldownButtonData.LargeImage = ribbonImage.LargeImageOutput;

                pulldownButtonData.ToolTip = pullMenuItem.ToolTip;
                pulldownButtonData.LongDescription = pullMenuItem.LongDescription;

                return pulldownButtonData;
            }

            return null;
        }

        /// <summary>
        /// Resolves the child by Name in MenuItemsList, so the data comes from the first registered
        /// item with that name, which may not be the instance passed in.
        /// </summary>
        private PushButtonData GetPushButtonData(IMenuItem menuItem)
        {
            if (menuItem.GetType() == typeof(PushMenuItem))
            {
                var pushMenuItem = menuItem as PushMenuItem;

                string pushItemName = pushMenuItem.Name;

                var item = MenuItemsList.FirstOrDefault(x => x.Name == pushItemName) as PushMenuItem;

                PushButtonData pushButtonData = new PushButtonData(item.Name, item.Title, _assembly, item.ClassName);

                return pushButtonData;
            }

            return null;
        }

        /// <summary>
        /// Copies images, tooltip and long description onto a pulldown that is already on the
        /// panel; a missing image leaves that button property null.
        /// </summary>
        private PulldownButton GetPulldownButtonBitmapsAndTooptips(PulldownMenuItem menuItem, PulldownButton button)
        {
            RibbonImage ribbonImage = GetRibbonImages(menuItem.SmallImage, menuItem.LargeImage);

            button.Image = ribbonImage.SmallImageOutput;
            button.LargeImage = ribbonImage.LargeImageOutput; 

            button.ToolTip = menuItem.ToolTip;
            button.LongDescription = menuItem.LongDescription;

            return button;
        }

        /// <summary>
        /// Same styling as for pulldowns, applied to a push button after it has been placed on the
        /// panel or in its parent pulldown.
        /// </summary>
        private PushButton GetPushButtonBitmapsAndTooptips(PushMenuItem menuItem, PushButton button)
        {
            RibbonImage ribbonImage = GetRibbonImages(menuItem.SmallImage, menuItem.LargeImage);

            button.Image = ribbonImage.SmallImageOutput;
            button.LargeImage = ribbonImage.LargeImageOutput;

            button.ToolTip = menuItem.ToolTip;
            button.LongDescription = menuItem.LongDescription;

            return button;
        }

        /// <summary>
        /// The large image is converted as given. The small image uses SmallImage when it is
        /// present, otherwise a 16 by 16 downscale of the large one. Example: a 32 by 32 LargeImage
        /// alone yields that image as the large output and a 16 by 16 copy as the small output;
        /// with neither image, both outputs stay null.
        /// </summary>
        private static RibbonImage GetRibbonImages(Bitmap smallImage, Bitmap largeImage)
        {
            RibbonImage result = new RibbonImage();

            if (largeImage != null)
            {
                result.LargeImageOutput = MenuBuilder.ConvertBitmap(largeImage);
            }

            if (smallImage != null)
            {
                result.SmallImageOutput = MenuBuilder.ConvertBitmap(smallImage);
            }
            else if(largeImage != null)
            {
                // Resize large image to small
                var resizedImage = MenuBuilder.ResizeImage(largeImage);

                result.SmallImageOutput = MenuBuilder.ConvertBitmap(resizedImage);
            }

            return result;
        }

        private static ImageSource BitmapToImageSource(Bitmap image)
        {
            if (image == null) return null;

            IntPtr hBitmap = image.GetHbitmap();

            ImageSource WpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap, 
                    IntPtr.Zero, 
                    System.Windows.Int32Rect.Empty, 
                    BitmapSizeOptions.FromEmptyOptions());

            return WpfBitmap;
        }

        /// <summary>
        /// Saves the bitmap as PNG into memory so that WPF decodes it. OnLoad caching reads all
        /// pixels during EndInit, which lets the stream be disposed when the using block ends, and
        /// Freeze makes the image usable from other threads.
        /// </summary>
        private static BitmapImage ConvertBitmap(Bitmap bitmap)
        {
            if (bitmap == null) return null;

            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, System.Drawing.Imaging.ImageFormat.Png);
                memory.Position = 0;

                BitmapImage bitmapimage = new BitmapImage();
                bitmapimage.BeginInit();
                bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapimage.StreamSource = memory;
                bitmapimage.EndInit();

                bitmapimage.Freeze();

                return bitmapimage;
            }
        }

        /// <summary>
        /// Draws the whole source scaled into the target size without keeping its aspect ratio, so
        /// a 32 by 24 source is stretched to 16 by 16 with bicubic interpolation.
        /// </summary>
        private static Bitmap ResizeImage(Bitmap image, int width = 16, int height = 16)
        {
            Bitmap bitmap = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.InterpolationMode = InterpolationMode.Bicubic;
            graphics.DrawImage(image, 0, 0, width, height);
            graphics.Dispose();

            return bitmap;
        }

        /// <summary>
        /// Classifies by type name text in the order pulldown, push, stack, separator; split items,
        /// ribbon markers and any other type return null.
        /// </summary>
        public MenuItemType? GetMenuItemType(IMenuItem menuItem)
        {
            if (menuItem.GetType().ToString().Contains(nameof(PulldownMenuItem)))
            {
                return MenuItemType.Pull;
            }
            
            if (menuItem.GetType().ToString().Contains(nameof(PushMenuItem)))
            {
                return MenuItemType.Push;
            }

            if (menuItem.GetType().ToString().Contains(nameof(StackMenuItem)))
            {
                return MenuItemType.Stack;
            }

            if (menuItem.GetType().ToString().Contains(nameof(SeparatorMenuItem)))
            {
                return MenuItemType.Separator;
            }

            return null;
        }

        #endregion

    }
}
