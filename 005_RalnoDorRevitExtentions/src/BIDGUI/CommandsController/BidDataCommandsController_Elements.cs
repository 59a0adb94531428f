/*
 * Provides the element-related command set for a bid-data grid control, adding to what the base
 * controller supplies. Each command name is registered with a handler on BidData. The same names
 * are turned into context-menu items, some grouped under parent items with drop-downs, and those
 * items are mirrored into menu-strip items. HideCommands shows or hides commands by the category
 * ids held in BidData.BidDataHolder. On every grid selection change all commands are disabled,
 * then re-enabled rule by rule from the selected cells, the selected columns and the elements
 * stored in the selected rows. The ExecuteCommand flag suspends that recalculation while columns
 * are being selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using RalnoDor.Revit.Extentions.BIDGUI.UserControls;
using RalnoDor.ElementExtentions;
using RalnoDor.ElementUtils;
using RalnoDor.GlobalConstants;
using RalnoDor.Revit.Extentions.BIDGUI.CommandManager;
using RalnoDor.Revit.UnitUtilities;
using RalnoDor.Utilities;
using ElementId = Autodesk.Revit.DB.ElementId;

namespace RalnoDor.Revit.Extentions.BIDGUI.CommandsController
{
    /// <summary>
    /// Keeps three kinds of shared state from the base: _commandManager for handlers,
    /// _contextMenuItems keyed by item Name, and _menuStripItems keyed by item Tag. The two
    /// menu-building overrides call the base first, so the base entries already exist when these
    /// are added.
    /// </summary>
    public class BidDataCommandsController_Elements : BidDataCommandsController
    {
        public BidDataCommandsController_Elements()
        {
        }

        /// <summary>
        /// Passes the grid control to the base. AddCommandsToCommandManager reads handlers from
        /// BidData, so that property must be set before it runs.
        /// </summary>
        public BidDataCommandsController_Elements(UcBidData bidData) : base(bidData)
        {
        }

        /// <summary>Defines parameters needed for executing command from shortcuts (<see cref="CommandManager.Commands"/>) and adds them to <see cref="BidDataCommandsController._commandManager"/></summary>
        public override void AddCommandsToCommandManager()
        {
            // The base registration runs first, so its commands are already in the list when these
            // element commands are appended.
            base.AddCommandsToCommandManager();
            // Each Command pairs a name constant with a handler on BidData. The third argument is
            // null for every command registered here. The same constant is used later as the key
            // for EnableCommand, SetVisibleCommand and the menu items.
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopy, BidData.menuItemCopy_Click,null));

            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemPaste, BidData.menuItemPaste_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopyValue, BidData.menuItemCopyValue_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopyValueFromHost, BidData.menuItemCopyValueFromHost_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopyValueFromRoom, BidData.menuItemCopyValueFromRoom_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopyValueFromSpace, BidData.menuItemCopyValueFromSpace_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemChangeValue, BidData.menuItemChangeValue_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemShowRoomDataLessWall, BidData.menuItemShowRoomDataLessWall_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemShowRoomsDataByCeilingHeight, BidData.menuItemShowRoomsDataByCeilingHeight_Click,null));
            // The room-data parent has only EmptyCommandHandler. Its real actions are the two
            // room-data entries registered just above, which become its drop-down children.
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemShowRoomData, EmptyCommandHandler, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateValue, BidData.menuItemCalculateValue_Click_WithFormulasPersistance,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemFilterSelectedElemnts, BidData.menuItemFilterSelectedEleemnts_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSortMark, BidData.menuItemSortMark_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetZone, BidData.menuItemSetZone_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCreateSharedParameters, BidData.menuItemCreateSharedParameters_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemShowGeneralParameterCreationForm, BidData.menuItemShowGeneralParameterCreationForm_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCreateSchedule, BidData.menuItemCreateSchedule_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemDrawAreaBoundaries, BidData.menuItemDrawAreaBoundaries_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateOrientationConf, BidData.menuItemCalculateOrientationConf_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceNestedType, BidData.menuItemReplaceNestedType_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemRenameTypeNameByConfiguration, BidData.menuItemRenameTypeNameByConfiguration_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemChangeType, BidData.menuItemChangeType_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceType, BidData.menuItemReplaceType_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceElementWithMapping, BidData.menuItemReplaceElementWithMapping_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceWindow, BidData.menuItemReplaceWindow_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceDoor, BidData.menuItemReplaceDoor_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemWriteHandFlipOrientation, BidData.menuItemWriteHandFlipOrientation_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateOrientation, BidData.menuItemCalculateOrientation_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetSwingDirection, BidData.menuItemSetSwingDirection_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCopyHostElementMark, BidData.menuItemCopyHostElementMark_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateAreas, BidData.menuItemCalculateAreas_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetFramingLocationMarkStart, BidData.menuItemSetFramingLocationMarkStart_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetFramingLocationMarkLocation, BidData.menuItemSetFramingLocationMark_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetFramingLocationMarkEnd, BidData.menuItemSetFramingLocationMarkEnd_Click,null));
            // This framing-mark parent also gets EmptyCommandHandler, because the start, location
            // and end entries registered above hold the actions.
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemSetFramingLocationMark, EmptyCommandHandler,null));
            // The key is menuItemReplaceCurtainWallWithWindow, even though the handler name is
            // shorter. Enabling and hiding use this key, not the handler name.
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemReplaceCurtainWallWithWindow, BidData.menuItemReplaceCurtainWall_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsProjectTop, BidData.menuItemCalculateElevationsProjectTop_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsProjectBottom, BidData.menuItemCalculateElevationsProjectBottom_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsSharedTop, BidData.menuItemCalculateElevationsSharedTop_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsSharedBottom, BidData.menuItemCalculateElevationsSharedBottom_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsLevelTop, BidData.menuItemCalculateElevationsLevelTop_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateElevationsLevelBottom, BidData.menuItemCalculateElevationsLevelBottom_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesSharedByStartPoint, BidData.menuItemCalculateCoordinatesSharedByStartPoint_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesSharedByMiddlePoint, BidData.menuItemCalculateCoordinatesSharedByMiddlePoint_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesSharedByEndPoint, BidData.menuItemCalculateCoordinatesSharedByEndPoint_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesProjectByStartPoint, BidData.menuItemCalculateCoordinatesProjectByStartPoint_Click, null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesProjectByMiddlePoint, BidData.menuItemCalculateCoordinatesProjectByMiddlePoint_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemCalculateCoordinatesProjectByEndPoint, BidData.menuItemCalculateCoordinatesProjectByEndPoint_Click,null));
            _commandManager.Commands.Add(new CommandManager.Command(GlobalConstants.menuItemWriteCurrentDate, BidData.menuItemWriteCurrentDate_Click, null));
        }

        /// <summary>Creates items for context menu</summary>
        public override void CreateContextMenuItems()
        {
            // Base items are created first. Items are keyed by Name in a Dictionary, so a name
            // repeated between base and derived items makes Dictionary.Add throw
            // ArgumentException.
            base.CreateContextMenuItems();
            var tsmiCopy = CreateToolStripMenuItem(GlobalConstants.menuItemCopy, GlobalConstants.menuItemCopy);
            // Copy and Paste are the only items here that get shortcut keys: Ctrl+C and Ctrl+V.
            tsmiCopy.ShortcutKeys =  Keys.C | Keys.Control;
            _contextMenuItems.Add(tsmiCopy.Name, tsmiCopy);

            var tsmiPaste = CreateToolStripMenuItem(GlobalConstants.menuItemPaste, GlobalConstants.menuItemPaste);
            tsmiPaste.ShortcutKeys = Keys.V | Keys.Control;
            _contextMenuItems.Add(tsmiPaste.Name, tsmiPaste);

            var tsmiCopyValue = CreateToolStripMenuItem(GlobalConstants.menuItemCopyValue, GlobalConstants.menuItemCopyValue);
            _contextMenuItems.Add(tsmiCopyValue.Name, tsmiCopyValue);
            var tsmiCopyValueFromHost = CreateToolStripMenuItem(GlobalConstants.menuItemCopyValueFromHost, GlobalConstants.menuItemCopyValueFromHost);
            _contextMenuItems.Add(tsmiCopyValueFromHost.Name, tsmiCopyValueFromHost);
            var tsmiCopyValueFromRoom = CreateToolStripMenuItem(GlobalConstants.menuItemCopyValueFromRoom, GlobalConstants.menuItemCopyValueFromRoom);
            _contextMenuItems.Add(tsmiCopyValueFromRoom.Name, tsmiCopyValueFromRoom);
            var tsmiCopyValueFromSpace = CreateToolStripMenuItem(GlobalConstants.menuItemCopyValueFromSpace, GlobalConstants.menuItemCopyValueFromSpace);
            _contextMenuItems.Add(tsmiCopyValueFromSpace.Name, tsmiCopyValueFromSpace);
            var tsmiCalculateValue = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateValue, GlobalConstants.menuItemCalculateValue);
            _contextMenuItems.Add(tsmiCalculateValue.Name, tsmiCalculateValue);

            // A few items pass a third string to CreateToolStripMenuItem that differs from the
            // constant. The others pass the constant only twice.
            var tsmiCreateSharedParameters = CreateToolStripMenuItem(GlobalConstants.menuItemCreateSharedParameters, GlobalConstants.menuItemCreateSharedParameters, "globalCaptionCreateNewSharedParameter");
            _contextMenuItems.Add(tsmiCreateSharedParameters.Name, tsmiCreateSharedParameters);
            var tsmiCreateSchedule = CreateToolStripMenuItem(GlobalConstants.menuItemCreateSchedule, GlobalConstants.menuItemCreateSchedule, "menuItemCreateUpdateSchedule");
            _contextMenuItems.Add(tsmiCreateSchedule.Name, tsmiCreateSchedule);
            var tsmiDrawAreaBoundaries = CreateToolStripMenuItem(GlobalConstants.menuItemDrawAreaBoundaries, GlobalConstants.menuItemDrawAreaBoundaries);
            _contextMenuItems.Add(tsmiDrawAreaBoundaries.Name, tsmiDrawAreaBoundaries);
            var tsmiCalculateOrientationConf = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateOrientationConf, GlobalConstants.menuItemCalculateOrientationConf);
            _contextMenuItems.Add(tsmiCalculateOrientationConf.Name, tsmiCalculateOrientationConf);
            var tsmiReplaceNestedType = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceNestedType, GlobalConstants.menuItemReplaceNestedType);
            _contextMenuItems.Add(tsmiReplaceNestedType.Name, tsmiReplaceNestedType);
            var tsmiFilterSelectedElemnts = CreateToolStripMenuItem(GlobalConstants.menuItemFilterSelectedElemnts, GlobalConstants.menuItemFilterSelectedElemnts, "menuItemShowSelectedElements");
            _contextMenuItems.Add(tsmiFilterSelectedElemnts.Name, tsmiFilterSelectedElemnts);
            var tsmiRenameTypeNameByConfiguration = CreateToolStripMenuItem(GlobalConstants.menuItemRenameTypeNameByConfiguration, GlobalConstants.menuItemRenameTypeNameByConfiguration);
            _contextMenuItems.Add(tsmiRenameTypeNameByConfiguration.Name, tsmiRenameTypeNameByConfiguration);
            var tsmiChangeType = CreateToolStripMenuItem(GlobalConstants.menuItemChangeType, GlobalConstants.menuItemChangeType);
            _contextMenuItems.Add(tsmiChangeType.Name, tsmiChangeType);
            var tsmiChangeElement = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceType, GlobalConstants.menuItemReplaceType, "menuItemReplaceElement");
            _contextMenuItems.Add(tsmiChangeElement.Name, tsmiChangeElement);
            var tsmiChangeElementWithMapping = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceElementWithMapping, GlobalConstants.menuItemReplaceElementWithMapping, "menuItemReplaceElementWithMapping");
            _contextMenuItems.Add(tsmiChangeElementWithMapping.Name, tsmiChangeElementWithMapping);
            var tsmiReplaceWindow = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceWindow, GlobalConstants.menuItemReplaceWindow);
            _contextMenuItems.Add(tsmiReplaceWindow.Name, tsmiReplaceWindow);
            var tsmiReplaceDoor = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceDoor, GlobalConstants.menuItemReplaceDoor);
            _contextMenuItems.Add(tsmiReplaceDoor.Name, tsmiReplaceDoor);

            var tsmiWriteHandFlipOrientation = CreateToolStripMenuItem(GlobalConstants.menuItemWriteHandFlipOrientation, GlobalConstants.menuItemWriteHandFlipOrientation);
            _contextMenuItems.Add(tsmiWriteHandFlipOrientation.Name, tsmiWriteHandFlipOrientation);
            var tsmiCalculateOrientation = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateOrientation, GlobalConstants.menuItemCalculateOrientation);
            _contextMenuItems.Add(tsmiCalculateOrientation.Name, tsmiCalculateOrientation);
            var tsmiSetSwingDirection = CreateToolStripMenuItem(GlobalConstants.menuItemSetSwingDirection, GlobalConstants.menuItemSetSwingDirection);
            _contextMenuItems.Add(tsmiSetSwingDirection.Name, tsmiSetSwingDirection);
            var tsmiCopyHostElementMark = CreateToolStripMenuItem(GlobalConstants.menuItemCopyHostElementMark, GlobalConstants.menuItemCopyHostElementMark);
            _contextMenuItems.Add(tsmiCopyHostElementMark.Name, tsmiCopyHostElementMark);
            
            var tsmiCalculateAreas = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateAreas, GlobalConstants.menuItemCalculateAreas);
            _contextMenuItems.Add(tsmiCalculateAreas.Name, tsmiCalculateAreas);
            // Parent items with drop-downs are built by helpers. Only the parent goes into
            // _contextMenuItems; its children live in the parent's DropDownItems and are not keyed
            // in the dictionary.
            CreateShowRoomDataMenuItems();
            var tsmiSetZone = CreateToolStripMenuItem(GlobalConstants.menuItemSetZone, GlobalConstants.menuItemSetZone);
            _contextMenuItems.Add(tsmiSetZone.Name, tsmiSetZone);
            CreateSetFramingLocationMartMenuItems();
            
            var tsmiReplaceCurtainWallWithWindow = CreateToolStripMenuItem(GlobalConstants.menuItemReplaceCurtainWallWithWindow, GlobalConstants.menuItemReplaceCurtainWallWithWindow);
            _contextMenuItems.Add(tsmiReplaceCurtainWallWithWindow.Name, tsmiReplaceCurtainWallWithWindow);
            var tsmiSortMark = CreateToolStripMenuItem(GlobalConstants.menuItemSortMark, GlobalConstants.menuItemSortMark, "FormSortMark_TabPageSortMark");
            _contextMenuItems.Add(tsmiSortMark.Name, tsmiSortMark);
            CreateCalculateElevationsMenuItems();
            CreateCalculateCoordinatesMenuItems();
            // The write-date item passes the same constant in all three arguments.
            var tsmiWriteCurrentDate = CreateToolStripMenuItem(GlobalConstants.menuItemWriteCurrentDate, GlobalConstants.menuItemWriteCurrentDate, GlobalConstants.menuItemWriteCurrentDate);
            _contextMenuItems.Add(tsmiWriteCurrentDate.Name, tsmiWriteCurrentDate);


        }

        /// <summary>
        /// Builds the coordinates submenu. The six children are created first, then attached to the
        /// parent. Only the parent is stored in _contextMenuItems, under its Name.
        /// </summary>
        private void CreateCalculateCoordinatesMenuItems()
        {
            var tsmiSharedByStartPoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesSharedByStartPoint, GlobalConstants.menuItemCalculateCoordinatesSharedByStartPoint, "menuItemSharedByStartPoint");
            var tsmiSharedByMiddlePoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesSharedByMiddlePoint, GlobalConstants.menuItemCalculateCoordinatesSharedByMiddlePoint, "menuItemSharedByMiddlePoint");
            var tsmiSharedByEndPoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesSharedByEndPoint, GlobalConstants.menuItemCalculateCoordinatesSharedByEndPoint, "menuItemSharedByEndPoint");
            var tsmiProjectByStartPoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesProjectByStartPoint, GlobalConstants.menuItemCalculateCoordinatesProjectByStartPoint, "menuItemProjectByStartPoint");
            var tsmiProjectByMiddlePoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesProjectByMiddlePoint, GlobalConstants.menuItemCalculateCoordinatesProjectByMiddlePoint, "menuItemProjectByMiddlePoint");
            var tsmiProjectByEndPoint = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinatesProjectByEndPoint, GlobalConstants.menuItemCalculateCoordinatesProjectByEndPoint, "menuItemProjectByEndPoint");
            var tsmiCalculateCoords = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateCoordinates, GlobalConstants.menuItemCalculateCoordinates,"menuItemCalculateCoordinates");
            
            // The AddRange order sets the display order: the three shared-coordinate entries
            // first, then the three project-coordinate entries.
            tsmiCalculateCoords.DropDownItems.AddRange(new ToolStripItem[] {
                tsmiSharedByStartPoint,
                tsmiSharedByMiddlePoint,
                tsmiSharedByEndPoint,
                tsmiProjectByStartPoint,
                tsmiProjectByMiddlePoint,
                tsmiProjectByEndPoint});

            _contextMenuItems.Add(tsmiCalculateCoords.Name, tsmiCalculateCoords);
        }

        /// <summary>
        /// Builds the elevations submenu the same way: six children under one parent, and only the
        /// parent is stored in the dictionary.
        /// </summary>
        private void CreateCalculateElevationsMenuItems()
        {
            var tsmiProjectTop = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsProjectTop, GlobalConstants.menuItemCalculateElevationsProjectTop);
            var tsmiProjectBottom = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsProjectBottom, GlobalConstants.menuItemCalculateElevationsProjectBottom);
            var tsmiSharedTop = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsSharedTop, GlobalConstants.menuItemCalculateElevationsSharedTop);
            var tsmiSharedBottom = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsSharedBottom, GlobalConstants.menuItemCalculateElevationsSharedBottom);
            var tsmiLevelTop = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsLevelTop, GlobalConstants.menuItemCalculateElevationsLevelTop);
            var tsmiLevelBottom = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevationsLevelBottom, GlobalConstants.menuItemCalculateElevationsLevelBottom);
            var tsmiCalculateElevations = CreateToolStripMenuItem(GlobalConstants.menuItemCalculateElevations, GlobalConstants.menuItemCalculateElevations);
            // The display order here is shared, project, then level. This differs from the order
            // in which the items were created; the AddRange order is the one that counts.
            tsmiCalculateElevations.DropDownItems.AddRange(new ToolStripItem[]
            {
                tsmiSharedTop,
                tsmiSharedBottom,
                tsmiProjectTop,
                tsmiProjectBottom,
                tsmiLevelTop,
                tsmiLevelBottom
            });
            _contextMenuItems.Add(tsmiCalculateElevations.Name, tsmiCalculateElevations);
        }

        /// <summary>
        /// Builds the framing-mark submenu. The parent's command is EmptyCommandHandler, so
        /// clicking the parent itself does nothing; the start, location and end children carry the
        /// work.
        /// </summary>
        private void CreateSetFramingLocationMartMenuItems()
        {
            var tsmiSetFramingLocationMarkStart = CreateToolStripMenuItem(GlobalConstants.menuItemSetFramingLocationMarkStart, GlobalConstants.menuItemSetFramingLocationMarkStart);
            var tsmiSetFramingLocationMarkLocation = CreateToolStripMenuItem(GlobalConstants.menuItemSetFramingLocationMarkLocation, GlobalConstants.menuItemSetFramingLocationMarkLocation);
            var tsmiSetFramingLocationMarkEnd = CreateToolStripMenuItem(GlobalConstants.menuItemSetFramingLocationMarkEnd, GlobalConstants.menuItemSetFramingLocationMarkEnd);
            var tsmiSetFramingLocationMark = CreateToolStripMenuItem(GlobalConstants.menuItemSetFramingLocationMark, GlobalConstants.menuItemSetFramingLocationMark);
            tsmiSetFramingLocationMark.DropDownItems.AddRange(new ToolStripItem[]
            {
                tsmiSetFramingLocationMarkStart,
                tsmiSetFramingLocationMarkLocation,
                tsmiSetFramingLocationMarkEnd
            });
            _contextMenuItems.Add(tsmiSetFramingLocationMark.Name, tsmiSetFramingLocationMark);
        }

        /// <summary>
        /// Builds the room-data submenu with two children. The parent is keyed under
        /// menuItemShowRoomData, whose registered handler is EmptyCommandHandler.
        /// </summary>
        private void CreateShowRoomDataMenuItems()
        {
            var tsmiShowRoomDataLessWall = CreateToolStripMenuItem(GlobalConstants.menuItemShowRoomDataLessWall, GlobalConstants.menuItemShowRoomDataLessWall);
            var tsmiShowRoomsDataByCeilingHeight = CreateToolStripMenuItem(GlobalConstants.menuItemShowRoomsDataByCeilingHeight, GlobalConstants.menuItemShowRoomsDataByCeilingHeight);
            var tsmiShowRoomData = CreateToolStripMenuItem(GlobalConstants.menuItemShowRoomData, GlobalConstants.menuItemShowRoomData, "menuItemShowRoomsData");
            
            tsmiShowRoomData.DropDownItems.AddRange(new ToolStripItem[] { tsmiShowRoomDataLessWall, tsmiShowRoomsDataByCeilingHeight });
            _contextMenuItems.Add(tsmiShowRoomData.Name, tsmiShowRoomData);

        }


        /// <summary>For each item from context menu item dictionary creates for item copy - tool strip menu item.
        /// Copy has not event handler of context menu item, but copies it`s other data. Those copies are added to <see cref="BidDataCommandsController._menuStripItems"/> if <see cref="BidDataCommandsController._contextMenuItems"/>&lt;ToolStripItem&gt; items<see cref="Dictionary{TKey,TValue}.Count"/> &gt; 0</summary>
        public override void CreateMenuStripItemsFromContexMenuItems()
        {
            // Base menu-strip items are created first. A null or empty _contextMenuItems skips the
            // copy, leaving only the base output.
            base.CreateMenuStripItemsFromContexMenuItems();
            if (_contextMenuItems != null && _contextMenuItems.Count>0)
            {
                CreateMenuStripItemsFromContextMenuItems(_contextMenuItems);
            }
        }

        /// <summary>For each item from context menu item dictionary creates for item copy - tool strip menu item.
        /// Copy has not event handler of context menu item, but copies it`s other data. Those copies are added to <see cref="BidDataCommandsController._menuStripItems"/> if <see cref="BidDataCommandsController._contextMenuItems"/>&lt;ToolStripItem&gt; items<see cref="Dictionary{TKey,TValue}.Count"/> &gt; 0</summary>
        /// <param name="items">Items for context menu</param>
        public override void CreateMenuStripItemsFromContextMenuItems(Dictionary<string, ToolStripItem> items)
        {
            // Only ToolStripMenuItem entries are copied; any other ToolStripItem kind in the
            // dictionary is skipped. The second argument is true when the item has drop-down
            // children, so the helper can reproduce the submenu.
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.Value is ToolStripMenuItem toolStripMenuItem)
                    {
                        var msi = CreatMenuStripItemFromToolStripItem(toolStripMenuItem,
                            toolStripMenuItem.DropDownItems != null && toolStripMenuItem.DropDownItems.Count > 0);

                        // The menu-strip key is the copy's Tag text, not its Name.
                        // CreatMenuStripItemFromToolStripItem must therefore return an item with a
                        // non-null Tag, or ToString throws.
                        _menuStripItems.Add(msi.Tag.ToString(), msi);
                    }
                }
            }
        }

        ///<inheritdoc cref="BidDataCommandsController.HideCommands"/>
        public override void HideCommands()
        {
            // The whole method sits in a try with an empty catch. Any failure stops the remaining
            // visibility updates silently, leaving some commands updated and others not.
            try
            {
                // With a null or empty category list nothing is touched, and every command keeps
                // its previous visibility.
                if (BidData.BidDataHolder.CategoriesId != null && BidData.BidDataHolder.CategoriesId.Count > 0)
                {
                    if (menuStrip != null && menuStrip.Items != null && menuStrip.Items.Count > 0)
                    {
                        // Separators are unhidden first. Commands are then hidden as needed, and
                        // the final cleanup decides again which separators are redundant.
                        GuiControlUtils.UnhideSeparators(menuStrip.Items);
                    }

                    List<int> cIds = BidData.BidDataHolder.CategoriesId;

                    // Each command is visible only if the category list contains the given id,
                    // compared as a plain int. Example: the list {-2000023} shows ReplaceDoor,
                    // CalculateAreas, SetSwingDirection, CalculateOrientation and
                    // CalculateOrientationConf, and hides SetZone, ShowRoomData,
                    // DrawAreaBoundaries, ReplaceCurtainWallWithWindow, ReplaceWindow and
                    // SetFramingLocationMark.
                    SetVisibleCommand(GlobalConstants.menuItemSetZone,
                        cIds.Contains(-2003600));
                    SetVisibleCommand(GlobalConstants.menuItemShowRoomData,
                        cIds.Contains(-2000160));
                    SetVisibleCommand(GlobalConstants.menuItemDrawAreaBoundaries,
                        cIds.Contains(-2000051));
                    SetVisibleCommand(GlobalConstants.menuItemReplaceCurtainWallWithWindow,
                        cIds.Contains(-2000011));
                    SetVisibleCommand(GlobalConstants.menuItemReplaceDoor,
                        cIds.Contains(-2000023));
                    SetVisibleCommand(GlobalConstants.menuItemReplaceWindow,
                        cIds.Contains(-2000014));
                    // Commands tied to several ids are visible when any one of them is present in
                    // the list.
                    SetVisibleCommand(GlobalConstants.menuItemSetFramingLocationMark,
                        (cIds.Contains(-2001320)
                         || cIds.Contains(-2000011)));
                    SetVisibleCommand(GlobalConstants.menuItemCalculateAreas,
                        (cIds.Contains(-2000023)
                         || cIds.Contains(-2000151)
                         || cIds.Contains(-2000014)));
                    SetVisibleCommand(GlobalConstants.menuItemSetSwingDirection,
                        (cIds.Contains(-2000014)
                         || cIds.Contains(-2000023)));
                    SetVisibleCommand(GlobalConstants.menuItemCalculateOrientation,
                        (cIds.Contains(-2000023)
                         || cIds.Contains(-2000011)
                         || cIds.Contains(-2000014)));
                    SetVisibleCommand(GlobalConstants.menuItemCalculateOrientationConf,
                        (cIds.Contains(-2000023)
                         || cIds.Contains(-2000011)
                         || cIds.Contains(-2000014)));

                    if (menuStrip != null && menuStrip.Items != null && menuStrip.Items.Count > 0)
                    {
                        // Runs after the visibility changes, so separators left adjacent or
                        // dangling by the hidden commands can be removed.
                        GuiControlUtils.ClearOutMenuStripFromRedundantToolStripSeparators(menuStrip.Items);
                    }
                }
            }
            catch
            {
            }
        }

        /// <inheritdoc />
        public override void bidData_BeforeSelectColumns(object sender, EventArgs e)
        {
            // Clears the flag that dataGridView_SelectionChanged checks, so the many selection
            // changes fired during column selection do not each recompute command states.
            ExecuteCommand = false;
        }
        /// <inheritdoc />
        public override void bidData_AfterSelectColumns(object sender, EventArgs e)
        {
            // Restores the flag, then replays the selection handler once with null event args so
            // the command states match the final selection. The handler never reads e.
            ExecuteCommand = true;
            if (BidData != null && BidData.dataGridView != null)
            {
                dataGridView_SelectionChanged(BidData.dataGridView, null);
            }
        }
        /// <inheritdoc />
        public override void dataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // Without the flag or without any registered commands, the handler returns and every
            // command keeps its current state.
            if (ExecuteCommand 
                && _commandManager != null && _commandManager.Commands!=null
                && _commandManager.Commands.Commands != null && _commandManager.Commands.Commands.Count > 0)
            {
                if(sender is DataGridView dataGridView)
                {
                    // Resets every command to disabled. Each later call in this handler and its
                    // helpers only turns commands on, so a command stays off unless some rule
                    // enables it.
                    EnableAllCommands(false);

                    // Unhide is offered only when the element view control exists and currently
                    // holds hidden elements.
                    if (BidData._elementViewControl != null && BidData._elementViewControl.HiddenElements.Count > 0)
                    {
                        EnableCommand(GlobalConstants.menuItemUnhideHiddenElements, true);
                    }

                    // These three commands are enabled for any selection, including an empty one.
                    EnableCommand(GlobalConstants.menuItemRemoveFilter, true);
                    EnableCommand(GlobalConstants.menuItemCreateSchedule, true);
                    EnableCommand(GlobalConstants.menuItemShowGeneralParameterCreationForm, true);

                    // Sorting, distinct values, clipboard copy and filter-by-data need at least
                    // one selected cell.
                    if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0)
                    {
                        EnableCommand(GlobalConstants.menuItemSort, true);
                        EnableCommand(GlobalConstants.menuItemDistinctValues, true);
                        EnableCommand(GlobalConstants.menuItemCopyToClipboard, true);
                        EnableCommand(GlobalConstants.menuItemFilterBySelectedData, true);
                        // Paste needs exactly one selected cell; two or more leave it disabled.
                        if (dataGridView.SelectedCells.Count == 1)
                        {
                            EnableCommand(GlobalConstants.menuItemPaste, true);
                        }
                    }
                    var selectedColumns = DgvUtils.GetSelectedColumns(dataGridView);
                    // The all-writable flag comes from DgvUtils.AllCellsNotReadOnly over the grid.
                    // It is reused by the change-value rule below.
                    bool noReadOnlyCells = DgvUtils.AllCellsNotReadOnly(dataGridView);
                    // Copy and select-column need the selection to span exactly one column.
                    // Calculate-value and write-date additionally need that column and all checked
                    // cells to be writable.
                    if (selectedColumns.Count == 1)
                    {
                        EnableCommand(GlobalConstants.menuItemCopy, true);
                        EnableCommand(GlobalConstants.menuItemSelectColumn, true);

                        if (noReadOnlyCells
                         && !selectedColumns[0].ReadOnly)
                        {
                            EnableCommand(GlobalConstants.menuItemCalculateValue, true);
                            EnableCommand(GlobalConstants.menuItemWriteCurrentDate, true);
                        }
                    }
                    
                    // Rows are gathered from the selected cells, so a row with only one selected
                    // cell still counts as selected for the element rules.
                    var selectedRows = DgvUtils.GetSelectedRowsByCells(dataGridView);
                    // The change-value rule runs before the element rules. Both only enable
                    // commands, so their order does not undo either result.
                    DefineStateForChangeValue(noReadOnlyCells, selectedColumns, selectedRows);
                    EnableCommandsWhichRequireElementFromActiveDocument(selectedRows, selectedColumns);
                }
            }
        }
        /// <summary>Enables <see cref="GlobalConstants.menuItemChangeValue"/> command<br/>
        /// if:<br/>
        /// <see cref="List{T}.Count"/> of <paramref name="columns"/> = 1 &amp;&amp; <paramref name="noReadOnlyCells"/> == true &amp;&amp; <see cref="DataGridViewColumn.ReadOnly"/> == false</summary>
        /// <param name="noReadOnlyCells">True if all cells from <see cref="List{T}"/>&lt;<see cref="DataGridViewRow"/>>&lt;<paramref name="selectedRows"/>> are not ReadOnly</param>
        /// <param name="columns">List of selected <see cref="DataGridViewColumn"/></param>
        /// <param name="selectedRows">List of selected <see cref="DataGridViewRow"/></param>
        public virtual void DefineStateForChangeValue(bool noReadOnlyCells, List<DataGridViewColumn> columns, List<DataGridViewRow> selectedRows)
        {
            // Any exception, such as a null columns list, is swallowed, and ChangeValue stays
            // disabled.
            try
            {
                // ChangeValue needs exactly one selected column that is not read-only, plus
                // noReadOnlyCells. Example: selecting cells across two columns gives Count 2, so
                // the command stays disabled.
                if (columns.Count == 1 & noReadOnlyCells
                    && !columns[0].ReadOnly
                    )
                {
                    EnableCommand(GlobalConstants.menuItemChangeValue, true);                    
                }
            }
            catch 
            {
            }
        }
        /// <summary>Defines state of commands which require for performing elements from the active document,
        /// based on the elements stored in the "AGAElementHid" cells of <paramref name="selectedRows"/> and on <paramref name="selectedColumns"/>.</summary>
        /// <param name="selectedRows"></param>
        /// <param name="selectedColumns"></param>
        protected virtual void EnableCommandsWhichRequireElementFromActiveDocument(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            // Flags that must hold for every row start true and are cleared by any failing row.
            // The copy-from flags start false and are set by the first row that qualifies.
            bool hostIsNotNull = true;
            bool correctDoc = true;
            bool copyHostValueFromHost = false;
            bool copyHostValueFromRoom = false;
            bool copyHostValueFromSpace = false;

            // Each counter counts rows that pass one test. After the loop, a counter is compared
            // with selectedRows.Count, which enables a command only when every selected row
            // passed.
            int countOfElementsBelongingToCategoryDoorOrWindow = 0;
            int countOfElementswhichHasOrientation = 0;
            int countOfWallsDoorsWind = 0;
            int countOfElementSwingable = 0;
            int countOfDoors = 0;
            int countOfRoomElements = 0;
            int countOfAreaElements = 0;
            int countOfElementsWithAreaCalculation = 0;
            int countOfWindsAndFraming = 0;
            int countOfWinds = 0;
            int countOfCurtainWallPanel = 0;

            bool correctTypes = true;
            // famId uses -1 to mean no family has been recorded yet. The first FamilyInstance then
            // sets it.
            int famId = -1;
            int countOFelemntsWithFamId = 0;
            int countOfelementsWithAssignableType = 0;
            int countOfElementElevationFacade = 0;

            // CatId starts at -1, which equals ElementId.InvalidElementId.IntegerValue in Revit.
            // The comparison below uses that value to mean no category has been recorded yet.
            int CatId = -1;
            int elementsWithTheSameCatId = 0;
            bool theSameCategory = true;

            bool canFindTypeNames = false;
            int countOfelementsWithTypeName = 0;
            bool elementInGroup = false;

            foreach (DataGridViewRow dgvr in selectedRows)
            {
                ElementInfoCS elInfo = null;
                // Rows from a grid without the AGAElementHid column, or whose cell holds something
                // other than ElementInfoCS, yield a null elInfo.
                if (dgvr.DataGridView.Columns.Contains("AGAElementHid"))
                {
                    elInfo = dgvr.Cells["AGAElementHid"].Value as ElementInfoCS;
                }
               
                // A row with no element clears hostIsNotNull. The branch below also clears
                // correctDoc in the same case, so the two flags always fall together here.
                if (elInfo == null || elInfo.Element == null)
                {
                    hostIsNotNull = false;
                }

                if (elInfo != null && elInfo.Element != null)
                {
                    // An element whose document is not the active project document clears only
                    // correctDoc. Such rows keep the loop going.
                    if (!DocumentUtils.IsActiveUIDocument(BidData.DocumentHolder.CurrentProjectDocument, elInfo.Element.Document))
                    {
                        correctDoc = false;
                    }
                }
                else
                {
                    correctDoc = false;
                }

                // Because a missing element clears both flags at once, the loop stops at the first
                // row without an element. Every step below therefore sees non-null elInfo and
                // elInfo.Element.
                if (!hostIsNotNull && !correctDoc)
                {
                    break;
                }
                // A single row with a non-blank GroupID is enough to block DeleteRows for the
                // whole selection.
                if (!String.IsNullOrWhiteSpace(elInfo.GroupID))
                {
                    elementInGroup = true;
                }
                // Host data is fetched row by row only until one row reports a non-blank HostID.
                // After that, GetHostData is no longer called.
                if (!copyHostValueFromHost && elInfo.Element != null)
                {
                    ElementInfoCS elementsHostElementInfo = ElementInfoCS.GetHostData(elInfo.Element);
                    if (elementsHostElementInfo != null && !String.IsNullOrWhiteSpace(elementsHostElementInfo.HostID))
                    {
                        copyHostValueFromHost = true;
                    }
                }
                // The room and space flags need only one row with a room or space. Unlike the
                // counters, they do not require every row.
                if (!copyHostValueFromRoom && elInfo.Room != null)
                {
                    copyHostValueFromRoom = true;
                }
                if (!copyHostValueFromSpace && elInfo.Space != null)
                {
                    copyHostValueFromSpace = true;
                }

                #region Calculate counteres for enabling commands
                // Counts walls whose WallType.Kind is WallKind.Curtain. This counter is the one
                // the curtain-wall replacement rule compares with the row count.
                if (elInfo.Element != null && elInfo.Element is Wall)
                {
                    var wall = elInfo.Element as Wall;
                    if (wall != null && wall.WallType.Kind == WallKind.Curtain)
                    {
                        countOfCurtainWallPanel++;
                    }
                }
                // Elements without a category skip every counter below. They can therefore never
                // satisfy an every-row rule, and they also keep elementsWithTheSameCatId below the
                // row count.
                if (elInfo.Element != null && elInfo.Element.Category != null)
                {
                    // Tracks whether all rows share one category id. Example: ids A, A, B give a
                    // count of 2, and theSameCategory turns false at the third row. The check is
                    // then skipped for later rows.
                    if (theSameCategory)
                    {
                        // A category whose id is InvalidElementId ends the same-category tracking
                        // at once.
                        if (elInfo.Element.Category.Id !=
                            ElementId.InvalidElementId)
                        {
                            if (CatId == ElementId.InvalidElementId.IntegerValue)
                            {
                                CatId = elInfo.Element.Category.Id.IntegerValue;
                                elementsWithTheSameCatId++;
                            }
                            else if (elInfo.Element.Category.Id.IntegerValue != CatId)
                            {
                                theSameCategory = false;
                            }
                            else if (elInfo.Element.Category.Id.IntegerValue == CatId)
                            {
                                elementsWithTheSameCatId++;
                            }

                        }
                        else
                        {
                            theSameCategory = false;
                        }
                    }
                    
                    // Rows with category id -2001320 or -2000011 feed the framing-mark parent and
                    // its three children.
                    if (elInfo.Element.Category.Id.IntegerValue == -2001320 || elInfo.Element.Category.Id.IntegerValue == -2000011)
                    {
                        countOfElementsBelongingToCategoryDoorOrWindow++;
                    }

                    // Every FamilyInstance counts toward the write-hand-flip rule, whatever its
                    // category.
                    if (elInfo.Element is FamilyInstance)
                    {
                        countOfElementswhichHasOrientation++;

                        // Once a FamilyInstance cannot take a type, correctTypes turns false.
                        // Later instances are then neither type-checked nor family-counted, and
                        // the three type commands below are never enabled.
                        if (correctTypes)
                        {

                            var fi = elInfo.Element as FamilyInstance;
                            if (fi != null)
                            {

                                if (!fi.CanHaveTypeAssigned())
                                {
                                    correctTypes = false;
                                }

                                else
                                {
                                    countOfelementsWithAssignableType++;
                                }

                                // The first family seen is recorded. Instances of a different
                                // family are not counted, so countOFelemntsWithFamId reaches the
                                // row count only when every row is an instance of that one family.
                                if (famId == -1)
                                {
                                    famId = fi.Symbol.Family.Id.IntegerValue;
                                    countOFelemntsWithFamId++;
                                }
                                else if (famId == fi.Symbol.Family.Id.IntegerValue)
                                {
                                    countOFelemntsWithFamId++;
                                }
                            }
                        }
                    }
                    // CanHaveTypeAssigned is checked for any element, not only family instances.
                    // An exception just leaves the row uncounted instead of stopping the loop.
                    try
                    {
                        if (elInfo.Element.CanHaveTypeAssigned())
                        {
                            countOfelementsWithTypeName++;
                        }
                    }
                    catch
                    {
                    }
                    // Ids -2000014, -2000023 and -2000011 feed the two orientation commands. The
                    // -2000011 rows are also tallied in a separate counter.
                    if (elInfo.Element.Category.Id.IntegerValue == -2000014
                          || elInfo.Element.Category.Id.IntegerValue == -2000023
                          || elInfo.Element.Category.Id.IntegerValue == -2000011
                          )
                    {
                        countOfWallsDoorsWind++;
                        if (elInfo.Element.Category.Id.IntegerValue == -2000011)
                        {
                            countOfElementElevationFacade++;
                        }
                    }

                    // Ids -2000014 and -2000023 both count for swing direction. Each id also has
                    // its own counter for the single-category replace commands.
                    if (elInfo.Element.Category.Id.IntegerValue == -2000014 | elInfo.Element.Category.Id.IntegerValue == -2000023)
                    {
                        countOfElementSwingable++;
                        
                        if (elInfo.Element.Category.Id.IntegerValue == -2000023)
                        {
                            countOfDoors++;
                        }

                        if (elInfo.Element.Category.Id.IntegerValue == -2000014)
                        {
                            countOfWinds++;
                        }
                    }
                   

                    // Rows with category id -2003600 feed the SetZone rule.
                    if (elInfo.Element.Category.Id.IntegerValue == -2003600)
                    {
                        countOfRoomElements++;
                    }

                    // Rows with category id -2000160 feed all three room-data commands.
                    if (elInfo.Element.Category.Id.IntegerValue == -2000160)
                    {
                        countOfAreaElements++;
                    }

                    // Ids -2000014, -2000023 and -2000151 feed the CalculateAreas rule.
                    if (elInfo.Element.Category.Id.IntegerValue == -2000014 || elInfo.Element.Category.Id.IntegerValue == -2000023 ||
                        elInfo.Element.Category.Id.IntegerValue == -2000151)
                    {
                        countOfElementsWithAreaCalculation++;
                    }
                    // Rows with category id -2000051 feed the DrawAreaBoundaries rule, which also
                    // needs one shared category.
                    if (elInfo.Element.Category.Id.IntegerValue == -2000051)
                    {
                        countOfWindsAndFraming++;
                    }
                }
                // The type-name check runs only for a single selected column, and only until one
                // row succeeds. The parameter named like the column is looked up on the instance
                // or its type.
                if (selectedColumns != null && selectedColumns.Count == 1)
                {
                    if (!canFindTypeNames)
                    {
                        bool isSharedPar = false;
                        var parameter = ParameterUtilsAc.GetParameter_InstanceOrType(elInfo.Element, selectedColumns[0].Name, ref isSharedPar);
                        // One row whose parameter data type is a family-type id is enough to
                        // enable ReplaceNestedType.
                        if (parameter != null && MyUnit.IsFamilyTypeForgeId(parameter.Definition.GetDataType()))
                        {
                            canFindTypeNames = true;
                        }
                    }
                }

            }
                #endregion
            // The command is enabled only when the flag is true, because EnableAllCommands(false)
            // has already disabled everything.
            if (correctDoc)
            {
                EnableCommand(GlobalConstants.menuItemCreateSharedParameters, correctDoc);
            }

            if (hostIsNotNull)
            {
                EnableCommand(GlobalConstants.menuItemInsertElements, hostIsNotNull);
            }

            // The category must cover every row. Rows skipped by the break, or rows without a
            // category, leave the count short. An empty selection gives 0, so the category test
            // fails.
            if (theSameCategory)
            {
                if (elementsWithTheSameCatId != selectedRows.Count || elementsWithTheSameCatId==0)
                {
                    theSameCategory = false;
                }
            }

            if (theSameCategory && elementsWithTheSameCatId>0)
            {
                EnableCommand(GlobalConstants.menuItemCopyValue, true);
            }
            // Combined with one shared category, a single -2000051 row means every row has that
            // id.
            if (theSameCategory && countOfWindsAndFraming > 0)
            {
                EnableCommand(GlobalConstants.menuItemDrawAreaBoundaries, true);
            }

            // This block needs every row to hold an element from the active document. With an
            // empty selection both flags are still true, so the block is entered and its
            // unconditional commands are enabled, while every count-based rule stays off.
            if (correctDoc && hostIsNotNull)
            {
                
                EnableCommand(GlobalConstants.menuItemCopyValueFromHost, copyHostValueFromHost);
                EnableCommand(GlobalConstants.menuItemCopyValueFromRoom, copyHostValueFromRoom);
                EnableCommand(GlobalConstants.menuItemCopyValueFromSpace, copyHostValueFromSpace);
                // DeleteRows needs whole-row selection through SelectedRows, not just selected
                // cells, and no grouped element in the selection.
                if (!elementInGroup && BidData.dataGridView.SelectedRows != null && BidData.dataGridView.SelectedRows.Count > 0)
                {
                    EnableCommand(GlobalConstants.menuItemDeleteRows, true);
                }

                // View commands depend on the element view control existing, not on the selection.
                if (BidData._elementViewControl != null)
                {
                    EnableCommand(GlobalConstants.menuItemRefreshView, true);
                    EnableCommand(GlobalConstants.menuItemShowElementById, true);
                    EnableCommand(GlobalConstants.menuItemIsolateSelectedElementsInActiveView, true);
                }

                if (canFindTypeNames)
                {
                    EnableCommand(GlobalConstants.menuItemReplaceNestedType, true);
                }

                // The filter, coordinate and elevation commands and their submenu children need
                // only the conditions of the enclosing block.
                EnableCommand(GlobalConstants.menuItemFilterSelectedElemnts, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinates, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesSharedByStartPoint, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesSharedByMiddlePoint, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesSharedByEndPoint, true);

                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesProjectByStartPoint, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesProjectByMiddlePoint, true);
                EnableCommand(GlobalConstants.menuItemCalculateCoordinatesProjectByEndPoint, true);

                EnableCommand(GlobalConstants.menuItemCalculateElevations, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsProjectTop, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsProjectBottom, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsSharedTop, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsSharedBottom, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsLevelTop, true);
                EnableCommand(GlobalConstants.menuItemCalculateElevationsLevelBottom, true);

                // Every-row pattern: the counter must equal the row count and be non-zero.
                // Example: 4 selected rows, all with id -2001320 or -2000011, enable the parent
                // and its three children; 3 of 4 matching leave all four disabled.
                EnableCommand(GlobalConstants.menuItemSetFramingLocationMark,
                    countOfElementsBelongingToCategoryDoorOrWindow == selectedRows.Count && countOfElementsBelongingToCategoryDoorOrWindow != 0
                    );
                EnableCommand(GlobalConstants.menuItemSetFramingLocationMarkStart,
                    countOfElementsBelongingToCategoryDoorOrWindow == selectedRows.Count && countOfElementsBelongingToCategoryDoorOrWindow != 0
                );
                EnableCommand(GlobalConstants.menuItemSetFramingLocationMarkLocation,
                    countOfElementsBelongingToCategoryDoorOrWindow == selectedRows.Count && countOfElementsBelongingToCategoryDoorOrWindow != 0
                );
                EnableCommand(GlobalConstants.menuItemSetFramingLocationMarkEnd,
                    countOfElementsBelongingToCategoryDoorOrWindow == selectedRows.Count && countOfElementsBelongingToCategoryDoorOrWindow != 0
                );


                // RenameTypeNameByConfiguration needs every row's element to accept a type
                // assignment.
                EnableCommand(GlobalConstants.menuItemRenameTypeNameByConfiguration,
                    countOfelementsWithTypeName != 0 && countOfelementsWithTypeName == selectedRows.Count
                    );
                // The type commands are considered only if no FamilyInstance failed
                // CanHaveTypeAssigned.
                if (correctTypes)
                {
                    // ChangeType needs every row to be an instance of the same family. ReplaceType
                    // and the mapping variant instead need every row to accept a type assignment.
                    EnableCommand(GlobalConstants.menuItemChangeType,
                        countOFelemntsWithFamId == selectedRows.Count && countOFelemntsWithFamId != 0
                        );
                    EnableCommand(GlobalConstants.menuItemReplaceType,
                        countOfelementsWithAssignableType == selectedRows.Count && countOfelementsWithAssignableType != 0
                        );
                    EnableCommand(GlobalConstants.menuItemReplaceElementWithMapping,
                        countOfelementsWithAssignableType == selectedRows.Count && countOfelementsWithAssignableType != 0
                    );
                }

                // CalculateAreas needs every row to carry id -2000014, -2000023 or -2000151, and
                // mixing those ids is allowed here.
                EnableCommand(GlobalConstants.menuItemCalculateAreas,
                   countOfElementsWithAreaCalculation == selectedRows.Count && countOfElementsWithAreaCalculation != 0
                    );

                // Curtain-wall replacement needs every selected row to be a curtain wall.
                EnableCommand(GlobalConstants.menuItemReplaceCurtainWallWithWindow,
                    countOfCurtainWallPanel == selectedRows.Count && countOfCurtainWallPanel != 0);


                // These commands also need one shared category. Example: two rows with id -2000023
                // and one with -2000014 leave the swing counter at 3 of 3, yet none of them are
                // enabled because the categories differ.
                if (theSameCategory)
                {
                    EnableCommand(GlobalConstants.menuItemSortMark, true);
                    // CopyHostElementMark needs only one row with a host, plus one shared category
                    // across all rows.
                    EnableCommand(GlobalConstants.menuItemCopyHostElementMark, copyHostValueFromHost);
                    EnableCommand(GlobalConstants.menuItemSetSwingDirection,
                        countOfElementSwingable == selectedRows.Count && countOfElementSwingable != 0
                        );
                        
                    
                    EnableCommand(GlobalConstants.menuItemCalculateOrientation,
                        countOfWallsDoorsWind == selectedRows.Count && countOfWallsDoorsWind != 0
                        );
                    EnableCommand(GlobalConstants.menuItemCalculateOrientationConf,
                        countOfWallsDoorsWind == selectedRows.Count && countOfWallsDoorsWind != 0
                    );
                    // Write-hand-flip needs every row to be a FamilyInstance, in addition to the
                    // shared category.
                    EnableCommand(GlobalConstants.menuItemWriteHandFlipOrientation,
                        countOfElementswhichHasOrientation == selectedRows.Count && countOfElementswhichHasOrientation != 0
                        );
                    EnableCommand(GlobalConstants.menuItemSetZone,
                        countOfRoomElements == selectedRows.Count && countOfRoomElements != 0
                        );
                    EnableCommand(GlobalConstants.menuItemReplaceDoor,
                        countOfDoors == selectedRows.Count && countOfDoors != 0
                        );
                    EnableCommand(GlobalConstants.menuItemReplaceWindow,
                        countOfWinds == selectedRows.Count && countOfWinds != 0
                        );
                    // The room-data parent and its two children share one rule: every row has id
                    // -2000160.
                    EnableCommand(GlobalConstants.menuItemShowRoomData,
                        countOfAreaElements == selectedRows.Count && countOfAreaElements != 0
                        );
                    EnableCommand(GlobalConstants.menuItemShowRoomDataLessWall,
                        countOfAreaElements == selectedRows.Count && countOfAreaElements != 0
                        );
                    EnableCommand(GlobalConstants.menuItemShowRoomsDataByCeilingHeight,
                        countOfAreaElements == selectedRows.Count && countOfAreaElements != 0
                        );

                }
            }
        }
    }
}
