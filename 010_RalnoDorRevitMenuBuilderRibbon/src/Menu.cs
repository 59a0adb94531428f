/*
 * Turns loosely filled menu item descriptions into complete ribbon item objects, filling gaps from
 * the MenuBuilder's localized bitmaps and strings. Push and pull-down items look up images under
 * their name plus "16" or "32", and titles, tooltips and long descriptions under their name plus
 * "Ribbon", "Tooltip" or "TooltipLong". A returned string containing '$' is treated as a lookup
 * miss. Split, stack and pull-down builders rebuild their containers, keeping push children,
 * rebuilding separators and, in stacks, rebuilding pull-down children. The builder given to the
 * constructor is the only shared state, and its GetMenuItemType decides which branch each item
 * takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;

namespace RalnoDor.Revit.MenuBuilder.Ribbon
{
    public class Menu
    {
        /// <summary>
        /// Supplies item-type classification, localized strings and bitmaps to every method here;
        /// nothing checks it for null.
        /// </summary>
        private MenuBuilder _menuBuilder;

        public Menu(MenuBuilder menuBuilder)
        {
            this._menuBuilder = menuBuilder;
        }

        /// <summary>
        /// With only a class type, GetPushItem names the item after typeof(T).Name, so for a class
        /// named Foo the images are looked up as "Foo16" and "Foo32".
        /// </summary>
        public IMenuItem CreatePushItem<T>()
        {
            var pushMenuItem = new PushMenuItem()
            {
                ClassType = typeof(T),
            };

            return this.GetPushItem(pushMenuItem);
        }

        /// <summary>
        /// An explicit name becomes the lookup key; the class type name is still tried when images,
        /// title or tooltips are missing under that name.
        /// </summary>
        public IMenuItem CreatePushItem<T>(string name, string title = null)
        {
            var pushMenuItem = new PushMenuItem()
            {
                ClassType = typeof(T),
                Name = name,
                Title = title
            };

            return this.GetPushItem(pushMenuItem);
        }

        /// <summary>
        /// GetPushItem builds and returns a new item; it returns null when the given item has
        /// neither a name nor a class type.
        /// </summary>
        public IMenuItem CreatePushItem(PushMenuItem pushitem)
        {
            return this.GetPushItem(pushitem);
        }

        /// <summary>
        /// Fields are copied from the command as they are, with no localized lookups or image
        /// fallbacks.
        /// </summary>
        public IMenuItem CreatePushItem(Command command)
        {
            return this.CreateMenuItem(command, new PushMenuItem());
        }               

        public IMenuItem CreatePullDownItem(Command command, bool? useSmallImagesForPulldownChildItems = default(bool?))
        {
            return CreateMenuItem(command, new PulldownMenuItem() { UseSmallImagesForChildItems = useSmallImagesForPulldownChildItems });
        }

        /// <summary>
        /// Routed through GetPullDownItem, so images, title and tooltips are filled and children
        /// are filtered; a null or empty name yields null.
        /// </summary>
        public IMenuItem CreatePullDownItem(string name, string title, IList<IMenuItem> items, bool? useSmallImagesForPulldownChildItems = default(bool?))
        {
            var pulldowItem = new PulldownMenuItem()
            {
                Name = name,
                Title = title,
                Items = items,
                UseSmallImagesForChildItems = useSmallImagesForPulldownChildItems
            };

            return this.GetPullDownItem(pulldowItem);
        }

        /// <summary>
        /// The branch is chosen by the builder's GetMenuItemType, not by the argument's runtime
        /// class. Name and title are copied for every type; an item of any other type comes back
        /// with only those two set.
        /// </summary>
        private IMenuItem CreateMenuItem(Command command, IMenuItem menuItem)
        {
            var menuItemType = _menuBuilder.GetMenuItemType(menuItem);

            menuItem.Name = command.Name;
            menuItem.Title = command.Text;

            if (menuItemType == MenuItemType.Push)
            {
                (menuItem as PushMenuItem).ClassName = command.ClassName;
                (menuItem as PushMenuItem).LongDescription = command.LongDescription;
                (menuItem as PushMenuItem).ToolTipImage = command.ToolTipImage;
                (menuItem as PushMenuItem).SmallImage = command.SmallImage;
                (menuItem as PushMenuItem).LargeImage = command.LargeImage;
                (menuItem as PushMenuItem).ToolTip = command.ToolTip;
                (menuItem as PushMenuItem).LongDescription = command.LongDescription;

                return menuItem as PushMenuItem;
            }
            else if (menuItemType == MenuItemType.Pull)
            {
                (menuItem as PulldownMenuItem).LongDescription = command.LongDescription;
                (menuItem as PulldownMenuItem).ToolTipImage = command.ToolTipImage;
                (menuItem as PulldownMenuItem).SmallImage = command.SmallImage;
                (menuItem as PulldownMenuItem).LargeImage = command.LargeImage;
                (menuItem as PulldownMenuItem).ToolTip = command.ToolTip;
                (menuItem as PulldownMenuItem).LongDescription = command.LongDescription;

                return menuItem as PulldownMenuItem;
            }

            return menuItem;
        }

        public IMenuItem CreateSeparator(string name = null)
        {
            // Delegating to the other overload gives an unnamed separator a GUID name.
            return this.CreateSeparator(new SeparatorMenuItem() { Name = name });
        }

        /// <summary>
        /// A blank name is replaced by a new GUID string, so unnamed separators end up with
        /// distinct names; the parent name is carried over.
        /// </summary>
        public IMenuItem CreateSeparator(IMenuItem menuItem)
        {
            var name = string.IsNullOrEmpty(menuItem.Name) ? Guid.NewGuid().ToString() : menuItem.Name;

            return new SeparatorMenuItem()
            {
                Name = name,
                Parent = menuItem.Parent
            };
        }

        /// <summary>
        /// Always returns a new item with an empty child list. When the source name is blank that
        /// empty, unnamed item is returned as is. Push children are added as the same instances,
        /// separators are rebuilt, and children of any other type are dropped.
        /// </summary>
        public IMenuItem CreateSplitMenuItem(IMenuItem menuItem)
        {
            var split = menuItem as SplitMenuItem;
            var result = new SplitMenuItem();

            result.Items = new List<IMenuItem>();

            if (string.IsNullOrEmpty(split.Name))
                return result;

            result.Name = split.Name;
            result.Title = split.Title;
            result.IsSynchronizedWithCurrentItem = split.IsSynchronizedWithCurrentItem;

            if (split.Items != null)
            {
                foreach (var item in split.Items)
                {
                    var menuItemType = _menuBuilder.GetMenuItemType(item);

                    if (menuItemType == MenuItemType.Push)
                    {
                        result.Items.Add(item);
                    }
                    else if (menuItemType == MenuItemType.Separator)
                    {
                        result.Items.Add(CreateSeparator(item));
                    }
                }
            }

            return result;
        }       

        /// <summary>
        /// Returns null for a blank name. Every kept child, including separators and children of
        /// other types, takes the next slot number; the first three slots' names go into Item1 to
        /// Item3, and further children are still added but not recorded there.
        /// </summary>
        public IMenuItem CreateStackMenuItem(IMenuItem menuItem)
        {
            var stack = menuItem as StackMenuItem;
            // Holds the name of the child in the current pass; only pull-down and push children
            // set it.
            var parentName = string.Empty;

            if (string.IsNullOrEmpty(stack.Name))
                return null;

            var itemNr = 0;

            var result = new StackMenuItem();

            result.Items = new List<IMenuItem>();

            result.Name = stack.Name;
            result.UseMenuItemLargeImage = stack.UseMenuItemLargeImage;
            result.ShowMenuItemTitle = stack.ShowMenuItemTitle;

            if (stack.Items != null)
            {
                foreach (var item in stack.Items)
                {
                    var menuItemType = _menuBuilder.GetMenuItemType(item);

                    if (menuItemType == MenuItemType.Pull)
                    {
                        var pulldowItem = GetPullDownItem(item);

                        // A pull-down without a name is not built, so it is left out of the
                        // stack and takes no slot.
                        if (pulldowItem == null)
                            continue;

                        // The name from the rebuilt pull-down is used.
                        parentName = pulldowItem.Name;

                        result.Items.Add(pulldowItem);
                    }
                    else if (menuItemType == MenuItemType.Push)
                    {
                        parentName = item.Name;

                        result.Items.Add(item);
                    }
                    else if (menuItemType == MenuItemType.Separator)
                    {
                        result.Items.Add(CreateSeparator(item));
                    }

                    itemNr++;

                    // Example: children push "A", a separator, pull-down "B" give Item1 "A", Item2
                    // "" and Item3 "B".
                    result.Item1 = itemNr == 1 ? parentName : result.Item1;
                    result.Item2 = itemNr == 2 ? parentName : result.Item2;
                    result.Item3 = itemNr == 3 ? parentName : result.Item3;

                    if (menuItemType == MenuItemType.Pull)
                    {
                        // The split flag is read from the source item, because GetPullDownItem
                        // does not copy IsSplitButton onto the rebuilt one.
                        result.IsSplitItem1 = itemNr == 1 ? (item as PulldownMenuItem).IsSplitButton : result.IsSplitItem1;
                        result.IsSplitItem2 = itemNr == 2 ? (item as PulldownMenuItem).IsSplitButton : result.IsSplitItem2;
                        result.IsSplitItem3 = itemNr == 3 ? (item as PulldownMenuItem).IsSplitButton : result.IsSplitItem3;
                    }

                    // Cleared after each pass so a separator or other child does not inherit the
                    // previous child's name.
                    parentName = string.Empty;
                }
            }

            // Unless the flag is true (null counts as false), every kept child loses its large
            // image; push children are the caller's own instances, so theirs are cleared too.
            if (result.UseMenuItemLargeImage != true)
            {
                foreach (var item in result.Items)
                {
                    item.LargeImage = null;
                }
            }

            return result;
        }
      
        /// <summary>
        /// Returns null for a blank name. Images given on the source win; otherwise they come from
        /// the builder under the name plus "16" or "32". An explicit title is kept, else GetTitle
        /// resolves one.
        /// </summary>
        public IMenuItem GetPullDownItem(IMenuItem menuItem)
        {
            var pdItem = menuItem as PulldownMenuItem;

            if (string.IsNullOrEmpty(pdItem.Name))
                return null;

            var result = new PulldownMenuItem();

            result.Items = new List<IMenuItem>();

            result.UseSmallImagesForChildItems = pdItem.UseSmallImagesForChildItems;
            result.Name = pdItem.Name;
            result.SmallImage = pdItem.SmallImage != null ? pdItem.SmallImage :
                                    _menuBuilder.GetLocalizedBitmap(result.Name + "16");
            result.LargeImage = pdItem.LargeImage != null ? pdItem.LargeImage :
                                    _menuBuilder.GetLocalizedBitmap(result.Name + "32");

            if (!string.IsNullOrEmpty(pdItem.Title))
            {
                result.Title = pdItem.Title;
            }
            else if (!string.IsNullOrEmpty(pdItem.Name))
            {
                result.Title = GetTitle(result.Name);
            }
            else
            {
                result.Title = ".";
            }

            result.ToolTip = GetTooltip(result, pdItem);
            result.LongDescription = GetLongDescription(result, pdItem);

            if (pdItem.Items != null)
            {
                foreach (var item in pdItem.Items)
                {
                    // Sets Parent on the caller's own children, including ones dropped below; it
                    // must happen before CreateSeparator, which copies Parent into the rebuilt
                    // separator.
                    item.Parent = pdItem.Name;

                    var menuItemType = _menuBuilder.GetMenuItemType(item);

                    if (menuItemType == MenuItemType.Push)
                    {
                        // With the flag true, a push child's large image is overwritten with its
                        // small one in place, so both image slots hold the small image.
                        if (result.UseSmallImagesForChildItems == true)
                        {
                            item.LargeImage = item.SmallImage;
                        }

                        result.Items.Add(item);
                    }
                    else if (menuItemType == MenuItemType.Separator)
                    {
                        result.Items.Add(CreateSeparator(item));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when neither a name nor a class type is given. A non-empty name makes
        /// isItemNameEnteredManualy true, and then the class type name is a second lookup key.
        /// Example: name "Export" with class ExportCommand tries "Export16" first and, if the
        /// builder returns null, "ExportCommand16".
        /// </summary>
        private IMenuItem GetPushItem(IMenuItem menuItem)
        {
            var pushMenuItem = menuItem as PushMenuItem;

            var isItemNameEnteredManualy = !string.IsNullOrEmpty(pushMenuItem.Name);

            if (string.IsNullOrEmpty(pushMenuItem.Name) && pushMenuItem.ClassType == null)
                return null;

            var result = new PushMenuItem();

            result.Name = string.IsNullOrEmpty(pushMenuItem.Name) ? pushMenuItem.ClassType.Name : pushMenuItem.Name;
            result.Title = string.IsNullOrEmpty(pushMenuItem.Title) ? pushMenuItem.Title : pushMenuItem.Title;
            result.SmallImage = pushMenuItem.SmallImage != null ? pushMenuItem.SmallImage :
                                    _menuBuilder.GetLocalizedBitmap(result.Name + "16");
            result.LargeImage = pushMenuItem.LargeImage != null ? pushMenuItem.LargeImage :
                                    _menuBuilder.GetLocalizedBitmap(result.Name + "32");

            if (isItemNameEnteredManualy && result.SmallImage == null && pushMenuItem.ClassType != null)
            {
                var name = pushMenuItem.ClassType.Name;

                result.SmallImage = _menuBuilder.GetLocalizedBitmap(name + "16");
            }

            if (isItemNameEnteredManualy && result.LargeImage == null && pushMenuItem.ClassType != null)
            {
                var name = pushMenuItem.ClassType.Name;

                result.LargeImage = _menuBuilder.GetLocalizedBitmap(name + "32");
            }

            result.ToolTip = GetTooltip(result, isItemNameEnteredManualy, pushMenuItem);
            result.LongDescription = GetLongDescription(result, isItemNameEnteredManualy, pushMenuItem);

            // An explicit title is kept; otherwise GetTitle looks up the name.
            result.Title = string.IsNullOrEmpty(pushMenuItem.Title) ? GetTitle(result.Name) : pushMenuItem.Title;

            // A title containing '$', even an explicit one, is replaced by the class type name's
            // string when the name was given by hand.
            if (result.Title.Contains('$') && isItemNameEnteredManualy && pushMenuItem.ClassType != null)
            {
                var name = pushMenuItem.ClassType.Name;

                result.Title = _menuBuilder.GetLocalizedString(name);
            }

            // An explicit class name wins, then the type's full name, then the fixed text
            // "NoCommandAssigned".
            if (!string.IsNullOrEmpty(pushMenuItem.ClassName))
            {
                result.ClassName = pushMenuItem.ClassName;
            }
            else if (pushMenuItem.ClassType != null)
            {
                result.ClassName = pushMenuItem.ClassType.FullName;
            }
            else
            {
                result.ClassName = "NoCommandAssigned";
            }

            return result;
        }

        /// <summary>
        /// Looks up the name plus "Tooltip"; on a '$' miss it retries with the class type name when
        /// the name was given by hand. If the text still holds '$', an empty string is returned.
        /// </summary>
        private string GetTooltip(PushMenuItem result, bool isItemNameEnteredManualy, PushMenuItem pushMenuItem)
        {
            var tooltip = _menuBuilder.GetLocalizedString(result.Name + "Tooltip");

            if (tooltip.Contains('$') && isItemNameEnteredManualy && pushMenuItem.ClassType != null)
            {
                var name = pushMenuItem.ClassType.Name;

                tooltip = _menuBuilder.GetLocalizedString(name + "Tooltip");
            }

            if (tooltip.Contains('$'))
            {
                tooltip = string.Empty;
            }

            return tooltip;
        }

        /// <summary>
        /// Same steps as the push tooltip, using the "TooltipLong" key suffix.
        /// </summary>
        private string GetLongDescription(PushMenuItem result, bool isItemNameEnteredManualy, PushMenuItem pushMenuItem)
        {
            var tooltip = _menuBuilder.GetLocalizedString(result.Name + "TooltipLong");

            if (tooltip.Contains('$') && isItemNameEnteredManualy && pushMenuItem.ClassType != null)
            {
                var name = pushMenuItem.ClassType.Name;

                tooltip = _menuBuilder.GetLocalizedString(name + "TooltipLong");
            }

            if (tooltip.Contains('$'))
            {
                tooltip = string.Empty;
            }

            return tooltip;
        }

        /// <summary>
        /// Pull-downs have no class type to retry with, so a '$' miss goes straight to an empty
        /// string.
        /// </summary>
        private string GetTooltip(PulldownMenuItem result, PulldownMenuItem pushMenuItem)
        {
            var tooltip = _menuBuilder.GetLocalizedString(result.Name + "Tooltip");

            if (tooltip.Contains('$'))
            {
                tooltip = string.Empty;
            }

            return tooltip;
        }

        private string GetLongDescription(PulldownMenuItem result, PulldownMenuItem pushMenuItem)
        {
            var tooltip = _menuBuilder.GetLocalizedString(result.Name + "TooltipLong");

            if (tooltip.Contains('$'))
            {
                tooltip = string.Empty;
            }

            return tooltip;
        }     

        /// <summary>
        /// Tries the name plus "Ribbon", then the bare name; unlike tooltips, the second result is
        /// returned even if it still contains '$'.
        /// </summary>
        private string GetTitle(string name)
        {
            var title = _menuBuilder.GetLocalizedString(name + "Ribbon");

            if (title.Contains('$'))
            {
                title = _menuBuilder.GetLocalizedString(name);
            }

            return title;
        }
    }
}
