/*
 * Moves UI-customization data between EC instances stored on data-tree nodes and native menu, menu
 * item, tool and task-icon structures, in both directions. The Populate and Set methods read
 * properties such as UIType and write into unsafe structs that the caller supplies. They use
 * string pointers from GetReturnStringPointer. Criteria strings are either evaluated at once
 * through IsCriteriaTrue or packed by SetCriteriaData into native blocks that hold the criteria
 * text and a file name. The tree helpers merge same-named nodes from an ordered list of dgnlib
 * files into SimpleDataTreeNode collections, following TaskRef and MainTaskRef links through
 * GetEffectiveTaskContainerNode, while CreateEditMenuEntry recursively builds ManagedEditMenuData
 * lists for context and popup menus and skips duplicate labels. Shared static state is a
 * decreasing counter for generated menu ids, the preferred task icon size and a switch for debug
 * tracing.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;

using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Interop;

using Bentley.Ustn;

using Bentley.MicroStation;
using Bentley.MicroStation.Templates.Support;

using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolBoxManager
    {
        /// <summary>
        /// Status codes returned by PopulateMenuData, PopulateMenuItemData and
        /// LoadToolBoxTreeModelByPathHash; StatusError also tells the menu populators that an entry
        /// should not be produced, for example when a delete marker or a hidden user menu is met.
        /// </summary>
        private const int StatusSuccess = 0;
        private const int StatusError = 0x8000;
        /// <summary>
        /// Resource and command type codes written into native icon and tool data or compared
        /// against RscType values; SetRscToolData maps the two command resource codes onto
        /// NamedToolCmdType, and SetToolInstanceData picks between the named and toggle command
        /// codes.
        /// </summary>
        private const int IconRscType = 1766020206;
        /// <summary>
        /// Fallback icon type used when a bitmap icon has a name but its BitMapType value is null.
        /// </summary>
        private const int BitmapIconType = 1464427374;
        private const int NamedToolCmdType = 1852658796;
        private const int NamedToggleToolCmdType = 1852658793;
        private const int CommandRscType = 1766026596;
        private const int CommandRscTypeAlternate = 1766026584;
        private const int PopupRscType = 1766879088;
        /// <summary>
        /// Default priority given to context menus and context menu items whose Priority property
        /// is absent.
        /// </summary>
        private const int DefaultMenuPriority = 700;

        /// <summary>
        /// Counter for ids of generated user menus. PopulateMenuData post-decrements it, so the
        /// first user menu gets -500000, the next -500001, and so on; nothing shown here resets it,
        /// so ids keep falling for the life of the process.
        /// </summary>
        static int s_namedMenuId = -500000;
        /// <summary>
        /// Preferred task icon size, 24 by 24 until the private constructor replaces both values
        /// with the session's preferred task icon width and height.
        /// </summary>
        static int s_TaskIconWidth = 24;
        static int s_TaskIconHeight = 24;
        /// <summary>
        /// Switches the TraceString calls made while building context and popup menus; set only
        /// through SetContextMenuDebug.
        /// </summary>
        static bool s_showDebugEntries = false;

        /// <summary>
        /// Private, so instances come only from inside the class; constructing one overwrites the
        /// shared static icon size fields, which affects every later user of those fields.
        /// </summary>
        private ToolBoxManager()
        {
            s_TaskIconWidth = Bentley.Internal.MicroStation.Session.Instance.PreferredTaskIconWidth;
            s_TaskIconHeight = Bentley.Internal.MicroStation.Session.Instance.PreferredTaskIconHeight;
        }

        /// <summary>
        /// Fills a native menu record from the node's base-class EC instance and returns
        /// StatusSuccess or StatusError. AppMenu and RscMenu instances are copied field by field
        /// into the appMenuData union member. UserMenu instances get a fresh negative id, a
        /// visibility flag from the dimension rule and either evaluated or deferred criteria. Any
        /// other UIType, a missing instance or a missing UIType yields StatusError.
        /// </summary>
        private static unsafe int PopulateMenuData(menudata* menuDataP, ECXDataTreeNode menuDataNode)
        {
            ECXDataTreeNode instanceNode;
            // The exact type test means only a Tag that is itself an ECXDataTreeNode redirects the
            // lookup. CreateDeleteMenuData puts the delete-marker node there, so a deleted entry
            // is read through its marker rather than its own data.
            if ((null != menuDataNode.Tag) && (typeof(ECXDataTreeNode) == menuDataNode.Tag.GetType()))
                instanceNode = menuDataNode.Tag as ECXDataTreeNode;
            else
                instanceNode = menuDataNode;

            // Without the base UI class instance there is nothing to describe, so the menu is
            // rejected.
            IECInstance menuInstance = instanceNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

            if (null == menuInstance)
                return StatusError;

            IECPropertyValue uiType = menuInstance.GetPropertyValue("UIType");

            if ((null != uiType) && !uiType.IsNull)
            {
                // The menu type and name are written before the UIType branches, so they are set
                // even when a later branch returns StatusError.
                menuDataP->menuType = 0;  // Menu bar menu type
                menuDataP->menuNameP = GetReturnStringPointer(menuDataNode.Name);
                // RscMenu instances are the ones ProcessMenuRscModNodes creates, and it writes the
                // same AppMenu.* properties, so both UI types share this copy.
                if (uiType.StringValue.Equals("AppMenu") || uiType.StringValue.Equals("RscMenu"))
                {
                    menuDataP->u.appMenuData.menuId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenu.MenuId", 0);
                    menuDataP->u.appMenuData.menuAttributes = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenu.Attributes", 0);
                    menuDataP->u.appMenuData.menuHelpInfo = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenu.HelpInfo", 0);

                    // String properties become native pointers; GetInstanceStringPointer returns a
                    // null pointer when the property has no value, so absent fields stay
                    // distinguishable from empty ones.
                    menuDataP->u.appMenuData.menuHelpTaskId = GetInstanceStringPointer(menuInstance, "AppMenu.HelpTaskId");
                    menuDataP->u.appMenuData.menuHookId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenu.HookId", 0);
                    menuDataP->u.appMenuData.menuSearchId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenu.SearchId", 0);
                    menuDataP->u.appMenuData.menuHasIcon = GetInstanceIntValue(menuInstance, "AppMenu.HasIcon", 0);
                    menuDataP->u.appMenuData.menuIconID = GetInstanceIntValue(menuInstance, "AppMenu.IconID", 0);
                    menuDataP->u.appMenuData.menuIconType = GetInstanceIntValue(menuInstance, "AppMenu.IconType", 0);
                    menuDataP->u.appMenuData.menuIconTaskId = GetInstanceStringPointer(menuInstance, "AppMenu.IconTaskId");
                    menuDataP->u.appMenuData.menuIconName = GetInstanceStringPointer(menuInstance, "AppMenu.IconName");
                    return StatusSuccess;
                }
                else if (uiType.StringValue.Equals("UserMenu"))
                {
                    // The active master file's dimension is 3 when it is 3D, otherwise 2; it is
                    // compared with the menu's own Dimension property below.
                    int dimension = (System.Convert.ToBoolean(Bentley.Internal.MicroStation.Session.Instance.IsMasterFile3D()) ? 3 : 2); // MDLAPP_GLOP_DIMENSION_3D : MDLAPP_GLOP_DIMENSION_2D;

                    // Post-decrement: this menu takes the current counter value and the next user
                    // menu gets one less.
                    menuDataP->u.userMenu.menuId = ToolBoxManager.s_namedMenuId--;
                    // A Dimension of 0 matches any file. A non-zero value that differs from the
                    // file's hides the menu; for example a menu marked 3 in a 2D file gets
                    // showMenu 0.
                    int tempDimension = GetInstanceIntValue(menuInstance, "UserMenu.Dimension", 0); // MDLAPP_GLOP_DIMENSION_NONE
                    if ((0 != tempDimension) && (tempDimension != dimension))
                        menuDataP->u.userMenu.showMenu = 0;  // FALSE
                    else
                        menuDataP->u.userMenu.showMenu = 1;

                    // Read before the branch because both the immediate and the deferred paths use
                    // the enable/disable criteria.
                    IECPropertyValue enableDisableCriteria = menuInstance.GetPropertyValue("UserMenu.EnableDisableCriteria");
                    // Nodes whose parent is a DgnFileEntry are evaluated now against that file. A
                    // false show/hide criterion drops the whole menu with StatusError, and the
                    // enable/disable result replaces the showMenu value computed from the
                    // dimension rule above.
                    if (instanceNode.Parent.GetType() == typeof(DgnFileEntry))
                    {
                        //  These nodes are because of a host data node.
                        // So check it for hiding and then for enable/disable.
                        IntPtr hostPtr = instanceNode.DgnFilePtr;
                        if (!ToolBoxManager.IsCriteriaTrue(menuInstance.GetPropertyValue("UserMenu.ShowHideCriteria"), hostPtr, true))
                            return StatusError;

                        IntPtr childPtr = instanceNode.DgnFilePtr;
                        menuDataP->u.userMenu.showMenu = ToolBoxManager.IsCriteriaTrue(enableDisableCriteria, childPtr, true) ? 1 : 0;
                    }
                    else
                    {
                        // Other nodes defer evaluation: the criteria strings and the node's file
                        // name are stored in native criteria blocks, or null when the criteria are
                        // empty or None.
                        IECPropertyValue showHideCriteria = menuInstance.GetPropertyValue("UserMenu.ShowHideCriteria");
                        menuDataP->u.userMenu.showHideCriteriaP = ToolBoxManager.SetCriteriaData(showHideCriteria, menuDataNode.DgnFileName);
                        menuDataP->u.userMenu.enableDisableCriteriaP = ToolBoxManager.SetCriteriaData(enableDisableCriteria, menuDataNode.DgnFileName);
                    }
                    return StatusSuccess;
                }
                else
                    return StatusError;
            }
            // Reached when the UIType property is absent or null.
            return StatusError;
        }

        /// <summary>
        /// Copies a resource-icon struct into a native menu item. The icon owner comes from
        /// IconOwner when non-empty, otherwise from Owner. The icon type falls back to IconRscType.
        /// The icon id is copied only when present. hasIcon is set whenever the struct exists, even
        /// if it carries no id. A null struct leaves the record untouched.
        /// </summary>
        private static unsafe void SetMenuRscIconData(menuitemdata* menuItemDataP, IECValueContainer rscIconStructValue)
        {
            if (null != rscIconStructValue)
            {
                IECPropertyValue rscType = rscIconStructValue.GetPropertyValue("RscType");
                IECPropertyValue iconType = rscIconStructValue.GetPropertyValue("IconType");
                IECPropertyValue iconId = rscIconStructValue.GetPropertyValue("IconID");
                IECPropertyValue owner = rscIconStructValue.GetPropertyValue("Owner");
                IECPropertyValue iconOwner = rscIconStructValue.GetPropertyValue("IconOwner");
                IECPropertyValue rscId = rscIconStructValue.GetPropertyValue("RscId");

                if ((null != iconOwner) && !iconOwner.IsNull && (iconOwner.StringValue.Length > 0))
                    menuItemDataP->u.iconParam.iconOwnerP = ToolBoxManager.GetReturnStringPointer(iconOwner.StringValue);
                else if ((null != owner) && !owner.IsNull && (owner.StringValue.Length > 0))
                    menuItemDataP->u.iconParam.iconOwnerP = ToolBoxManager.GetReturnStringPointer(owner.StringValue);

                if ((null != iconType) && !iconType.IsNull)
                    menuItemDataP->u.iconParam.iconType = (uint) iconType.IntValue;
                else
                    menuItemDataP->u.iconParam.iconType = (uint) IconRscType;

                if ((null != iconId) && !iconId.IsNull)
                    menuItemDataP->u.iconParam.iconId = iconId.IntValue;
                menuItemDataP->u.iconParam.hasIcon = 1;
            }
        }
        /// <summary>
        /// Chooses where the icon definition lives from the instance's UIType and fills the native
        /// item's icon fields; NamedTool, ApplicationToolRef and UserMenuItem are handled, and any
        /// other UIType leaves the icon fields unchanged.
        /// </summary>
        private static unsafe void SetMenuItemIconData(menuitemdata* menuItemDataP, IECInstance toolInstance)
        {
            IECPropertyValue uiType = toolInstance.GetPropertyValue("UIType");

            if ((null != uiType) && !uiType.IsNull)
            {
                if (uiType.StringValue.Equals("NamedTool"))
                {
                    IECPropertyValue namedToolType = toolInstance.GetPropertyValue("NamedTool.Icon.NamedToolType");

                    if ((null != namedToolType) && !namedToolType.IsNull)
                    {
                        // RscIcon and ModRscIcon share the same RscIcon struct; any other
                        // NamedToolType is treated as a bitmap.
                        if (namedToolType.StringValue.Equals("RscIcon") || namedToolType.StringValue.Equals("ModRscIcon"))
                        {
                            IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("NamedTool.Icon.RscIcon") as IECValueContainer;
                            ToolBoxManager.SetMenuRscIconData(menuItemDataP, rscIconStructProperty);
                        }
                        else  // Bitmap def
                        {
                            // In the bitmap case the icon type is always assigned, but hasIcon and
                            // the name are set only when BitMapName is non-empty.
                            IECPropertyValue bitMapType = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapType");
                            menuItemDataP->u.iconParam.iconType = (uint)bitMapType.IntValue;
                            IECPropertyValue bitMapName = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapName");
                            if ((null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                            {
                                menuItemDataP->u.iconParam.iconNameP = ToolBoxManager.GetReturnStringPointer(bitMapName.StringValue);
                                menuItemDataP->u.iconParam.hasIcon = 1;
                            }
                        }
                    }
                }
                else if (uiType.StringValue.Equals("ApplicationToolRef"))
                {
                    IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("ApplicationToolRef.RscIcon") as IECValueContainer;
                    ToolBoxManager.SetMenuRscIconData(menuItemDataP, rscIconStructProperty);
                }
                else if (uiType.StringValue.Equals("UserMenuItem"))
                {
                    // The user menu item Type selects the icon source: 3 reads the item's own
                    // CmdMenuItem icon, 4 reads an application tool reference, and other types set
                    // no icon.
                    UInt32 userMenuItemType = (UInt32)GetInstanceIntValue(toolInstance, "UserMenuItem.Type", 0); // CMDATA_CMDMENUTYPE_UNKNOWN
                    if (userMenuItemType == 3) // CMDATA_CMDMENUTYPE_CMDMENUITEM
                    {
                        IECPropertyValue namedToolType = toolInstance.GetPropertyValue("UserMenuItem.CmdMenuItem.Icon.NamedToolType");

                        if ((null != namedToolType) && !namedToolType.IsNull)
                        {
                            if (namedToolType.StringValue.Equals("RscIcon"))
                            {
                                IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("UserMenuItem.CmdMenuItem.Icon.RscIcon") as IECValueContainer;
                                ToolBoxManager.SetMenuRscIconData(menuItemDataP, rscIconStructProperty);
                            }
                            else if (namedToolType.StringValue.Equals("BitMapIcon"))  // Bitmap def
                            {
                                IECPropertyValue bitMapType = toolInstance.GetPropertyValue("UserMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapType");
                                IECPropertyValue bitMapName = toolInstance.GetPropertyValue("UserMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapName");
                                // Both bitmap properties must exist and the name must be
                                // non-empty. A null BitMapType value then falls back to
                                // BitmapIconType; for example name "myicon" with a null type gives
                                // iconType BitmapIconType.
                                if ((null != bitMapType) && (null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                                {
                                    if (!bitMapType.IsNull)
                                        menuItemDataP->u.iconParam.iconType = (uint)bitMapType.IntValue;
                                    else
                                        menuItemDataP->u.iconParam.iconType = (uint)BitmapIconType; // CMDATA_CMDICON_BITMAP
                                    menuItemDataP->u.iconParam.iconNameP = ToolBoxManager.GetReturnStringPointer(bitMapName.StringValue);
                                    menuItemDataP->u.iconParam.hasIcon = 1;
                                }
                            }
                        }
                    }
                    else if (userMenuItemType == 4) // CMDATA_CMDMENUTYPE_APPLTREFMENUITEM
                    {
                        IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("UserMenuItem.ApplicationToolRef.RscIcon") as IECValueContainer;
                        ToolBoxManager.SetMenuRscIconData(menuItemDataP, rscIconStructProperty);
                        menuItemDataP->u.iconParam.itemArg = ECInstanceHelper.GetInstanceIntValue(toolInstance, "ContextMenuItem.ApplicationToolRef.RscIcon.CmdNum", 0);
                    }
                }
            }
        }

        /// <summary>
        /// Fills a native menu item record from the node's base-class instance and returns
        /// StatusSuccess or StatusError. AppMenuItem and RscMenuItem copy their stored fields.
        /// UserMenuItem sets deferred criteria, the dimension flag and, by Type, a separator, a
        /// tool-activation command or a plain command string. Delete markers and any other UIType
        /// are rejected.
        /// </summary>
        private static unsafe int PopulateMenuItemData(menuitemdata* menuItemDataP, ECXDataTreeNode menuItemDataNode)
        {
            ECXDataTreeNode instanceNode;
            if ((null != menuItemDataNode.Tag) && (typeof(ECXDataTreeNode) == menuItemDataNode.Tag.GetType()))
                instanceNode = menuItemDataNode.Tag as ECXDataTreeNode;
            else
                instanceNode = menuItemDataNode;

            IECInstance menuInstance = instanceNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

            if (null == menuInstance)
                return StatusError;
            
            IECPropertyValue uiType = menuInstance.GetPropertyValue("UIType");

            if ((null != uiType) && !uiType.IsNull)
            {
                // Together with the Tag redirect above, this keeps items that CreateDeleteMenuData
                // marked for deletion out of the native menu.
                if (uiType.StringValue.Equals("UserDeleteMenuEntry"))  // Never display a 'what to be removed' element
                    return StatusError;

                // Every accepted UIType starts as a standard item; no branch below chooses another
                // item type.
                menuItemDataP->itemType = 1; // 1= standard menu item type

                // The same property layout serves items from app menus and items that
                // ProcessMenuItemRscModNodes rebuilt from resource modifications.
                if (uiType.StringValue.Equals("AppMenuItem") || uiType.StringValue.Equals("RscMenuItem"))
                {
                    menuItemDataP->itemType = 1;
                    menuItemDataP->itemTextP = ToolBoxManager.GetReturnStringPointer(menuItemDataNode.Name);

                    menuItemDataP->u.appMenuItemData.mnuItemAccelerator = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenuItem.Accelerator", 0);
                    // Enabled and Mark are stored as bytes, so only the low eight bits of the
                    // integer property reach the native record.
                    menuItemDataP->u.appMenuItemData.mnuItemIsEnabled = (Byte)(GetInstanceIntValue(menuInstance, "AppMenuItem.Enabled", 0));
                    menuItemDataP->u.appMenuItemData.mnuItemMark = (Byte)(GetInstanceIntValue(menuInstance, "AppMenuItem.Mark", 0));
                    menuItemDataP->u.appMenuItemData.mnuItemSubType = GetInstanceIntValue(menuInstance, "AppMenuItem.SubMenuType", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemSubMenuId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenuItem.SubmenuId", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemHelpInfo = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenuItem.HelpInfo", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemHookId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenuItem.HookId", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemSearchId = ECInstanceHelper.GetInstanceIntValue(menuInstance, "AppMenuItem.SearchId", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemCmdNumber = GetInstanceIntValue(menuInstance, "AppMenuItem.CommandNumber", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemHasIcon = GetInstanceIntValue(menuInstance, "AppMenuItem.HasIcon", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemIconID = GetInstanceIntValue(menuInstance, "AppMenuItem.IconID", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemIconType = GetInstanceIntValue(menuInstance, "AppMenuItem.IconType", 0);
                    menuItemDataP->u.appMenuItemData.mnuItemIconTaskId = GetInstanceStringPointer(menuInstance, "AppMenuItem.IconTaskId");
                    menuItemDataP->u.appMenuItemData.mnuItemIconName = GetInstanceStringPointer(menuInstance, "AppMenuItem.IconName");
                    menuItemDataP->u.appMenuItemData.mnuItemHelpTaskId = GetInstanceStringPointer(menuInstance, "AppMenuItem.HelpTaskId");
                    menuItemDataP->u.appMenuItemData.mnuItemUnparsedP = GetInstanceStringPointer(menuInstance, "AppMenuItem.Unparsed");
                    menuItemDataP->u.appMenuItemData.mnuItemCmdTaskID = GetInstanceStringPointer(menuInstance, "AppMenuItem.CommandTaskId");
                    return StatusSuccess;
                }
                else if (uiType.StringValue.Equals("UserMenuItem"))
                {
                    // All three criteria are deferred as native blocks tied to this node's file
                    // name; each is null when its property is empty or None, which the tool lookup
                    // below relies on.
                    IECPropertyValue showHideCriteria = menuInstance.GetPropertyValue("UserMenuItem.ShowHideCriteria");
                    menuItemDataP->u.userMenuItemData.showHideCriteriaP = ToolBoxManager.SetCriteriaData(showHideCriteria, menuItemDataNode.DgnFileName);
                    IECPropertyValue enableDisableCriteria = menuInstance.GetPropertyValue("UserMenuItem.EnableDisableCriteria");
                    menuItemDataP->u.userMenuItemData.enableDisableCriteriaP = ToolBoxManager.SetCriteriaData(enableDisableCriteria, menuItemDataNode.DgnFileName);
                    IECPropertyValue showMarkCriteria = menuInstance.GetPropertyValue("UserMenuItem.ShowMarkCriteria");
                    menuItemDataP->u.userMenuItemData.showMarkCriteriaP = ToolBoxManager.SetCriteriaData(showMarkCriteria, menuItemDataNode.DgnFileName);
                    // Same 2D/3D rule as in PopulateMenuData: Dimension 0 shows in both kinds of
                    // file, and a differing non-zero value hides the item.
                    int dimension = (System.Convert.ToBoolean(Bentley.Internal.MicroStation.Session.Instance.IsMasterFile3D()) ? 3 : 2); // MDLAPP_GLOP_DIMENSION_3D : MDLAPP_GLOP_DIMENSION_2D;

                    int tempDimension;
                    tempDimension = GetInstanceIntValue(menuInstance, "UserMenuItem.Dimension", 0); // MDLAPP_GLOP_DIMENSION_NONE
                    if ((0 != tempDimension) && (tempDimension != dimension))
                        menuItemDataP->u.userMenuItemData.showMenu = 0;  // FALSE
                    else
                        menuItemDataP->u.userMenuItemData.showMenu = 1;

                    // Type 0 is a separator: its text is "-" and showMenu is forced to 0 whatever
                    // the dimension check produced.
                    Int32 itemType = GetInstanceIntValue(menuInstance, "UserMenuItem.Type", 0);
                    if (itemType == 0) // Separator .ustation equivalent
                    {
                        menuItemDataP->itemTextP = ToolBoxManager.GetReturnStringPointer("-");
                        menuItemDataP->u.userMenuItemData.showMenu = 0;  // FALSE
                    }
                    else
                    {
                        // Type 2 turns the item into a tool activation. For tool path
                        // "Drawing\Lines" the command becomes "CUSTOMIZE ACTIVATE TOOL
                        // Drawing\Lines". The referenced tool in the toolbox tree then supplies
                        // its icon and any criteria the item did not set itself.
                        if (itemType == 2) // COMMAND_NAME_TO_DISPATCH .ustation equivalent
                        {
                            menuItemDataP->u.userMenuItemData.accelerator = ECInstanceHelper.GetInstanceIntValue(menuInstance, "UserMenuItem.Accelerator", 0);
                            IECPropertyValue toolPath = menuInstance.GetPropertyValue("UserMenuItem.ToolMenuItem.ToolPath");
                            if ((null != toolPath) && !toolPath.IsNull)
                            {
                                String commandString = "CUSTOMIZE ACTIVATE TOOL " + toolPath.StringValue;

                                menuItemDataP->u.userMenuItemData.cmdStringP = ToolBoxManager.GetReturnStringPointer(commandString);

                                // If the tool path cannot be found the command string is still
                                // kept, but no inherited criteria or icon are added.
                                ECXDataTreeNode toolNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(toolPath.StringValue, null);
                                if (null != toolNode)
                                {
                                    IECInstance toolInstance = toolNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                                    if (null != toolInstance)
                                    {
                                        // The item's own criteria take precedence; the tool's
                                        // NamedTool criteria, tied to the tool's file, only fill
                                        // empty slots.
                                        if (null == menuItemDataP->u.userMenuItemData.showHideCriteriaP)
                                        {
                                            IECPropertyValue showHideRefCriteria = toolInstance.GetPropertyValue("NamedTool.ShowHideCriteria");
                                            menuItemDataP->u.userMenuItemData.showHideCriteriaP = ToolBoxManager.SetCriteriaData(showHideRefCriteria, toolNode.DgnFileName);
                                        }
                                        if (null == menuItemDataP->u.userMenuItemData.enableDisableCriteriaP)
                                        {
                                            IECPropertyValue enableDisableRefCriteria = toolInstance.GetPropertyValue("NamedTool.EnableDisableCriteria");
                                            menuItemDataP->u.userMenuItemData.enableDisableCriteriaP = ToolBoxManager.SetCriteriaData(enableDisableRefCriteria, toolNode.DgnFileName);
                                        }

                                        ToolBoxManager.SetMenuItemIconData(menuItemDataP, toolInstance);
                                    }
                                }
                            }
                            // The item text is set even when the ToolPath property is missing.
                            menuItemDataP->itemTextP = ToolBoxManager.GetReturnStringPointer(menuItemDataNode.Name);
                        }
                        else if (itemType == 3) // CMDATA_CMDMENUTYPE_CMDMENUITEM
                        {
                            // Type 3 is a plain command item: its command comes from
                            // ProcessingData.CmdString, and SetMenuItemIconData reads the icon
                            // from this same instance through its UserMenuItem branch.
                            menuItemDataP->u.userMenuItemData.accelerator = ECInstanceHelper.GetInstanceIntValue(menuInstance, "UserMenuItem.Accelerator", 0);

                            menuItemDataP->itemTextP = ToolBoxManager.GetReturnStringPointer(menuItemDataNode.Name);
                            menuItemDataP->u.userMenuItemData.cmdStringP = ToolBoxManager.GetInstanceStringPointer(menuInstance, "UserMenuItem.CmdMenuItem.ProcessingData.CmdString");

                            ToolBoxManager.SetMenuItemIconData(menuItemDataP, menuInstance);
                        }
                    }
                    // Types other than 0, 2 and 3 still succeed, with only criteria and showMenu
                    // set and the item text left unset by this method.
                    return StatusSuccess;
                }
                else
                    return StatusError;
            }
            return StatusError;
        }

        /// <summary>
        /// Recursively copies a data node and its children into a SimpleDataTreeNode with the same
        /// name. It optionally keeps the source node in Tag, swaps TaskRef and MainTaskRef children
        /// for the containers they resolve to, and prunes children that cannot hold children or
        /// hold none.
        /// </summary>
        private static SimpleDataTreeNode CreateSimpleNodeFromDataTreeNode
        ( 
            ECXDataTreeNode dataNode,
            bool processOnlyParentNodes,
            bool storeDataNodeAsTag,
            bool expandTaskReferences
        )
        {
            SimpleDataTreeNode simpleNode = new SimpleDataTreeNode(dataNode.Name);
            if (storeDataNodeAsTag)
                simpleNode.Tag = dataNode;

            // The child count is taken without recursion (false), so only direct children decide
            // whether there is anything to copy.
            if (dataNode.GetNodeCount(false) > 0)
            {
                // Sorting happens in place on the source collection, and only for collections
                // owned by the active file.
                if (dataNode.Nodes.Owner.IsInActiveFile)
                    dataNode.Nodes.SortDataNodes();
                foreach(ECXDataTreeNode childNode in dataNode.Nodes)
                {
                    ECXDataTreeNode nodeForProcessing = childNode;

                    // When expanding references, a child without a base UI instance is skipped. A
                    // reference child is replaced by its resolved container, so the copy carries
                    // the container's name, not the reference's. A reference that cannot be
                    // resolved is dropped.
                    if (expandTaskReferences)
                    {
                        IECInstance nodeInstance = childNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                        if (null == nodeInstance)
                            continue;

                        string uiType = ECInstanceHelper.GetInstanceStringValue(nodeInstance, "UIType", String.Empty);
                        if (uiType.Equals("TaskRef") || uiType.Equals("MainTaskRef"))
                        {
                            ECXDataTreeNode taskContainerNode = ToolBoxManager.GetEffectiveTaskContainerNode(childNode, nodeInstance);
                            if (null == taskContainerNode)
                                continue;
                            nodeForProcessing = taskContainerNode;
                        }
                    }
                    // Keeps only nodes that allow children and currently have at least one; leaves
                    // and empty containers are skipped, so the result holds only non-empty
                    // branches.
                    if (processOnlyParentNodes)
                    {
                        if (false == nodeForProcessing.AllowChildren)
                            continue;
                        else if (nodeForProcessing.AllowChildren && (nodeForProcessing.Nodes.Count < 1))
                            continue;
                    }
                    simpleNode.Nodes.Add(CreateSimpleNodeFromDataTreeNode(nodeForProcessing, processOnlyParentNodes, storeDataNodeAsTag, expandTaskReferences));

                }
            }
            return simpleNode;
        }

        /// <summary>
        /// Merges one file's node collection into an accumulated SimpleDataTreeNode collection by
        /// name, using the same reference expansion and pruning as
        /// CreateSimpleNodeFromDataTreeNode. A name already present is reused and only its children
        /// are merged further; a new name is copied as a whole subtree and appended.
        /// </summary>
        private static void ConstructMergedList
        (
            SimpleDataTreeNodeCollection mergedCollection,
            ECXDataTreeNodeCollection dataNodeCollection,
            bool processOnlyParentNodes,
            bool storeDataNodeAsTag,
            bool expandTaskReferences
        )
        {
            if (dataNodeCollection.Owner.IsInActiveFile)
                dataNodeCollection.SortDataNodes();
            foreach(ECXDataTreeNode childNode in dataNodeCollection)
            {
                ECXDataTreeNode nodeForProcessing = childNode;

                // A child without a base UI instance is skipped when expanding references, and a
                // reference that resolves to nothing is skipped as well, exactly as in the
                // single-node copy.
                if (expandTaskReferences)
                {
                    IECInstance nodeInstance = childNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    if (null == nodeInstance)
                        continue;

                    string uiType = ECInstanceHelper.GetInstanceStringValue(nodeInstance, "UIType", String.Empty);
                    if (uiType.Equals("TaskRef") || uiType.Equals("MainTaskRef"))
                    {
                        ECXDataTreeNode taskContainerNode = ToolBoxManager.GetEffectiveTaskContainerNode(childNode, nodeInstance);
                        if (null == taskContainerNode)
                            continue;
                        nodeForProcessing = taskContainerNode;
                    }
                }
                if (processOnlyParentNodes)
                {
                    if (false == nodeForProcessing.AllowChildren)
                        continue;
                    else if (nodeForProcessing.AllowChildren && (nodeForProcessing.Nodes.Count < 1))
                        continue;
                }

                // Linear, case-sensitive search by name. The first file to supply a name fixes
                // that node's position and Tag. For example, if file A has Menu\X and file B has
                // Menu\X and Menu\Y, the result is one Menu holding X from A and Y from B.
                SimpleDataTreeNode currentItem = null;
                foreach( SimpleDataTreeNode itemInNewMergedList in mergedCollection)
                {
                    if (itemInNewMergedList.Name.Equals(nodeForProcessing.Name))
                    {
                        currentItem = itemInNewMergedList;
                        break;
                    }
                }
                if (null == currentItem)
                {
                    currentItem = ToolBoxManager.CreateSimpleNodeFromDataTreeNode(nodeForProcessing, processOnlyParentNodes, storeDataNodeAsTag, expandTaskReferences);
                    mergedCollection.Add(currentItem);
                    if (null == currentItem)
                        continue;
                }
                // When the node was just created from the whole subtree, this call revisits the
                // same children and matches them by name against the copies already made.
                ConstructMergedList(currentItem.Nodes, nodeForProcessing.Nodes, processOnlyParentNodes, storeDataNodeAsTag, expandTaskReferences);
            }
        }

        /// <summary>
        /// Records where a new AppMenu definition is placed relative to an existing node.
        /// RelativeLocation is always written, even without an insert location. Menu and search ids
        /// are added when the location resolves to an app menu. A container target that is not a
        /// sibling insert uses its own path. Otherwise the target's parent path and name are used.
        /// </summary>
        private static void SetMenuModificationData(IECInstance newMenuDefinition, ECXDataTreeNode insertLocation, bool insertAsSibling, RelativePositionType menuPosition)
        {
            // By spec, insert before or after this menu item
            newMenuDefinition["AppMenu.ModificationData.RelativeLocation"].IntValue = (int)menuPosition;

            if (null != insertLocation)
            {
                Int32 menuId = 0;
                Int32 itemSearchId = 0;
                // GetAppMenuLookupIds resets both ids to 0 and succeeds only for AppMenu nodes and
                // for AppMenuItem nodes with a non-zero search id, so the id properties are
                // written only then.
                if (ToolBoxManager.GetAppMenuLookupIds(insertLocation, ref menuId, ref itemSearchId))
                {
                    newMenuDefinition["AppMenu.ModificationData.MenuId"].IntValue = menuId;
                    newMenuDefinition["AppMenu.ModificationData.ItemSearchId"].IntValue = itemSearchId;
                }
                // Inserting into a container: the container's path becomes MenuPath.
                if (insertLocation.AllowChildren && !insertAsSibling)
                {
                    // Use this parent node's path
                    newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = insertLocation.FullPath;
                    // With more than one child the relative item is the second-to-last child; for
                    // children A, B and C it is B. With zero or one child no RelativeItem is
                    // written.
                    int nodeCount = insertLocation.GetNodeCount(false);
                    if (nodeCount > 1)
                    {
                        ECXDataTreeNode newInsertLocation = insertLocation.Nodes[nodeCount-2];
                        newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = newInsertLocation.Name;
                    }
                }
                else
                {
                    // Sibling insert, or a target that cannot hold children: the parent's path is
                    // used, empty at the root, and the target itself is the relative item.
                    ECXDataTreeNode parentNode = insertLocation.ParentNode;
                    if (null != parentNode)
                    {
                        newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = parentNode.FullPath;
                    }
                    else
                    {
                        newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = String.Empty;
                    }
                    newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = insertLocation.Name;
                }
            }
        }

        /// <summary>
        /// Turns a native menu modification record into a new node carrying a RscMenu EC instance,
        /// copying the native menu fields into AppMenu.* properties and working out where the menu
        /// is placed. Nothing is added unless the MS_PROCESSALLRSCMODMENUITEMS variable is defined
        /// or the record's modType is 4.
        /// </summary>
        private static unsafe void ProcessMenuRscModNodes(string menuLabel, treenodemod* pMod, string relativeMenuPath, IECClass userInterfaceClass, IECXDataTreeNodeCollectionOwner rscModCollectionOwner, IECXDataTreeNodeCollectionOwner baselineCollectionOwner, ECXDataTree dataTree, int sortValue)
        {
            // The instance is created before the null check, so a record without menu data simply
            // discards it.
            IECInstance newMenuDefinition = userInterfaceClass.CreateInstance();

            menudata* pmenudata = pMod->data.menu;
            if (null == pmenudata)
                return;

            if (Bentley.Internal.MicroStation.Environment.IsVariableDefined("MS_PROCESSALLRSCMODMENUITEMS") || (4 == pMod->modType))
            {
                string insertLabel = System.String.Empty;

                // The label comes from the native menu name when present, otherwise from the last
                // backslash segment of menuLabel: "File\Recent" gives "Recent", "Recent" stays as
                // is, and an empty menuLabel leaves the label empty.
                char* modMenuNameP = pmenudata->menuNameP;
                if (null != modMenuNameP)
                    insertLabel = new String(modMenuNameP);
                else
                {
                    if (menuLabel.Length > 0)
                    {
                        int lastSeparator = menuLabel.LastIndexOf("\\");
                        if (lastSeparator < 0)
                            insertLabel = menuLabel;
                        else
                            insertLabel = menuLabel.Substring(lastSeparator + 1);
                    }
                }
                // The new node belongs to the modification collection at the given sort position;
                // the definition is attached to it only after all properties are set.
                ECXDataTreeNode newMenuItem = new ECXDataTreeNode(dataTree, insertLabel, rscModCollectionOwner, sortValue, true);
                if (null != newMenuItem)
                {
                    // Marking the instance RscMenu lets PopulateMenuData later copy these
                    // AppMenu.* properties back into a native record.
                    newMenuDefinition["UIType"].StringValue = "RscMenu";
                    newMenuDefinition["AppMenu.MenuId"].IntValue = pmenudata->u.appMenuData.menuId;
                    newMenuDefinition["AppMenu.Attributes"].IntValue = pmenudata->u.appMenuData.menuAttributes;
                    newMenuDefinition["AppMenu.HelpInfo"].IntValue = pmenudata->u.appMenuData.menuHelpInfo;
                    char* modMenuHelpTaskIdP = pmenudata->u.appMenuData.menuHelpTaskId;
                    if (null != modMenuHelpTaskIdP)
                        newMenuDefinition["AppMenu.HelpTaskId"].StringValue = new String(modMenuHelpTaskIdP);
                    else
                        newMenuDefinition["AppMenu.HelpTaskId"].StringValue = string.Empty;
                    newMenuDefinition["AppMenu.HookId"].IntValue = pmenudata->u.appMenuData.menuHookId;
                    newMenuDefinition["AppMenu.SearchId"].IntValue = pmenudata->u.appMenuData.menuSearchId;

                    // HasIcon is kept only when a non-zero icon id exists, so a flag that comes
                    // with id 0 is stored as 0.
                    newMenuDefinition["AppMenu.HasIcon"].IntValue = (0 != pmenudata->u.appMenuData.menuIconID) ? pmenudata->u.appMenuData.menuHasIcon : 0;
                    newMenuDefinition["AppMenu.IconID"].IntValue = pmenudata->u.appMenuData.menuIconID;
                    newMenuDefinition["AppMenu.IconType"].IntValue = pmenudata->u.appMenuData.menuIconType;
                    char* modMenuIconTaskIdP = pmenudata->u.appMenuData.menuIconTaskId;
                    if (null != modMenuIconTaskIdP)
                        newMenuDefinition["AppMenu.IconTaskId"].StringValue = new String(modMenuIconTaskIdP);
                    else
                        newMenuDefinition["AppMenu.IconTaskId"].StringValue = string.Empty;
                    char* modMenuIconNameP = pmenudata->u.appMenuData.menuIconName;
                    if (null != modMenuIconNameP)
                        newMenuDefinition["AppMenu.IconName"].StringValue = new String(modMenuIconNameP);
                    else
                        newMenuDefinition["AppMenu.IconName"].StringValue = string.Empty;


                    // Dimension 0 makes the rebuilt menu show in both 2D and 3D files under
                    // PopulateMenuData's rule.
                    newMenuDefinition["UserMenu.Dimension"].IntValue = 0; // MDLAPP_GLOP_DIMENSION_NONE
                    // Placement data is written only when a relative path was supplied; otherwise
                    // the menu has no ModificationData.
                    if (relativeMenuPath.Length > 0)
                    {
                        // The initial position is 0 when after is 1 and 1 for any other value;
                        // modType 2 or 3 overrides it with Before.
                        RelativePositionType menuPosition = (RelativePositionType)((1 != pMod->after) ? 1 : 0);
                        switch (pMod->modType)
                        {
                            case 3:
                            case 2:
                                menuPosition = RelativePositionType.Before;
                                break;
                        }
                        // A menuLabel without a backslash is a top-level menu, so MenuPath is
                        // empty and the whole relative path names the neighbouring item.
                        int lastSeparatorIndex = menuLabel.LastIndexOf("\\");
                        if (lastSeparatorIndex < 0)
                        {
                            newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = String.Empty;
                            newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = relativeMenuPath;
                            newMenuDefinition["AppMenu.ModificationData.RelativeLocation"].IntValue = (int)menuPosition;
                        }
                        else
                        {
                            string menuPath = menuLabel.Substring(0, lastSeparatorIndex);
                            String menuName = menuLabel.Substring(lastSeparatorIndex + 1);
                            // after == 3 places the menu inside relativeMenuPath with no
                            // neighbour. Otherwise MenuPath is menuLabel's parent part and the
                            // neighbour is the last segment of the relative path. For example
                            // "File\Export" relative to "File\Import" gives MenuPath "File" and
                            // RelativeItem "Import".
                            if (pMod->after == 3)
                            {
                                newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = relativeMenuPath;
                                newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = String.Empty;
                            }
                            else
                            {
                                newMenuDefinition["AppMenu.ModificationData.MenuPath"].StringValue = menuPath;
                                int relativeSeparatorIndex = relativeMenuPath.LastIndexOf("\\");
                                if (relativeSeparatorIndex < 0)
                                {
                                    newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = String.Empty;
                                }
                                else
                                {
                                    newMenuDefinition["AppMenu.ModificationData.RelativeItem"].StringValue = relativeMenuPath.Substring(relativeSeparatorIndex + 1);
                                }
                            }
                            newMenuDefinition["AppMenu.ModificationData.RelativeLocation"].IntValue = (int)menuPosition;
                        }
                    }
                    newMenuItem.ECInstanceList.Add(newMenuDefinition);
                }
            }
            return;
        }

        /// <summary>
        /// Same conversion as ProcessMenuRscModNodes for a single menu item, producing a
        /// RscMenuItem instance. It also writes matching UserMenuItem.* properties as a Type 3
        /// command item, so the entry carries both the app-menu fields and a user command with its
        /// resource icon. It runs under the same environment variable or modType 4 condition.
        /// </summary>
        private static unsafe void ProcessMenuItemRscModNodes(string menuItemLabel, treenodemod* pMod, string relativeMenuItemPath, IECClass userInterfaceClass, IECXDataTreeNodeCollectionOwner rscModCollectionOwner, IECXDataTreeNodeCollectionOwner baselineCollectionOwner, ECXDataTree dataTree, int sortValue)
        {
            IECInstance newMenuItemDefinition = userInterfaceClass.CreateInstance();

            menuitemdata* pmenuitemdata = pMod->data.menuItem;
            if (null == pmenuitemdata)
                return;

            if (Bentley.Internal.MicroStation.Environment.IsVariableDefined("MS_PROCESSALLRSCMODMENUITEMS") || (4 == pMod->modType))
            {
                string insertLabel = System.String.Empty;

                // The label comes from the native item text or, failing that, from the last
                // backslash segment of menuItemLabel.
                char* modItemTextP = pmenuitemdata->itemTextP;
                if (null != modItemTextP)
                    insertLabel = new String(modItemTextP);
                else
                {
                    if (menuItemLabel.Length > 0)
                    {
                        int lastSeparator = menuItemLabel.LastIndexOf("\\");
                        if (lastSeparator < 0)
                            insertLabel = menuItemLabel;
                        else
                            insertLabel = menuItemLabel.Substring(lastSeparator + 1);
                    }
                }

                ECXDataTreeNode newMenuItem = new ECXDataTreeNode(dataTree, insertLabel, rscModCollectionOwner, sortValue, false);
                if (null != newMenuItem)
                {
                    // RscMenuItem is one of the two UITypes PopulateMenuItemData copies back field
                    // by field.
                    newMenuItemDefinition["UIType"].StringValue = "RscMenuItem";
                    newMenuItemDefinition["AppMenuItem.HelpInfo"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemHelpInfo;
                    char* mnuItemHelpTaskId = pmenuitemdata->u.appMenuItemData.mnuItemHelpTaskId;
                    if (null != mnuItemHelpTaskId)
                        newMenuItemDefinition["AppMenuItem.HelpTaskId"].StringValue = new String(mnuItemHelpTaskId);
                    else
                        newMenuItemDefinition["AppMenuItem.HelpTaskId"].StringValue = string.Empty;
                    newMenuItemDefinition["AppMenuItem.HookId"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemHookId;
                    newMenuItemDefinition["AppMenuItem.Accelerator"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemAccelerator;
                    newMenuItemDefinition["AppMenuItem.Enabled"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemIsEnabled;
                    newMenuItemDefinition["AppMenuItem.Mark"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemMark;
                    newMenuItemDefinition["AppMenuItem.SubMenuType"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemSubType;
                    newMenuItemDefinition["AppMenuItem.SubmenuId"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemSubMenuId;
                    newMenuItemDefinition["AppMenuItem.SearchId"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemSearchId;
                    newMenuItemDefinition["AppMenuItem.CommandNumber"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemCmdNumber;
                    // As for menus, HasIcon survives only when the icon id is non-zero.
                    newMenuItemDefinition["AppMenuItem.HasIcon"].IntValue = (0 != pmenuitemdata->u.appMenuItemData.mnuItemIconID) ? pmenuitemdata->u.appMenuItemData.mnuItemHasIcon : 0;
                    newMenuItemDefinition["AppMenuItem.IconID"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemIconID;
                    newMenuItemDefinition["AppMenuItem.IconType"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemIconType;
                    char* mnuItemIconTaskId = pmenuitemdata->u.appMenuItemData.mnuItemIconTaskId;
                    if (null != mnuItemIconTaskId)
                        newMenuItemDefinition["AppMenuItem.IconTaskId"].StringValue = new String(mnuItemIconTaskId);
                    else
                        newMenuItemDefinition["AppMenuItem.IconTaskId"].StringValue = string.Empty;
                    char* mnuItemIconName = pmenuitemdata->u.appMenuItemData.mnuItemIconName;
                    if (null != mnuItemIconName)
                        newMenuItemDefinition["AppMenuItem.IconName"].StringValue = new String(mnuItemIconName);
                    else
                        newMenuItemDefinition["AppMenuItem.IconName"].StringValue = string.Empty;
                    char* mnuItemCmdTaskID = pmenuitemdata->u.appMenuItemData.mnuItemCmdTaskID;
                    if (null != mnuItemCmdTaskID)
                        newMenuItemDefinition["AppMenuItem.CommandTaskId"].StringValue = new String(mnuItemCmdTaskID);
                    else
                        newMenuItemDefinition["AppMenuItem.CommandTaskId"].StringValue = string.Empty;
                    char* mnuItemUnparsedP = pmenuitemdata->u.appMenuItemData.mnuItemUnparsedP;
                    if (null != mnuItemUnparsedP)
                        newMenuItemDefinition["AppMenuItem.Unparsed"].StringValue = new String(mnuItemUnparsedP);
                    else
                        newMenuItemDefinition["AppMenuItem.Unparsed"].StringValue = string.Empty;

                    // Dimension 0 keeps the item visible in both 2D and 3D files.
                    newMenuItemDefinition["UserMenuItem.Dimension"].IntValue = 0; // MDLAPP_GLOP_DIMENSION_NONE
                    newMenuItemDefinition["UserMenuItem.Accelerator"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemAccelerator;
                    // Type 3 routes the user-menu view of this item through PopulateMenuItemData's
                    // command-string branch and SetMenuItemIconData's CmdMenuItem icon path.
                    newMenuItemDefinition["UserMenuItem.Type"].IntValue = 3; // CMDATA_CMDMENUTYPE_CMDMENUITEM
                    newMenuItemDefinition["UserMenuItem.CmdMenuItem.ProcessingData.CmdString"].StringValue = new String(pmenuitemdata->u.appMenuItemData.mnuItemCmdStringP);
                    // A resource icon is described only when the native icon id is non-zero; its
                    // owner is taken from the icon task id, with an empty string when that pointer
                    // is null.
                    if (0 != pmenuitemdata->u.appMenuItemData.mnuItemIconID)
                    {
                        newMenuItemDefinition["UserMenuItem.CmdMenuItem.Icon.NamedToolType"].StringValue = "RscIcon";
                        newMenuItemDefinition["UserMenuItem.CmdMenuItem.Icon.RscIcon.IconType"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemIconType;
                        newMenuItemDefinition["UserMenuItem.CmdMenuItem.Icon.RscIcon.IconID"].IntValue = (int)pmenuitemdata->u.appMenuItemData.mnuItemIconID;
                        char* mnuItemIconOwner = pmenuitemdata->u.appMenuItemData.mnuItemIconTaskId;
                        if (null != mnuItemIconOwner)
                            newMenuItemDefinition["UserMenuItem.CmdMenuItem.Icon.RscIcon.IconOwner"].StringValue = new String(mnuItemIconOwner);
                        else
                            newMenuItemDefinition["UserMenuItem.CmdMenuItem.Icon.RscIcon.IconOwner"].StringValue = string.Empty;
                    }
                    if (relativeMenuItemPath.Length > 0)
                    {
                        string insertMenuPath = string.Empty;
                        string insertMenuItem = string.Empty;
                        // Position rule as for menus: 0 when after is 1, otherwise 1, with modType
                        // 2 or 3 forcing Before.
                        RelativePositionType menuPosition = (RelativePositionType)((1 != pMod->after) ? 1 : 0);
                        switch (pMod->modType)
                        {
                        case 3:
                        case 2:
                            menuPosition = RelativePositionType.Before;
                            break;
                        }
                        // The test is > 0, so a path whose only backslash is at index 0 stays
                        // whole. "Edit\Copy" splits into MenuPath "Edit" and RelativeItem "Copy",
                        // while "Edit" gives MenuPath "Edit" and no item.
                        int lastSeparatorIndex = relativeMenuItemPath.LastIndexOf("\\");
                        if (lastSeparatorIndex > 0)
                        {
                            insertMenuPath = relativeMenuItemPath.Substring(0, lastSeparatorIndex);
                            insertMenuItem = relativeMenuItemPath.Substring(lastSeparatorIndex+1);
                        }
                        else
                            insertMenuPath = relativeMenuItemPath;
                        // after == 3 puts the item inside the whole relative path with no
                        // neighbouring item, replacing the split above.
                        if (pMod->after == 3)
                        {
                            insertMenuItem = string.Empty;
                            insertMenuPath = relativeMenuItemPath;
                        }
                        newMenuItemDefinition["AppMenuItem.ModificationData.MenuPath"].StringValue = insertMenuPath;
                        newMenuItemDefinition["AppMenuItem.ModificationData.RelativeItem"].StringValue = insertMenuItem;
                        newMenuItemDefinition["AppMenuItem.ModificationData.RelativeLocation"].IntValue = (int)menuPosition;
                    }
                    newMenuItem.ECInstanceList.Add(newMenuItemDefinition);
                }
            }
            return;
        }

        /// <summary>
        /// Applies the 2D/3D filter to a tool container. A null instance fails. Dimension 0 accepts
        /// anything. In a 3D file (3) a container marked 2 is rejected, and in any other file a
        /// container marked 3 is rejected. A null or absent container dimension, or 0, always
        /// passes.
        /// </summary>
        private static bool IsToolContainerDimensionOK(IECInstance toolInstance, int dimension)
        {
            if (null == toolInstance)
                return false;

            if (0 == dimension) // MDLAPP_GLOP_DIMENSION_NONE
                return true;

            IECPropertyValue toolDimension = toolInstance.GetPropertyValue("ToolContainer.Dimension");
            if ((null != toolDimension) && !toolDimension.IsNull)
            {
                if ((3 == dimension) && (2 == toolDimension.IntValue)) // MDLAPP_GLOP_DIMENSION_3D, MDLAPP_GLOP_DIMENSION_2D
                    return false;
                else if ((3 != dimension) && (3 == toolDimension.IntValue)) // MDLAPP_GLOP_DIMENSION_3D
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Decides whether a named tool is shown: its show/hide criteria are evaluated first, with
        /// None or empty counting as shown. Then the same dimension rule as
        /// IsToolContainerDimensionOK is applied to NamedTool.Dimension. A null instance is never
        /// shown.
        /// </summary>
        private static bool ShouldShowTool(IECInstance toolInstance, int dimension, IntPtr dgnFilePtr)
        {
            if (null == toolInstance)
                return false;

            //  The criteria is stored as a property, so access it that way, so we can have access to the property values
            IECPropertyValue criteriaProperty = toolInstance.GetPropertyValue("NamedTool.ShowHideCriteria");
            bool showTool = IsCriteriaTrue(criteriaProperty, dgnFilePtr, true);
            if (!showTool)
                return false;

            // With dimension 0 the criteria result, already known to be true here, is the answer.
            if (0 == dimension) // MDLAPP_GLOP_DIMENSION_NONE
                return showTool;

            IECPropertyValue toolDimension = toolInstance.GetPropertyValue("NamedTool.Dimension");
            if ((null != toolDimension) && !toolDimension.IsNull)
            {
                if ((3 == dimension) && (2 == toolDimension.IntValue)) // MDLAPP_GLOP_DIMENSION_3D, MDLAPP_GLOP_DIMENSION_2D
                    return false;
                else if ((3 != dimension) && (3 == toolDimension.IntValue)) // MDLAPP_GLOP_DIMENSION_3D
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Distinguishes entries that look like file paths, with a drive letter or a leading double
        /// backslash and a file name, from task-tree paths. For example "C:\cfg\roots.xml" matches
        /// while "Main\Drawing" does not. GetGuiTaskRoots keeps non-matching entries as literal
        /// task paths.
        /// </summary>
        private static Boolean IsValidFileFormat(String fileName)
        {
            Regex fileFormat = new Regex(@"([a-zA-Z]:|\\{2})+[^/:*?<>|]+.[^/:*?<>|]+$");   // Path with file name
            return fileFormat.IsMatch(fileName);
        }

        /// <summary>
        /// Builds one context-menu entry from a data node, or returns null. ContextContainer nodes
        /// are flattened: their visible children go straight into parentMenuCollection and the
        /// container itself returns null. ContextMenu nodes become entries with recursively built
        /// child lists. ContextMenuItem nodes become leaves whose command and icon depend on their
        /// Type. Duplicate labels are skipped case-insensitively.
        /// </summary>
        private static ManagedEditMenuData CreateEditMenuEntry(List<ManagedEditMenuData> parentMenuCollection, ECXDataTreeNode toolDataNode, int fileDimension)
        {
            const bool atm = true ;

            IECInstance toolInstance;
            // The pre-merge instance list, when present, keeps the original criteria and settings
            // that merging overrides would otherwise replace.
            ECInstanceList originalInstanceList = toolDataNode.OriginalECInstanceList;

            //  We really want the pre-MERGED instance list - if overrides are being applied, since we need the original
            //  criteria, etc.  If this instance list doesn't exist, we are in COMBINE mode, and should use the MERGED instance
            //  list - which is all we have.
            if (null != originalInstanceList)
                toolInstance = ECXDataTreeNode.GetECInstanceByClassName(originalInstanceList, BaseUIExtender.BaseClassName);
            else
                toolInstance = toolDataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

            if (null == toolInstance)
                return null;
            
            IECPropertyValue uiType = toolInstance.GetPropertyValue("UIType");

            if (uiType.StringValue.Equals("ContextContainer"))
            {
                // Load mode 1 limits how many nested, unnamed ContextContainer children may
                // contribute entries, through unNamedNodeAdded below.
                Boolean contextFolderLoadMode = (1 == ECInstanceHelper.GetInstanceIntValue(toolInstance, "ContextContainer.ContextFolderLoadMode", 0) ? true : false);
                IntPtr dgnFilePtr = toolDataNode.DgnFilePtr;
                // A hidden container contributes nothing, and none of its children are visited.
                if (!IsCriteriaTrue(toolInstance.GetPropertyValue("ContextContainer.ShowHideCriteria"), dgnFilePtr, true))
                {
                    if (s_showDebugEntries)
                        Bentley.MicroStation.WinForms.Utils.TraceString("Hiding", String.Format("ContextContainer {0}", toolDataNode.FullPath));
                    return null;
                }

                // Trace for mode 1 with nested containers C1 hidden, C2 visible and C3 visible:
                // C1's call returns null and its criteria fail, so the flag stays false; C2's
                // children are added by the recursive call and the flag becomes true; C3 is then
                // skipped.
                Boolean unNamedNodeAdded = false; // We can add 1 (only 1) unnamed context container folders without creating a duplicate entry
                foreach (ECXDataTreeNode currentNode in toolDataNode.Nodes)
                {
                    // Duplicates are checked against everything already in the parent collection,
                    // including entries added by earlier files or sibling containers.
                    if (ToolBoxManager.MenuContainsMatchingEntry(parentMenuCollection, currentNode.Name))
                    {
                        if (s_showDebugEntries)
                            Bentley.MicroStation.WinForms.Utils.TraceString("Ignoring Duplicate", currentNode.FullPath);
                    }
                    else
                    {
                        ECInstanceList originalCurrentInstanceList = currentNode.OriginalECInstanceList;

                        IECInstance currentInstance;
                        if (null != originalCurrentInstanceList) 
                            currentInstance = ECXDataTreeNode.GetECInstanceByClassName(originalCurrentInstanceList, BaseUIExtender.BaseClassName);
                        else
                            currentInstance = currentNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                        if (null == currentInstance)
                            continue;

                        string currentUiType = ECInstanceHelper.GetInstanceStringValue(currentInstance, "UIType", null);

                        if (unNamedNodeAdded && currentUiType.Equals("ContextContainer"))
                            continue;

                        // Calling into this recursive function so we can do the criteria checking & name-dup checking on the item.
                        ManagedEditMenuData menuEntry = ToolBoxManager.CreateEditMenuEntry(parentMenuCollection, currentNode, fileDimension);
                        // A non-null result is a menu or item and is added directly. A nested
                        // container always returns null, having already put its own children into
                        // parentMenuCollection.
                        if (null != menuEntry)
                        {
                            parentMenuCollection.Add(menuEntry);
                        }
                        else if (contextFolderLoadMode && currentUiType.Equals("ContextContainer"))
                        {
                            dgnFilePtr = currentNode.DgnFilePtr;
                            if (IsCriteriaTrue(currentInstance.GetPropertyValue("ContextContainer.ShowHideCriteria"), dgnFilePtr, true))
                                unNamedNodeAdded = true;
                        }
                    }
                }
            }
            else if (uiType.StringValue.Equals("ContextMenu"))
            {
                //  Should we show or hide this container
                IntPtr dgnFilePtr = toolDataNode.DgnFilePtr;
                // A hidden context menu returns null, so none of its submenu is built.
                if (!IsCriteriaTrue(toolInstance.GetPropertyValue("ContextMenu.ShowHideCriteria"), dgnFilePtr, true))
                {
                    if (s_showDebugEntries)
                        Bentley.MicroStation.WinForms.Utils.TraceString("Hiding", String.Format("ContextMenu {0}", toolDataNode.FullPath));
                    return null;
                }

                ManagedEditMenuData menuEntry = new ManagedEditMenuData();
                menuEntry.label = toolDataNode.Name;
                menuEntry.enabled = true;
                menuEntry.mark = (Byte)0;  // False
                menuEntry.commandNumber = 0;
                menuEntry.iconType = 0;
                menuEntry.iconId = 0;
                // Priority falls back to DefaultMenuPriority, 700, when the property is absent.
                menuEntry.priority = GetInstanceIntValue(toolInstance, "ContextMenu.Priority", DefaultMenuPriority);

                if (s_showDebugEntries)
                        Bentley.MicroStation.WinForms.Utils.TraceString("Populating", String.Format("ContextMenu {0}", toolDataNode.FullPath));

                //  Should we disable this entry for validity?
                dgnFilePtr = toolDataNode.DgnFilePtr;
                // A failed enable/disable criterion keeps the menu but marks it disabled; its
                // children are still built.
                if (!IsCriteriaTrue(toolInstance.GetPropertyValue("ContextMenu.EnableDisableCriteria"), dgnFilePtr, true))
                {
                    if (s_showDebugEntries)
                            Bentley.MicroStation.WinForms.Utils.TraceString("   Disabling", String.Format("ContextMenu {0}", toolDataNode.FullPath));
                    menuEntry.enabled = false;
                }

                // Creates the child list, sized to the child count, when none exists.
                if (null == menuEntry.childItems)
                    menuEntry.childItems = new List<ManagedEditMenuData>(toolDataNode.Nodes.Count);

                foreach (ECXDataTreeNode subToolDataNode in toolDataNode.Nodes)
                {
                    // Duplicates are checked only among this menu's own children, so the same
                    // label may appear in different submenus.
                    if (ToolBoxManager.MenuContainsMatchingEntry(menuEntry.childItems, subToolDataNode.Name))
                    {
                        if (s_showDebugEntries)
                            Bentley.MicroStation.WinForms.Utils.TraceString("Ignoring Duplicate", String.Format("menu item {0}", subToolDataNode.FullPath));
                    }
                    else
                    {
                        ManagedEditMenuData subMenuEntry = ToolBoxManager.CreateEditMenuEntry(menuEntry.childItems, subToolDataNode, fileDimension);
                        if (null != subMenuEntry)
                        {
                            menuEntry.childItems.Add(subMenuEntry);
                        }
                    }
                }
                return menuEntry;
            }
            else if (uiType.StringValue.Equals("ContextMenuItem"))
            {
                //  Should we show or hide this container
                IntPtr dgnFilePtr = toolDataNode.DgnFilePtr;
                // A hidden item returns null before any command or icon data is read.
                if (!IsCriteriaTrue(toolInstance.GetPropertyValue("ContextMenuItem.ShowHideCriteria"), dgnFilePtr, true))
                {
                    if (s_showDebugEntries)
                        Bentley.MicroStation.WinForms.Utils.TraceString("Hiding", String.Format("ContextMenuItem {0}", toolDataNode.FullPath));
                    return null;
                }

                ManagedEditMenuData menuEntry = new ManagedEditMenuData();
                menuEntry.label = toolDataNode.Name;
                menuEntry.mark = (Byte)0;  // False
                menuEntry.commandNumber = 0;
                menuEntry.iconType = 0;
                menuEntry.iconId = 0;
                // Priority defaults to DefaultMenuPriority, 700, as for context menus.
                menuEntry.priority = GetInstanceIntValue(toolInstance, "ContextMenuItem.Priority", DefaultMenuPriority);
                menuEntry.enabled = true;

                if (s_showDebugEntries)
                    Bentley.MicroStation.WinForms.Utils.TraceString("Populating", String.Format("-ContextMenuItem {0}", toolDataNode.FullPath));

                //  Should we disable this entry for validity?
                dgnFilePtr = toolDataNode.DgnFilePtr;
                // Failing the enable/disable criteria leaves the item in the menu but disabled.
                if (!IsCriteriaTrue(toolInstance.GetPropertyValue("ContextMenuItem.EnableDisableCriteria"), dgnFilePtr, true))
                {
                    if (s_showDebugEntries)
                       Bentley.MicroStation.WinForms.Utils.TraceString("  Disabling", String.Format("ContextMenuItem {0}", toolDataNode.FullPath));
                    menuEntry.enabled= false;
                }
                // The mark stays 0 unless a MarkExpression evaluates to something usable. A bool
                // true gives 2 and false gives 1. An int is stored as a byte. Anything else is
                // parsed as text, and only 1 to 5 are kept, so "3" gives 3 while "7" leaves 0.
                // Parse failures are swallowed by the empty catch, which also leaves 0.
                Object entryMarkEvaluatedObject = null;
                //  Should we mark this entry (check box), we have to evaluate the mark expression
                string markExpression = ECInstanceHelper.GetInstanceStringValue(toolInstance, "ContextMenuItem.MarkExpression", null);
                if (!String.IsNullOrEmpty(markExpression))
                {
                    StringCollection symbolSetCollection = new StringCollection();
                    // An inline expression is tried first. When GetInlineExpression yields
                    // nothing, the text is treated as the name of an expression stored in the
                    // node's file.
                    string inlineMarkExpression = TemplateExtensionManager.GetInlineExpression(markExpression, symbolSetCollection);
                    if (!String.IsNullOrEmpty(inlineMarkExpression))
                        entryMarkEvaluatedObject = Bentley.Internal.MicroStation.NamedExpressionManager.EvaluateExpression(inlineMarkExpression, null, symbolSetCollection);
                    else 
                    {
                        NamedExpression namedExpression = Bentley.Internal.MicroStation.NamedExpressionManager.GetExpressionByNameAndFilePtr(markExpression, toolDataNode.DgnFilePtr, false);
                        if (null != namedExpression)
                            entryMarkEvaluatedObject = Bentley.Internal.MicroStation.NamedExpressionManager.EvaluateExpression(namedExpression.Expression, null, namedExpression.RequiredSymbolSets);
                    }

                    try
                    {
                        if (null != entryMarkEvaluatedObject)
                        {
                            if (entryMarkEvaluatedObject.GetType() == typeof(bool))
                            {
                                if (atm == (bool)entryMarkEvaluatedObject)
                                    menuEntry.mark = (Byte)2;  // True
                                else
                                    menuEntry.mark = (Byte)1;  // False
                            }
                            else if (entryMarkEvaluatedObject.GetType() == typeof(int))  
                            {
                                menuEntry.mark = (Byte)(int)entryMarkEvaluatedObject;
                            }
                            else // Our case is string
                            {
                                int tempValue = Int32.Parse(entryMarkEvaluatedObject.ToString(), System.Globalization.NumberFormatInfo.InvariantInfo);
                                //  Filter off the Undefined state
                                if (tempValue == 1 || tempValue == 2 || tempValue == 3 || tempValue == 4 || tempValue == 5)
                                    menuEntry.mark = (Byte)tempValue; 
                                // else 0 = MenuItemMarkUnset, OK too
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // The item Type decides the command. Type 2 activates a tool by path and takes its
                // icon from that tool. Type 3 runs a command string with its own icon. Type 4
                // refers to an application tool. Any other Type, or a Type 2 item without a tool
                // path, ends in null.
                UInt32 userMenuItemType = (UInt32)GetInstanceIntValue(toolInstance, "ContextMenuItem.Type", 0); // CMDATA_CMDMENUTYPE_UNKNOWN
                switch(userMenuItemType)
                {
                    case 2: // COMMAND_NAME_TO_DISPATCH .ustation equivalent
                        IECPropertyValue toolPath = toolInstance.GetPropertyValue("ContextMenuItem.ToolMenuItem.ToolPath");
                        if ((null != toolPath) && !toolPath.IsNull)
                        {
                            // For tool path "Drawing\Lines" the command becomes "CUSTOMIZE
                            // ACTIVATE TOOL Drawing\Lines", the same form PopulateMenuItemData
                            // uses.
                            menuEntry.unparsed = "CUSTOMIZE ACTIVATE TOOL " + toolPath.StringValue;
    
                            //  We need to get the Show/Hide and Icon criteria for the tool
                            ECXDataTreeNode namedToolNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(toolPath.StringValue, null);
                            // If the tool is not found, the item is still returned with its
                            // command but without an icon.
                            if (null != namedToolNode)
                            {
                                IECInstance referencedToolInstance = namedToolNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                                if (null != referencedToolInstance)
                                {
                                    dgnFilePtr = namedToolNode.DgnFilePtr;
                                    // A hidden referenced tool hides the whole menu item, not just
                                    // its icon.
                                    if (!IsCriteriaTrue(referencedToolInstance.GetPropertyValue("NamedTool.ShowHideCriteria"), dgnFilePtr, true))
                                    {
                                    if (s_showDebugEntries)
                                        Bentley.MicroStation.WinForms.Utils.TraceString("Hiding Referenced Tool", namedToolNode.FullPath);
                                        return null;
                                    }
                                    IECPropertyValue toolUiType = referencedToolInstance.GetPropertyValue("UIType");
                                    // NamedTool tools take their icon through
                                    // SetNamedToolMenuData; ApplicationToolRef tools take the
                                    // owner as the command task and the resource type through
                                    // SetRscToolMenuData.
                                    if (toolUiType.StringValue.Equals("NamedTool"))
                                    {
                                        SetNamedToolMenuData(menuEntry, namedToolNode, referencedToolInstance);
                                    }
                                    else if (toolUiType.StringValue.Equals("ApplicationToolRef"))
                                    {
                                        IECValueContainer rscIconStructValueReferencedToolProperty = referencedToolInstance.GetPropertyValue("ApplicationToolRef.RscIcon") as IECValueContainer;
                                        ToolBoxManager.SetRscToolMenuData(menuEntry, rscIconStructValueReferencedToolProperty, false);
                                        IECPropertyValue rscType = rscIconStructValueReferencedToolProperty.GetPropertyValue("RscType");
                                        if (null != rscType)
                                        {
                                            menuEntry.rscType = (UInt32)rscType.IntValue;
                                        }
                                    }
                                }
                            }
                            return menuEntry;
                        }
                        // Reached only when ToolPath is missing, so the method returns null.
                        break;
                    case 3: // CMDATA_CMDMENUTYPE_CMDMENUITEM
                        // The command string defaults to empty when CmdString is absent; the item
                        // is returned whether or not an icon is found.
                        menuEntry.unparsed = GetInstanceString(toolInstance, "ContextMenuItem.CmdMenuItem.ProcessingData.CmdString");

                        IECPropertyValue namedToolType = toolInstance.GetPropertyValue("ContextMenuItem.CmdMenuItem.Icon.NamedToolType");

                        if ((null != namedToolType) && !namedToolType.IsNull)
                        {
                            // Resource icons pass isNamedTool true, so the Owner becomes the icon
                            // task but not the command task.
                            if (namedToolType.StringValue.Equals("RscIcon") || namedToolType.StringValue.Equals("ModRscIcon"))
                            {
                                IECValueContainer rscIconStructValueProperty = toolInstance.GetPropertyValue("ContextMenuItem.CmdMenuItem.Icon.RscIcon") as IECValueContainer;
                                ToolBoxManager.SetRscToolMenuData(menuEntry, rscIconStructValueProperty, true);
                            }
                            else if (namedToolType.StringValue.Equals("BitMapIcon"))  // Bitmap def
                            {
                                IECPropertyValue bitMapType = toolInstance.GetPropertyValue("ContextMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapType");
                                IECPropertyValue bitMapName = toolInstance.GetPropertyValue("ContextMenuItem.CmdMenuItem.Icon.BitMapIcon.BitMapName");
                                if ((null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                                {
                                    if (!bitMapType.IsNull && (null != bitMapType))
                                        menuEntry.iconType = (UInt32)bitMapType.IntValue;
                                    else
                                        menuEntry.iconType = (UInt32)BitmapIconType; // CMDATA_CMDICON_BITMAP
                                    menuEntry.iconName = bitMapName.StringValue;
                                }
                            }
                        }
                        return menuEntry;
                    // An application tool reference needs its RscIcon struct; without it the item
                    // is dropped. Passing isNamedTool false makes Owner the command task and
                    // CmdNum the command number.
                    case 4: // CMDATA_CMDMENUTYPE_APPLTREFMENUITEM
                        {
                            IECValueContainer rscIconStructValueProperty = toolInstance.GetPropertyValue("ContextMenuItem.ApplicationToolRef.RscIcon") as IECValueContainer;
                            if (null != rscIconStructValueProperty)
                            {
                                ToolBoxManager.SetRscToolMenuData(menuEntry, rscIconStructValueProperty, false);
                                IECPropertyValue rscType = rscIconStructValueProperty.GetPropertyValue("RscType");
                                if (null != rscType)
                                {
                                    menuEntry.rscType = (UInt32)rscType.IntValue;
                                }
                                return menuEntry;
                            }
                        }
                        break;
                }
            }
            // Unknown UITypes, flattened containers and rejected Type 2 or 4 items all end here
            // with null.
            return null;
        }

        /// <summary>
        /// Returns true when any entry's label equals the name under the current culture ignoring
        /// case, so "Copy" and "copy" count as duplicates. An empty list returns false.
        /// </summary>
        private static bool MenuContainsMatchingEntry(List<ManagedEditMenuData> parentMenuCollection, string name)
        {
            List<ManagedEditMenuData>.Enumerator enumerator = parentMenuCollection.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    if (string.Equals(enumerator.Current.label, name, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                } while (enumerator.MoveNext());
            }             
            return false;
        }

        /// <summary>
        /// Copies a resource-icon struct into a managed menu entry. For non-named tools, Owner
        /// becomes the command task and CmdNum the command number. The icon task comes from
        /// IconOwner, else Owner for named tools, else the command task. Whenever the struct has an
        /// IconType value the entry uses IconRscType, not the stored value. The icon id is copied
        /// when present.
        /// </summary>
        private static void SetRscToolMenuData(ManagedEditMenuData menuData, IECValueContainer rscIconStructValue, bool isNamedTool)
        {
            if (null != rscIconStructValue)
            {
                IECPropertyValue rscType = rscIconStructValue.GetPropertyValue("RscType");
                IECPropertyValue iconType = rscIconStructValue.GetPropertyValue("IconType");
                IECPropertyValue iconId = rscIconStructValue.GetPropertyValue("IconID");
                IECPropertyValue owner = rscIconStructValue.GetPropertyValue("Owner");
                IECPropertyValue iconOwner = rscIconStructValue.GetPropertyValue("IconOwner");
                IECPropertyValue rscId = rscIconStructValue.GetPropertyValue("RscId");
                IECPropertyValue cmdNum = rscIconStructValue.GetPropertyValue("CmdNum");

                if (!isNamedTool)
                {
                    if ((null != owner) && !owner.IsNull && (owner.StringValue.Length > 0))
                        menuData.commandTask = owner.StringValue;

                    if ((null != cmdNum) && !cmdNum.IsNull)
                        menuData.commandNumber = (UInt32)cmdNum.IntValue;
                }

                // Example: a non-named tool with Owner "APP" and no IconOwner gets command task
                // "APP" and, through the last branch, icon task "APP".
                if ((null != iconOwner) && !iconOwner.IsNull && (iconOwner.StringValue.Length > 0))
                    menuData.iconTask = iconOwner.StringValue;
                else if (isNamedTool)
                {
                    if ((null != owner) && !owner.IsNull && (owner.StringValue.Length > 0))
                        menuData.iconTask = owner.StringValue;
                }
                else if (null != menuData.commandTask)
                    menuData.iconTask = menuData.commandTask;
                
                if ((null != iconType) && !iconType.IsNull)
                    menuData.iconType = (UInt32)IconRscType; 
                
                if ((null != iconId) && !iconId.IsNull)
                    menuData.iconId = iconId.IntValue;
            }
        }

        /// <summary>
        /// Sets a named tool's icon on a managed entry: resource icons go through
        /// SetRscToolMenuData as a named tool. Any other icon type is read as a bitmap and also
        /// gets a tool-activation command built from the tool node's full path.
        /// </summary>
        private static void SetNamedToolMenuData(ManagedEditMenuData menuData, ECXDataTreeNode toolDataNode, IECInstance toolInstance)
        {
            IECPropertyValue namedToolType = toolInstance.GetPropertyValue("NamedTool.Icon.NamedToolType");
            if ((null != namedToolType) && !namedToolType.IsNull)
            {
                if (namedToolType.StringValue.Equals("RscIcon") || namedToolType.StringValue.Equals("ModRscIcon"))
                {
                    IECValueContainer rscIconStructValueProperty = toolInstance.GetPropertyValue("NamedTool.Icon.RscIcon") as IECValueContainer;
                    ToolBoxManager.SetRscToolMenuData(menuData, rscIconStructValueProperty, true);
                }
                else  // Bitmap def
                {
                    // The bitmap type is assigned unconditionally, while the name is copied only
                    // when non-empty.
                    IECPropertyValue bitMapType = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapType");
                    menuData.iconType = (UInt32)bitMapType.IntValue;
                    IECPropertyValue bitMapName = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapName");
                    if ((null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                    {
                        menuData.iconName = bitMapName.StringValue;
                    }
                    //  Input this command anyway, this node can be referenced in a menu or other location
                    menuData.unparsed = "CUSTOMIZE ACTIVATE TOOL " + toolDataNode.FullPath;
                }
            }
        }

        /// <summary>
        /// Fills a native task icon from a resource-icon struct. The id comes from IconID, else
        /// RscId, and the type is always IconRscType. The task comes from IconOwner, else Owner,
        /// each only when its string is non-empty. A null struct changes nothing.
        /// </summary>
        private static unsafe void SetTreeRscIcon(toolData* toolDataP, IECValueContainer rscIconStructProperty)
        {
            if (null != rscIconStructProperty)
            {
                IECPropertyValue rscType = rscIconStructProperty.GetPropertyValue("RscType");
                IECPropertyValue rscId = rscIconStructProperty.GetPropertyValue("RscId");
                IECPropertyValue owner = rscIconStructProperty.GetPropertyValue("Owner");
                IECPropertyValue iconOwner = rscIconStructProperty.GetPropertyValue("IconOwner");
                IECPropertyValue iconType = rscIconStructProperty.GetPropertyValue("IconType");
                IECPropertyValue iconId = rscIconStructProperty.GetPropertyValue("IconID");

                if ((null != iconId) && !iconId.IsNull)
                    toolDataP->taskIconData.iconId = iconId.IntValue;
                else if ((null != rscId) && !rscId.IsNull)
                    toolDataP->taskIconData.iconId = rscId.IntValue;

                toolDataP->taskIconData.iconType = (UInt32)IconRscType; // All Dgnlib IID Rsc Types are icon resources

                if ((null != iconOwner) && !String.IsNullOrEmpty(iconOwner.StringValue))
                    toolDataP->taskIconData.iconTaskId = ToolBoxManager.GetReturnStringPointer(iconOwner.StringValue);
                else if ((null != owner) && !String.IsNullOrEmpty(owner.StringValue))
                    toolDataP->taskIconData.iconTaskId = ToolBoxManager.GetReturnStringPointer(owner.StringValue);
            }
        }

        /// <summary>
        /// Copies a named tool's display and tool-type values, default 0, into the task icon and
        /// then takes the icon from its RscIcon struct or, for any other icon type, from its
        /// BitMapIcon struct.
        /// </summary>
        private static unsafe void SetTaskIconFromNameTool(toolData* toolDataP, IECInstance toolInstance)
        {
            IECPropertyValue namedToolType = toolInstance.GetPropertyValue("NamedTool.Icon.NamedToolType");

            if ((null != namedToolType) && !namedToolType.IsNull)
            {
                string gstKeyin = "NamedTool.ToolDisplay";
                toolDataP->taskIconData.display = ECInstanceHelper.GetInstanceIntValue(toolInstance, gstKeyin, 0);
                string nameToolPropName = "NamedTool.ToolType";
                toolDataP->taskIconData.type = ECInstanceHelper.GetInstanceIntValue(toolInstance, nameToolPropName, 0);

                if (namedToolType.StringValue.Equals("RscIcon") || namedToolType.StringValue.Equals("ModRscIcon"))
                {
                    IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("NamedTool.Icon.RscIcon") as IECValueContainer;
                    SetTreeRscIcon(toolDataP, rscIconStructProperty);
                }
                else // Bitmap def
                {
                    IECValueContainer bitmapIconStructProperty = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon") as IECValueContainer;
                    SetTreeBitmapIcon(toolDataP, bitmapIconStructProperty);
                }
            }
        }
        /// <summary>
        /// Sets a bitmap task icon only when a BitMapType property exists and BitMapName is
        /// non-empty; a null type value falls back to BitmapIconType.
        /// </summary>
        private static unsafe void SetTreeBitmapIcon(toolData* toolDataP, IECValueContainer rscIconStructProperty)
        {
            IECPropertyValue bitMapType = rscIconStructProperty.GetPropertyValue("BitMapType");
            if (null != bitMapType)
            {
                IECPropertyValue bitMapName = rscIconStructProperty.GetPropertyValue("BitMapName");

                if ((null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                {
                    if (bitMapType.IsNull)
                        toolDataP->taskIconData.iconType = (UInt32)BitmapIconType;
                    else
                        toolDataP->taskIconData.iconType = (UInt32)bitMapType.IntValue;
                    toolDataP->taskIconData.iconNameP = ToolBoxManager.GetReturnStringPointer(bitMapName.StringValue);
                }
            }
        }

        /// <summary>
        /// Thin wrappers over ECInstanceHelper; GetInstanceString returns an empty string for a
        /// missing value, unlike GetInstanceStringPointer, which gives a null pointer.
        /// </summary>
        private static int GetInstanceIntValue(IECInstance ecInstance, string accessString, int defaultValue)
        {
            return ECInstanceHelper.GetInstanceIntValue(ecInstance, accessString, defaultValue);
        }

        private static bool GetInstanceBoolValue(IECInstance ecInstance, string accessString, bool defaultValue)
        {
            return ECInstanceHelper.GetInstanceBoolValue(ecInstance, accessString, defaultValue);
        }

        private static string GetInstanceString(IECInstance ecInstance, string accessString)
        {
            return ECInstanceHelper.GetInstanceStringValue(ecInstance, accessString, String.Empty);
        }

        /// <summary>
        /// Looks up a task node by path in the task tree and returns its
        /// ToolContainer.MainTaskPath. It returns null when the path is empty or the tree, node or
        /// instance is missing, and an empty string when the property is absent.
        /// </summary>
        private static string GetMainTaskPathFromWorkflowNode(string taskPath)
        {
            if (String.IsNullOrEmpty(taskPath))
                return null;

            ECXDataTree treeToUse = TemplateExtensionManager.TaskDataTree;
            if (null == treeToUse)
                return null;

            ECXDataTreeNode toolDataNode = treeToUse.FindNodeByPath(taskPath, null);
            if (null == toolDataNode)
                return null;

            IECInstance toolInstance = toolDataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null == toolInstance)
                return null;

            return ECInstanceHelper.GetInstanceStringValue(toolInstance, "ToolContainer.MainTaskPath", string.Empty);
        }

        /// <summary>
        /// Descends through first children to the first leaf, for example Task to Group to ToolA,
        /// and takes that leaf's icon data. A ToolContainer leaf gives nothing. A NamedToolRef is
        /// resolved in the toolbox tree and read as a named tool. A NamedTool is read directly, and
        /// an ApplicationToolRef supplies its resource icon.
        /// </summary>
        private static unsafe void SetTaskIconDataFromFirstChildTool(toolData* toolDataP, ECXDataTreeNode dataNode)

        {
            while (dataNode.GetNodeCount(false) > 0)
            {
                dataNode = dataNode.Nodes[0]; // get the first child node as owner of the task icon
            }
            IECInstance toolInstance;
            // The pre-merge list keeps the leaf's original settings; without it only the merged
            // instance is available.
            ECInstanceList originalInstanceList = dataNode.OriginalECInstanceList;

            //  We really want the pre-MERGED instance list - if overrides are being applied, since we need the original
            //  criteria, etc.  If this instance list doesn't exist, we are in COMBINE mode, and should use the MERGED instance
            //  list - which is all we have.
            if (null != originalInstanceList)
                toolInstance = ECXDataTreeNode.GetECInstanceByClassName(originalInstanceList, BaseUIExtender.BaseClassName);
            else
                toolInstance = dataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

            if (null != toolInstance)
            {
                IECPropertyValue uiType = toolInstance.GetPropertyValue("UIType");
                if (uiType.StringValue.Equals("ToolContainer"))
                    return;
                if (uiType.StringValue.Equals("NamedToolRef"))
                {
                    string toolPath = ECInstanceHelper.GetInstanceStringValue(toolInstance, "NamedToolRef.ToolPath", null);
                    if (!String.IsNullOrEmpty(toolPath))
                    {
                        // The reference is resolved in the toolbox tree, again preferring the
                        // referenced tool's pre-merge instance list.
                        ECXDataTreeNode toolDataNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(toolPath, null);
                        if (null != toolDataNode)
                        {
                            ECInstanceList toolOriginalInstanceList = toolDataNode.OriginalECInstanceList;
                            if (null != toolOriginalInstanceList)
                                toolInstance = ECXDataTreeNode.GetECInstanceByClassName(toolOriginalInstanceList, BaseUIExtender.BaseClassName);
                            else
                                toolInstance = toolDataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

                            if (null != toolInstance)
                            {   // set task icons
                                ToolBoxManager.SetTaskIconFromNameTool(toolDataP, toolInstance);
                            }
                        }
                    }
                }
                else if (uiType.StringValue.Equals("NamedTool"))
                {   // set task icons
                    ToolBoxManager.SetTaskIconFromNameTool(toolDataP, toolInstance);
                }
                else if (uiType.StringValue.Equals("ApplicationToolRef"))
                {
                    IECValueContainer rscIconStructValueProperty = toolInstance.GetPropertyValue("ApplicationToolRef.RscIcon") as IECValueContainer;
                    ToolBoxManager.SetTreeRscIcon(toolDataP, rscIconStructValueProperty);
                }
            }
        }

        /// <summary>
        /// Sets a task's icon from its own ToolContainer.Icon when an icon type is defined, and
        /// otherwise from its first child through SetTreeTaskIconFromFirstChildTool. The
        /// verbose-task title bar and intro string are applied only when the task has its own icon
        /// type.
        /// </summary>
        private static unsafe void SetTaskIcon(IECInstance toolInstance, toolData* toolDataP, guiTreeNode* pNode, ECXDataTreeNode dataNode)
        {
            IECPropertyValue rscIconProperty = toolInstance.GetPropertyValue("ToolContainer.Icon.NamedToolType");

            if ((null != rscIconProperty) && !rscIconProperty.IsNull)
            {
                IECValueContainer rscIconStructValue;
                rscIconStructValue = toolInstance.GetPropertyValue("ToolContainer.Icon") as IECValueContainer;
                if (null != rscIconStructValue)
                {
                    // Set the task icon Data with the icon type
                    SetTreeIconData(pNode, toolDataP, rscIconStructValue);
                }

                // A verbose task shows a title bar, and its intro string is the MainTaskPath when
                // that is non-empty.
                if (ECInstanceHelper.GetInstanceBoolValue(toolInstance, "ToolContainer.VerboseTask", false)) // GUI_TREECOM_ATTR_VERBOSE
                {
                    toolDataP->commonAttributes.displayTitleBar = 1;
                    string mainTaskPath = ECInstanceHelper.GetInstanceStringValue(toolInstance, "ToolContainer.MainTaskPath", null);
                    if (!String.IsNullOrEmpty(mainTaskPath))
                    {
                        toolDataP->introStringP = ToolBoxManager.GetReturnStringPointer(mainTaskPath);
                    }
                }
            }
            else
            {   // we don't have a defined image
                // peek at the first tool container and use its data
                if (dataNode.Nodes.Count > 0)
                {
                    SetTreeTaskIconFromFirstChildTool(pNode, toolDataP, dataNode.Nodes[0]);
                }
            }
            return;
        }

        /// <summary>
        /// Builds the list of task roots from the semicolon-separated MS_GUITASKTREEROOT variable.
        /// Entries that are not file-like paths are kept as task paths. Existing files are read as
        /// XML lists of root paths. Directories, missing files and entries whose checks throw are
        /// kept literally. Returns null when the variable is undefined or nothing results.
        /// </summary>
        internal static string[] GetGuiTaskRoots()
        {
            List<String> tentativeRootSortedList = new List<String>();
            string expandedGUITaskRoot = MdlConfigVar.GetExpandedConfigVar("MS_GUITASKTREEROOT");
            const bool verifyFileWhenPresent = true;

            if (null != expandedGUITaskRoot)
            {
                // Empty segments, as in "A;;B", are kept as empty strings;
                // GenerateMergedListOfTreeNodes later ignores empty roots.
                string[] tentativeRootSortedArray = expandedGUITaskRoot.Split(';');

                for (int i = 0; i < tentativeRootSortedArray.Length; i++)
                {
                    string rootItem = tentativeRootSortedArray[i];
                    if (!ToolBoxManager.IsValidFileFormat(rootItem))
                    {
                        tentativeRootSortedList.Add(rootItem);
                        continue;
                    }
                    try
                    {
                        FileInfo fileInfo = new FileInfo(rootItem);
                        // verifyFileWhenPresent is true, so this branch is taken only when the
                        // file or directory exists.
                        if ((null != fileInfo) && verifyFileWhenPresent == fileInfo.Exists)
                        {
                            // A file is replaced by the TaskPath entries it lists, while a
                            // directory path is kept as a root.
                            if ((FileAttributes.Directory != (File.GetAttributes(rootItem) & FileAttributes.Directory)))
                            {
                                GetRootPathsFromFile(tentativeRootSortedList, rootItem);
                            }
                            else  // It's a directory
                                tentativeRootSortedList.Add(rootItem);
                        }
                        else
                        {
                            tentativeRootSortedList.Add(rootItem);
                        }
                    }
                    catch (System.Exception) // Add it anyway - old users may not have files on disk
                    {
                        // Any exception, including an XML parse error passed up from
                        // GetRootPathsFromFile, keeps the raw entry in the list.
                        tentativeRootSortedList.Add(rootItem);
                    }
                }
                if (tentativeRootSortedList.Count > 0)
                    return tentativeRootSortedList.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Packs a criteria string and file name into a native criteria block for later evaluation.
        /// Null, empty, the localized None label and the literal "None" (ignoring case) all return
        /// null, which the menu populators treat as no criteria. The block is not freed here; it is
        /// stored in the native structures the callers fill.
        /// </summary>
        internal static unsafe uicriteria* SetCriteriaData(IECPropertyValue criteriaProperty, string dgnFileName)
        {
            if ((null != criteriaProperty) && !criteriaProperty.IsNull && !String.IsNullOrEmpty(criteriaProperty.StringValue))
            {
                // If criteria not set, exit
                if (0 == String.Compare(TemplateExtensionManager.GetLocalizedString("LABEL_None"), criteriaProperty.StringValue, ignoreCase:(true)))
                    return null;

                // If criteria not set, exit
                if (0 == String.Compare("None", criteriaProperty.StringValue, ignoreCase:(true)))
                    return null;

                uicriteria *uiCriteriaP = (uicriteria *) global::Module1.dlmSystem_mdlCallocWithDescr(1, 8, global::Module1.mdlSystem_getUstnMdlDesc());
                uiCriteriaP->criteriaP = ToolBoxManager.GetReturnStringPointer(criteriaProperty.StringValue);
                uiCriteriaP->dgnfileP = ToolBoxManager.GetReturnStringPointer(dgnFileName);
                return uiCriteriaP;
            }
            return null;
        }

        /// <summary>
        /// Turns the TraceString output of the popup-menu builders on or off for all later calls.
        /// </summary>
        public static void SetContextMenuDebug(bool showDebugEntries)
        {
            s_showDebugEntries = showDebugEntries;
        }

        /// <summary>
        /// Follows TaskRef links in the task tree, or MainTaskRef links in the main task tree,
        /// until it reaches a node without a reference path, and returns that node. It returns null
        /// when a target is missing, when a reference points to the node itself or one of its
        /// ancestors, when a target is visited twice, when no instance exists, or when the node
        /// lies in another tree.
        /// </summary>
        public static ECXDataTreeNode GetEffectiveTaskContainerNode(ECXDataTreeNode taskDataNode, IECInstance taskInstance)
        {
            // Holds reference targets already followed, compared case-insensitively, so loops
            // between branches end instead of repeating.
            HashSet<string> visitedTaskPaths = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            while (null != taskDataNode)
            {
                // A caller's instance is used only for the first node; later hops look up the
                // target's own instance, preferring its pre-merge list.
                if (null == taskInstance)
                {
                    ECInstanceList taskOriginalInstanceList = taskDataNode.OriginalECInstanceList;
                    if (null != taskOriginalInstanceList)
                        taskInstance = ECXDataTreeNode.GetECInstanceByClassName(taskOriginalInstanceList, BaseUIExtender.BaseClassName);
                    else
                        taskInstance = taskDataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);                    

                    if (null == taskInstance)
                        return null;
                }

                string taskPath = string.Empty;
                if (taskDataNode.ParentTree == TemplateExtensionManager.TaskDataTree) 
                { 
                    // A task-tree node without a TaskRef.TaskPath, including any ordinary task
                    // container, is its own effective container.
                    taskPath = ECInstanceHelper.GetInstanceStringValue(taskInstance, "TaskRef.TaskPath", null);
                    if (String.IsNullOrEmpty(taskPath))
                        return taskDataNode;

                    ECXDataTreeNode refNode = TemplateExtensionManager.TaskDataTree.FindNodeByPath(taskPath, null);

                    if (null == refNode)  // Ref item of type TaskRef points to an unloaded Dgnlib
                        break;
                    else
                    {   // Reset for next pass 
                        // The trailing backslashes keep "Tools" from matching "Tools2": node "A\B"
                        // referring to "A" gives "A\B\" starting with "A\", so it returns null,
                        // while a reference to "AB" passes.
                        if ((taskDataNode.FullPath + @"\").StartsWith(refNode.FullPath + @"\", StringComparison.CurrentCultureIgnoreCase))
                            return null;   // A\.\B\A  situation
                        // Example loop: A refers to B and B refers to A. Starting at A, B is
                        // added; at B, A is added; back at A, adding B fails and null is returned.
                        if (!visitedTaskPaths.Add(refNode.FullPath))
                            return null;   // reference loop between branches

                        // Clearing the instance makes the next pass load the target node's own
                        // instance.
                        taskInstance = null;
                        taskDataNode = refNode;
                        continue;
                    }
                }
                else if (taskDataNode.ParentTree == TemplateExtensionManager.MainTaskDataTree)
                {
                    // Main task nodes follow MainTaskRef.MainTaskPath with the same self, ancestor
                    // and loop checks as task references.
                    string mainTaskTreeNodePath = ECInstanceHelper.GetInstanceStringValue(taskInstance, "MainTaskRef.MainTaskPath", null);
                    if (String.IsNullOrEmpty(mainTaskTreeNodePath))
                        return taskDataNode;

                    ECXDataTreeNode refMainTaskNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPath(mainTaskTreeNodePath, null);

                    if (null == refMainTaskNode)  // Ref item of type MainTaskRef points to an unloaded Dgnlib
                        break;
                    else
                    {   // Reset for next pass 
                        if ((taskDataNode.FullPath + @"\").StartsWith(refMainTaskNode.FullPath + @"\", StringComparison.CurrentCultureIgnoreCase))
                            return null;   // A\.\B\A  situation
                        if (!visitedTaskPaths.Add(refMainTaskNode.FullPath))
                            return null;   // reference loop between branches

                        taskInstance = null;
                        taskDataNode = refMainTaskNode;
                        continue;
                    }
                }

                // Catch-all for nothing matched
                break;
            }
            // Reached when a target is missing or the node's tree is neither task tree.
            return null;
        }

        /// <summary>
        /// Fills a native tool's command and icon identity from a resource-icon struct. Missing
        /// RscId and RscType count as 0. For named tools, command resource types become
        /// NamedToolCmdType with resource id 0, named and popup types pass through, and any other
        /// type is handled as a non-named tool. ItemArg, when present, becomes the command number.
        /// </summary>
        public static unsafe void SetRscToolData(toolData* toolDataP, IECValueContainer rscIconStructValue, bool isNamedTool)
        {
            if (null != rscIconStructValue)
            {
                IECPropertyValue rscType = rscIconStructValue.GetPropertyValue("RscType");
                IECPropertyValue iconType = rscIconStructValue.GetPropertyValue("IconType");
                IECPropertyValue iconId = rscIconStructValue.GetPropertyValue("IconID");
                IECPropertyValue owner = rscIconStructValue.GetPropertyValue("Owner");
                IECPropertyValue iconOwner = rscIconStructValue.GetPropertyValue("IconOwner");
                IECPropertyValue rscId = rscIconStructValue.GetPropertyValue("RscId");
                IECPropertyValue itemArg = rscIconStructValue.GetPropertyValue("ItemArg");

                int resourceId;
                if ((null != rscId) && !rscId.IsNull)
                    resourceId  = rscId.IntValue;
                else
                    resourceId = 0;

                int resType;
                if ((null != rscType) && !rscType.IsNull)
                    resType = rscType.IntValue;
                else
                    resType = 0;

                // Example: a named tool with RscType CommandRscType, RscId 12 and no IconID ends
                // with cmdType NamedToolCmdType, resourceId 0 and icon id 0.
                int cmdType = resType;
                if (isNamedTool)
                {
                    switch (resType)
                    {
                    case CommandRscType:
                    case CommandRscTypeAlternate:
                        cmdType = NamedToolCmdType;
                        resourceId = 0;
                        break;
                    case NamedToolCmdType:
                    case PopupRscType:
                        break;
                    // Unsupported types drop the named-tool handling, so Owner becomes the command
                    // task below and is not used as the icon-owner fallback.
                    default: // unsupported resource type for the GUI: keep the command task and other data
                        isNamedTool = false;
                        break;
                    }
                }

                // Only non-named tools, including demoted ones, take Owner as their command task.
                if (!isNamedTool)
                {
                    if ((null != owner) && !owner.IsNull && (owner.StringValue.Length > 0))
                        toolDataP->toolIdData.cmdTask = ToolBoxManager.GetReturnStringPointer(owner.StringValue);
                }

                // IconOwner wins; Owner is an icon-owner fallback only for tools still handled as
                // named.
                if ((null != iconOwner) && !iconOwner.IsNull && (iconOwner.StringValue.Length > 0))
                    toolDataP->taskIconData.iconTaskId = ToolBoxManager.GetReturnStringPointer(iconOwner.StringValue);
                else if (isNamedTool && (null != owner) && !owner.IsNull && (owner.StringValue.Length > 0))
                    toolDataP->taskIconData.iconTaskId = ToolBoxManager.GetReturnStringPointer(owner.StringValue);
                
                if ((null != iconType) && !iconType.IsNull)
                    toolDataP->taskIconData.iconType = (UInt32)iconType.IntValue;

                // Without IconID the icon id falls back to the resource id, which may already have
                // been cleared to 0 above.
                if ((null != iconId) && !iconId.IsNull)
                    toolDataP->taskIconData.iconId = iconId.IntValue;
                else
                    toolDataP->taskIconData.iconId = resourceId;

                toolDataP->toolIdData.cmdType =     (UInt32) cmdType;
                toolDataP->toolIdData.resourceId =  (UInt32) resourceId;
                if ((null != itemArg) && !itemArg.IsNull)
                    toolDataP->toolIdData.commandNumber = (UInt32) itemArg.IntValue;
            }
        }
        /// <summary>
        /// Fills a native tool from a NamedTool instance: the balloon text becomes the tip, display
        /// and tool type are copied, and the icon comes from the RscIcon struct or the bitmap
        /// properties. Finally the command type is set to the toggle or named code. Nothing beyond
        /// the tip is written when NamedToolType is absent.
        /// </summary>
        public static unsafe void SetToolInstanceData(toolData* toolDataP, IECInstance toolInstance)
        {
            IECPropertyValue balloonText = toolInstance.GetPropertyValue("NamedTool.ProcessingData.BalloonText");
            if ((null != balloonText) && !balloonText.IsNull && (balloonText.StringValue.Length > 0))
            {
                toolDataP->tipStringP = ToolBoxManager.GetReturnStringPointer(balloonText.StringValue);
            }

            IECPropertyValue namedToolType = toolInstance.GetPropertyValue("NamedTool.Icon.NamedToolType");
            if ((null != namedToolType) && !namedToolType.IsNull)
            {
                string gstKeyin;
                gstKeyin = "NamedTool.ToolDisplay";
                toolDataP->taskIconData.display = ECInstanceHelper.GetInstanceIntValue(toolInstance, gstKeyin, 0);
                string nameToolPropName;
                nameToolPropName = "NamedTool.ToolType";
                toolDataP->taskIconData.type = ECInstanceHelper.GetInstanceIntValue(toolInstance, nameToolPropName, 0);

                //  Rsc Icon
                if (namedToolType.StringValue.Equals("RscIcon") || namedToolType.StringValue.Equals("ModRscIcon"))
                {
                    IECValueContainer rscIconStructProperty = toolInstance.GetPropertyValue("NamedTool.Icon.RscIcon") as IECValueContainer;
                    ToolBoxManager.SetRscToolData(toolDataP, rscIconStructProperty, true);
                }
                else  // Bitmap def
                {
                    // Any NamedToolType other than RscIcon or ModRscIcon is read as a bitmap; the
                    // type is always assigned, the name only when non-empty.
                    IECPropertyValue bitMapType = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapType");
                    toolDataP->taskIconData.iconType = (UInt32)bitMapType.IntValue;
                    IECPropertyValue bitMapName = toolInstance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapName");
                    if ((null != bitMapName) && !bitMapName.IsNull && (bitMapName.StringValue.Length > 0))
                    {
                        toolDataP->taskIconData.iconNameP = ToolBoxManager.GetReturnStringPointer(bitMapName.StringValue);
                    }
                }

                // Tool type 2 is a toggle tool, which also gets its toggle-state criteria with an
                // empty file name.
                if (2 == toolDataP->taskIconData.type)  // toggle tool
                {
                    IECPropertyValue toggleStateCriteria = toolInstance.GetPropertyValue("NamedTool.ToggleStateCriteria");
                    toolDataP->toggleStateCriteriaP = ToolBoxManager.SetCriteriaData(toggleStateCriteria, "");
                    // This runs after SetRscToolData and replaces the cmdType it wrote, so a tool
                    // with a NamedToolType always ends with one of these two command codes.
                    toolDataP->toolIdData.cmdType = (UInt32)NamedToggleToolCmdType;
                }
                else
                    toolDataP->toolIdData.cmdType = (UInt32)NamedToolCmdType;
            }
        }
        /// <summary>
        /// This method will try to load a toolbox given its path's "multiplicative hash" value.  pathHash is
        /// expected to be the hash value for the toolbox's non-globalized path
        /// </summary>
        public static Int32 LoadToolBoxTreeModelByPathHash(int toolboxPathHash, int viewNumber, bool openAtCursor)
        {
            // Searches the toolbox, task and main task trees in that order for a node with this
            // path hash, loads the first match and returns StatusSuccess; StatusError means no
            // tree had the hash.
            ECXDataTreeNode toolDataNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
            {
                ToolBoxManager.LoadToolBoxTreeModelByNode(toolDataNode, viewNumber, openAtCursor);
                return StatusSuccess;
            }

            toolDataNode = TemplateExtensionManager.TaskDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
            {
                ToolBoxManager.LoadToolBoxTreeModelByNode(toolDataNode, viewNumber, openAtCursor);
                return StatusSuccess;
            }

            toolDataNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
            {
                ToolBoxManager.LoadToolBoxTreeModelByNode(toolDataNode, viewNumber, openAtCursor);
                return StatusSuccess;
            }
            
            return StatusError;
        }

        public static string GetToolBoxPathFromPathHash(int toolboxPathHash)
        {
            // A hash of 0 is rejected at once. Otherwise the same three trees are searched in the
            // same order as the loader, and the prefixed path string from GetToolPathString is
            // returned.
            if (0 == toolboxPathHash)
                return null;

            ECXDataTreeNode toolDataNode;
            toolDataNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
                return ToolBoxManager.GetToolPathString(toolDataNode);

            toolDataNode = TemplateExtensionManager.TaskDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
                return ToolBoxManager.GetToolPathString(toolDataNode);

            toolDataNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPathHash(toolboxPathHash, null);
            if (null != toolDataNode)
                return ToolBoxManager.GetToolPathString(toolDataNode);

            return null;
        }

        /// <summary>
        /// This method will try to load a toolbox given its normal path value.  The method assumes that
        /// toolPath is a "non-globalized" path.
        /// </summary>
        public static void LoadToolBoxTreeModel(string toolPath, int viewNumber, bool openAtCursor)
        {
            // The leading-backslash rules in GetToolNodeToProcess choose the tree; an unknown path
            // does nothing.
            ECXDataTreeNode toolDataNode = ToolBoxManager.GetToolNodeToProcess(toolPath);
            if (null != toolDataNode)
            {
                ToolBoxManager.LoadToolBoxTreeModelByNode(toolDataNode, viewNumber, openAtCursor);
            }
        }
        /// <summary>
        /// Loads a task toolbox by path. When the node is missing and openAtCursor is false, the
        /// load still goes ahead with a null node; only a missing node together with openAtCursor
        /// true does nothing.
        /// </summary>
        public static void LoadTaskToolBoxTreeModel(string taskToolBoxPath, int viewNumber, bool openAtCursor)
        {
            const bool verifyCreation = true;
            ECXDataTreeNode toolDataNode = TemplateExtensionManager.TaskDataTree.FindNodeByPath(taskToolBoxPath, null);

            //  If we cannot find a tool with this path and openAtCursor is false, we still go ahead.
            if ((null != toolDataNode) || (verifyCreation != openAtCursor))
            {
                ToolBoxManager.LoadToolBoxTreeModelByNode(toolDataNode, viewNumber, openAtCursor);
            }
        }
        /// <summary>
        /// Wraps one tool's values in single-element arrays so the array overload handles both the
        /// single and the batch cases.
        /// </summary>
        public static void UpdateHiddenToolList(string toolBoxPath, string toolBoxOwnerTask, string resourceTaskId, int resourceType, int resourceId, bool makeHidden)
        {
            string[] resourceTasks = new string[1] { resourceTaskId };
            int[] resTypes = new int[1] { resourceType };
            int[] resIds = new int[1] { resourceId };
            bool[] booleans = new bool[1] { makeHidden};

            UpdateHiddenToolList(toolBoxPath, toolBoxOwnerTask, resourceTasks, resTypes, resIds, booleans);
        }
        /// <summary>
        /// Passes 0 to the native push-open call; the matching pop-close call below takes no
        /// argument.
        /// </summary>
        public static void InterfaceUserPrefFilePushOpen()
        {
            global::Module1.mdlDialog_interfaceUserPrefFilePushOpen(0);
        }
        public static void InterfaceUserPrefFilePopClose()
        {
            global::Module1.mdlDialog_interfaceUserPrefFilePopClose();
        }

        /// <summary>
        /// Returns the product name string from the platform's resources.
        /// </summary>
        public static String GetApplicationName()
        {
            return Bentley.PowerPlatform.Resx.ProductNames_ProductName;
        }
        /// <summary>
        /// Reference expansion is turned on exactly when the tree is the task or main task tree.
        /// </summary>
        public static SimpleDataTreeNodeCollection GenerateMergedListOfTreeNodes(ECXDataTree treeToProcess, bool processOnlyParentNodes, bool storeDataNodeAsTag, FileNameList fileList, string[] guiTaskRoots)
        {
            bool isTaskTree = (TemplateExtensionManager.TaskDataTree == treeToProcess || TemplateExtensionManager.MainTaskDataTree == treeToProcess);
            return GenerateMergedListOfTreeNodes(treeToProcess, processOnlyParentNodes, storeDataNodeAsTag, fileList, guiTaskRoots, isTaskTree);
        }

        /// <summary>
        /// Merges the nodes of every listed dgnlib into one SimpleDataTreeNodeCollection, in list
        /// order, so earlier files win name clashes. When root paths are given, the matching merged
        /// nodes become the result instead. A caller-supplied file list is used as is; otherwise a
        /// list is built from configuration variables.
        /// </summary>
        public static SimpleDataTreeNodeCollection GenerateMergedListOfTreeNodes(ECXDataTree treeToProcess, bool processOnlyParentNodes, bool storeDataNodeAsTag, FileNameList fileList, string[] guiTaskRoots, bool expandTaskRefs)
        {
            // if we input a FileNameList, it will be maintained and accept modifications from the caller, if not, we'll put our own list on the stack
            FileNameList workingFileList = fileList;
            if (null == fileList)
            {
                workingFileList = new FileNameList();
                // UI trees read the user dgnlib list before the system list; the element template
                // tree reads the system list before the user list.
                if (TemplateExtensionManager.ElementTemplateDataTree != treeToProcess)
                {
                    // First tool load path wins.
                    workingFileList.LoadUsingCfgVariable("MS_GUIDGNLIBLIST", false);
                    workingFileList.LoadUsingCfgVariable("_USTN_SYSTEM_GUIDGNLIBLIST", false);

                    // The active file goes first, so its customizations win name clashes, but only
                    // when loading from the active file is enabled and the file is not already
                    // listed.
                    if (TemplateExtensionManager.LoadUICustomizationsFromActiveFile && null == workingFileList.FindByName(TemplateExtensionManager.Instance.GetActiveFileName()))
                    {
                        workingFileList.Insert(0, new FileName(TemplateExtensionManager.Instance.GetActiveFileName()));
                    }
                }
                else
                {
                    workingFileList.LoadUsingCfgVariable("_USTN_SYSTEMDGNLIBLIST", false); // Our defaults
                    workingFileList.LoadUsingCfgVariable("MS_DGNLIBLIST", false);          // And the user's overrides above
                    // For element templates the active file is always inserted at the front, even
                    // if it is already listed.
                    workingFileList.Insert(0, new FileName(TemplateExtensionManager.Instance.GetActiveFileName())); // Not masterfile necessarily, but active as in "please save modifications to this file"
                }
            }

            // Merge the trees of the dgnlib list in order into one merged collection of nodes and child trees.
            SimpleDataTreeNodeCollection mergedCollection = new SimpleDataTreeNodeCollection(null);
            foreach (FileName dgnlibName in workingFileList)
            {
                // Files that the tree has not loaded, or that are hidden from the customize
                // dialog, contribute nothing.
                DgnFileEntry dgnFileEntry = treeToProcess.FileList.GetEntryByName(dgnlibName.StoredName);

                if ((null != dgnFileEntry) && dgnFileEntry.DisplayInCustomizeDialog)
                    ToolBoxManager.ConstructMergedList(mergedCollection, dgnFileEntry.Nodes, processOnlyParentNodes, storeDataNodeAsTag, expandTaskRefs);
            }

            // Each non-empty root path is looked up in the merged result, and the nodes found
            // become the returned roots in the requested order. For roots "Main\Drawing" and
            // "Missing", only the first is returned. If no root is found, the full merged
            // collection is returned.
            if (null != guiTaskRoots)
            {
                SimpleDataTreeNodeCollection conditionalNewRoots = new SimpleDataTreeNodeCollection(null);
                int sequence = 0;

                if (sequence < guiTaskRoots.Length)
                    do // For each root requested by the user (whether it exists or not)
                    {
                        if (null != guiTaskRoots[sequence] && guiTaskRoots[sequence].Length > 0)
                        {
                            //  Get the closest root node if we can, or end up with null
                            SimpleDataTreeNode rootNode = mergedCollection.FindNodeByPath(guiTaskRoots[sequence]);

                            if (null != rootNode)
                                conditionalNewRoots.Add(rootNode);
                        }
                        sequence++; // Process Next Root
                    } while (sequence < guiTaskRoots.Length);

                if (conditionalNewRoots.Count > 0)
                    return conditionalNewRoots;
            }
            return mergedCollection;
        }
        /// <summary>
        /// Attaches a delete marker to newMenuDataNode and points deleteLocation.Tag at it.
        /// PopulateMenuData and PopulateMenuItemData follow that Tag, meet UserDeleteMenuEntry and
        /// reject the entry. For a target that is not read-only, the new instance is attached with
        /// no properties assigned here.
        /// </summary>
        public static void CreateDeleteMenuData(ECXDataTreeNode newMenuDataNode, ECXDataTreeNode deleteLocation, ECXDataTree menuDataTree)
        {
            IECInstance newMenuDefinition = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass(BaseUIExtender.BaseClassName).CreateInstance();

            // If whoever they are deleting is marked readonly, they need to be more explicit in the deletion:
            if (deleteLocation.IsReadOnly)
            {
                // To make this explicit, delete by MenuID and Search ID, rather than submitting a path.
                Int32 menuId = 0;
                Int32 itemSearchId = 0;

                // Read-only targets are identified by menu id and search id when
                // GetAppMenuLookupIds succeeds, and the MenuPath property is removed so only the
                // ids identify the target.
                newMenuDefinition["UIType"].StringValue = "UserDeleteMenuEntry";

                if (ToolBoxManager.GetAppMenuLookupIds(deleteLocation, ref menuId, ref itemSearchId))
                {
                    newMenuDefinition["UserDeleteMenuEntry.MenuId"].IntValue = menuId;
                    newMenuDefinition["UserDeleteMenuEntry.ItemSearchId"].IntValue = itemSearchId;
                    ECInstanceHelper.RemovePropertyValueFromInstance(newMenuDefinition, "UserDeleteMenuEntry.MenuPath");
                }
                else
                {
                    // fall back to the menu path
                    newMenuDefinition["UserDeleteMenuEntry.MenuPath"].StringValue = deleteLocation.FullPath;
                }
            }

            newMenuDataNode.ECInstanceList.Add(newMenuDefinition);
            // The Tag marks the target as deleted rather than merely ignored, for code that later
            // reads the node.
            deleteLocation.Tag = newMenuDataNode; // We need to know it's not just being ignored - but being deleted - pass it back
        }

        /// <summary>
        /// Exports vector icons from the active model's cache and returns the native status. A
        /// non-empty directory is copied into unmanaged UTF-16 memory for the call and freed
        /// afterwards. A null or empty directory passes a null pointer instead.
        /// </summary>
        public static int ExportIconsFromCurrentFile(string destinationDirectory)
        {
            if ((null != destinationDirectory) && (destinationDirectory.Length > 0))
            {
                unsafe
                {
                    char* pString;
                    IntPtr stringPtr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(destinationDirectory);
                    pString = (char*)stringPtr.ToPointer();
                    int returnStatus = global::Module1.ExportVectorIcons(global::Module1.mdlModelRef_getCache(global::Module1.mdlModelRef_getActive()), pString);
                    stringPtr = new System.IntPtr(pString);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(stringPtr);
                    return returnStatus;
                }
            }
            else
            {
                unsafe
                {
                    char* pString = null;
                    int returnStatus = global::Module1.ExportVectorIcons(global::Module1.mdlModelRef_getCache(global::Module1.mdlModelRef_getActive()), pString);

                    return returnStatus;
                }
            }
        }
        /// <summary>
        /// Returns a native copy of the tree-prefixed path from GetToolPathString.
        /// </summary>
        public static unsafe char* GetPathStringPointer(ECXDataTreeNode toolDataNode)
        {
            return ToolBoxManager.GetReturnStringPointer(ToolBoxManager.GetToolPathString(toolDataNode));
        }
        /// <summary>
        /// Returns a null pointer when the property has no value, and a native copy of the string
        /// otherwise, including an empty string.
        /// </summary>
        public static unsafe char* GetInstanceStringPointer(IECInstance ecInstance, string accessString)
        {
            string stringValue = ECInstanceHelper.GetInstanceStringValue(ecInstance, accessString, null);
            if (null == stringValue)
                return (char*)0;
            return ToolBoxManager.GetReturnStringPointer(stringValue);
        }
        /// <summary>
        /// Joins the tree's hash prefix and the node's full path with nothing in between.
        /// </summary>
        public static string GetToolPathString(ECXDataTreeNode toolDataNode)
        {
            return String.Format("{0}{1}", toolDataNode.ParentTree.HashValuePrefix, toolDataNode.FullPath);
        }
        /// <summary>
        /// Chooses the tree from the path's prefix. "\\Main\Draw" looks up "Main\Draw" in the main
        /// task tree, "\Draw" looks up "Draw" in the task tree, and anything else is searched in
        /// the toolbox tree. Null or empty returns null. A bare "\\" takes the task-tree branch,
        /// and a bare "\" goes to the toolbox tree.
        /// </summary>
        public static ECXDataTreeNode GetToolNodeToProcess(string toolPath)
        {
            if (((null != toolPath) && (toolPath.Length >=1)))
		    {	// Use Global trees if Requested - else use local tree collection
                if (((toolPath.Length > 2) && toolPath.Substring(0, 2).Equals(@"\\")))
                {
                    string restOfPath = toolPath.Substring(2);
                    return TemplateExtensionManager.MainTaskDataTree.FindNodeByPath(restOfPath, null);
                }
                else if ((toolPath.Length > 1) && toolPath.Substring(0, 1).Equals("\\"))
                {
                    string restOfPath = toolPath.Substring(1);
                    return TemplateExtensionManager.TaskDataTree.FindNodeByPath(restOfPath, null);
                }
                else // Collection of Tool Boxes
                    return TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(toolPath, null);
            }
            return null;
        }
        /// <summary>
        /// Finds the native ids identifying an app menu or item, resetting both outputs to 0 first.
        /// AppMenu gives its MenuId with search id 0. AppMenuItem needs a non-zero SearchId and a
        /// parent; the menu id comes from the parent's MenuId or, for a nested submenu, its
        /// SubmenuId. Any other type returns false.
        /// </summary>
        public static bool GetAppMenuLookupIds(ECXDataTreeNode nodeToProcess, ref Int32 menuId, ref Int32 itemSearchId)
        {
            menuId = 0;
            itemSearchId = 0;
            if (null == nodeToProcess)
                return false;

            IECInstance toolInstance = nodeToProcess.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

            if (null != toolInstance)
            {
                string uiType = ECInstanceHelper.GetInstanceStringValue(toolInstance, "UIType", String.Empty);
                if (uiType.Equals("AppMenu"))
                {
                    menuId = toolInstance["AppMenu.MenuId"].IntValue;
                    itemSearchId = 0;
                    return true;
                }
                else if (uiType.Equals("AppMenuItem"))
                {
                    // The search id is stored before the zero check, so a false result may still
                    // leave it set.
                    Int32 tempItemSearchId = toolInstance["AppMenuItem.SearchId"].IntValue;
                    itemSearchId = tempItemSearchId;
                    if (0 == tempItemSearchId)
                        return false;  // Menu entries must have a unique search ID
                    ECXDataTreeNode deleteParentMenuNode = nodeToProcess.ParentNode;
                    if (null == deleteParentMenuNode)
                        return false;

                    IECInstance deleteParentMenuInstance = deleteParentMenuNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    if (null != deleteParentMenuInstance)
                    {
                        uiType = ECInstanceHelper.GetInstanceStringValue(deleteParentMenuInstance, "UIType", String.Empty);
                        // A parent of any other UIType leaves menuId 0, but the method still
                        // returns true.
                        if (uiType.Equals("AppMenu"))
                            menuId = deleteParentMenuInstance["AppMenu.MenuId"].IntValue;
                        else if (uiType.Equals("AppMenuItem"))
                            menuId = deleteParentMenuInstance["AppMenuItem.SubmenuId"].IntValue;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Appends the inner text of every TaskPath element under a RootTasks element, in document
        /// order; for example
        /// &lt;RootTasks&gt;&lt;TaskPath&gt;Main\Drawing&lt;/TaskPath&gt;&lt;/RootTasks&gt; adds
        /// "Main\Drawing". Only IOException is swallowed; an XML parse error reaches
        /// GetGuiTaskRoots, which then keeps the file path itself.
        /// </summary>
        public static void GetRootPathsFromFile(List<string> pathList, string fullFileName)
        {
            try
            {
                System.IO.FileStream fileS = new System.IO.FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // With no resolver set, the loader does not fetch external DTDs or entities
                // referenced by the document.
                doc.XmlResolver = null;
                doc.Load(fileS);

                foreach (XmlNode node in doc.SelectNodes("//RootTasks/TaskPath"))
                {
                    string taskPath = node.InnerText;
                    pathList.Add(taskPath);
                }
                fileS.Close();
            }
            catch (System.IO.IOException) // Stream issues not loading the file from a list given by the user
            {
            }
        }
        /// <summary>
        /// Collects view popup menu entries from each dgnlib listed by the tree's user and system
        /// variables, in that order. Files the tree has not loaded are skipped. Each top-level node
        /// goes through CreateEditMenuEntry against the shared result list, so flattened containers
        /// drop labels already collected from earlier files.
        /// </summary>
        public static unsafe void GetViewPopupMenuEntries(List<ManagedEditMenuData> menuEntries)
        {
            Bentley.Ustn.DgnModelRef* modelPtr = global::Module1.mdlModelRef_getActive();
            // The file dimension is 2 when there is no active model or the model is not treated as
            // 3D, and 3 otherwise.
            int fileDimension = ((null == modelPtr) ? 2: ((0 == global::Module1.mdlModelRef_treatAs3D(global::Module1.mdlModelRef_getActive())) ? 2 : 3));

            // Debug spacer for ToolBoxManager.CreateEditMenuEntry entries:
            if (s_showDebugEntries)
                Bentley.MicroStation.WinForms.Utils.TraceString("============================", "================================");

            FileNameList fileList = new FileNameList();

            fileList.LoadUsingCfgVariable(TemplateExtensionManager.ViewPopupMenuDataTree.DgnlibListVar, false);
            fileList.LoadUsingCfgVariable(TemplateExtensionManager.ViewPopupMenuDataTree.SystemDgnlibListVar, false);

            foreach (FileName fileEntryName in fileList)
            {
                DgnFileEntry fileEntry = TemplateExtensionManager.ViewPopupMenuDataTree.FileList.GetEntryByName(fileEntryName.StoredName);

                if (null == fileEntry)
                   continue;

                // Debug spacer for fileEntry.Nodes entries: (placed here, so it will print when we have a single entry in the list)
                if (s_showDebugEntries)
                    Bentley.MicroStation.WinForms.Utils.TraceString("File", fileEntry.FileName);

                foreach (ECXDataTreeNode toolDataNode in fileEntry.Nodes)
                {
                    ManagedEditMenuData menuEntry = CreateEditMenuEntry(menuEntries, toolDataNode, fileDimension);                    
                    if (null != menuEntry)
                    {
                        menuEntries.Add(menuEntry);
                    }
                }
            }
        }
        /// <summary>
        /// Same collection as GetViewPopupMenuEntries, but over the tentative popup menu tree and
        /// its two list variables.
        /// </summary>
        public static unsafe void GetTentativePopupMenuEntries(List<ManagedEditMenuData> menuEntries)
        {
            Bentley.Ustn.DgnModelRef* modelPtr = global::Module1.mdlModelRef_getActive();
            int fileDimension = ((null == modelPtr) ? 2 : ((0 == global::Module1.mdlModelRef_treatAs3D(global::Module1.mdlModelRef_getActive())) ? 2 : 3));

            // Debug spacer for ToolBoxManager.CreateEditMenuEntry entries:
            if (s_showDebugEntries)
                Bentley.MicroStation.WinForms.Utils.TraceString("============================", "================================");

            FileNameList fileList = new FileNameList();

            fileList.LoadUsingCfgVariable(TemplateExtensionManager.TentativePopupMenuDataTree.DgnlibListVar, false);
            fileList.LoadUsingCfgVariable(TemplateExtensionManager.TentativePopupMenuDataTree.SystemDgnlibListVar, false);

            foreach (FileName fileEntryName in fileList)
            {
                DgnFileEntry fileEntry = TemplateExtensionManager.TentativePopupMenuDataTree.FileList.GetEntryByName(fileEntryName.StoredName);

                if (null == fileEntry)
                    continue;

                // Debug spacer for fileEntry.Nodes entries: (placed here, so it will print when we have a single entry in the list)
                if (s_showDebugEntries)
                    Bentley.MicroStation.WinForms.Utils.TraceString("File", fileEntry.FileName);

                foreach (ECXDataTreeNode toolDataNode in fileEntry.Nodes)
                {
                    ManagedEditMenuData menuEntry = CreateEditMenuEntry(menuEntries, toolDataNode, fileDimension);
                    if (null != menuEntry)
                    {
                        menuEntries.Add(menuEntry);
                    }
                }
            }

        }

        /// <summary>
        /// Same collection as GetViewPopupMenuEntries, over the context menu tree, producing the
        /// edit menu's entries.
        /// </summary>
        public static unsafe void GetEditMenuEntries(List<ManagedEditMenuData> menuEntries)
        {
            Bentley.Ustn.DgnModelRef* modelPtr = global::Module1.mdlModelRef_getActive();
            int fileDimension = ((null == modelPtr) ? 2 : ((0 == global::Module1.mdlModelRef_treatAs3D(global::Module1.mdlModelRef_getActive())) ? 2 : 3));

            // Debug spacer for ToolBoxManager.CreateEditMenuEntry entries:
            if (s_showDebugEntries)
                Bentley.MicroStation.WinForms.Utils.TraceString("============================", "================================");

            FileNameList fileList = new FileNameList();

            fileList.LoadUsingCfgVariable(TemplateExtensionManager.ContextMenuDataTree.DgnlibListVar, false);
            fileList.LoadUsingCfgVariable(TemplateExtensionManager.ContextMenuDataTree.SystemDgnlibListVar, false);

            foreach (FileName fileEntryName in fileList)
            {
                DgnFileEntry fileEntry = TemplateExtensionManager.ContextMenuDataTree.FileList.GetEntryByName(fileEntryName.StoredName);

                if (null == fileEntry)
                    continue;

                // Debug spacer for fileEntry.Nodes entries: (placed here, so it will print when we have a single entry in the list)
                if (s_showDebugEntries)
                    Bentley.MicroStation.WinForms.Utils.TraceString("File", fileEntry.FileName);

                foreach (ECXDataTreeNode toolDataNode in fileEntry.Nodes)
                {
                    ManagedEditMenuData menuEntry = CreateEditMenuEntry(menuEntries, toolDataNode, fileDimension);
                    if (null != menuEntry)
                    {
                        menuEntries.Add(menuEntry);
                    }
                }
            }
        }

        /// <summary>
        /// A null instance counts as hidden. Otherwise the container is hidden only when its
        /// show/hide criteria evaluate to false, so missing or None criteria keep it visible.
        /// </summary>
        public static bool HideToolContainer(IECInstance toolInstance, IntPtr dgnFilePtr)
        {
            if (null == toolInstance)
                return true;
            
            return (IsCriteriaTrue(toolInstance.GetPropertyValue("ToolContainer.ShowHideCriteria"), dgnFilePtr, true) ? false : true);
        }
        /// <summary>
        /// A null instance is not disabled; otherwise the container is disabled only when its
        /// enable/disable criteria evaluate to false.
        /// </summary>
        public static bool DisableToolContainer(IECInstance toolInstance, IntPtr dgnFilePtr)
        {
            if (null == toolInstance)
                return false;

            return (IsCriteriaTrue(toolInstance.GetPropertyValue("ToolContainer.EnableDisableCriteria"), dgnFilePtr, true) ? false : true);
        }
        /// <summary>
        /// Evaluates a criteria property and returns its bool result. Null, empty, None (localized
        /// or literal), unknown named expressions, null results and non-bool results all return
        /// defaultForEmptyOrNone. For example "None" returns the default, and an expression
        /// yielding 5 also returns the default.
        /// </summary>
        public static bool IsCriteriaTrue(IECPropertyValue useCriteriaProperty, IntPtr dgnFilePtr, bool defaultForEmptyOrNone)
        {
            if ((null != useCriteriaProperty) && !useCriteriaProperty.IsNull && !String.IsNullOrEmpty(useCriteriaProperty.StringValue))
            {
                // If criteria not set, show the item
                if (0 == String.Compare(TemplateExtensionManager.GetLocalizedString("LABEL_None"), useCriteriaProperty.StringValue, ignoreCase: (true)))
                    return defaultForEmptyOrNone;

                // If criteria not set, show the item
                if (0 == String.Compare("None", useCriteriaProperty.StringValue, ignoreCase: (true)))
                    return defaultForEmptyOrNone;

                object criteriaNamedObject;
                StringCollection symbolSetCollection = new StringCollection();
                // Inline expressions are evaluated with the symbol sets GetInlineExpression
                // collects. Otherwise the text names an expression looked up in the given file,
                // evaluated with that expression's required symbol sets.
                String inlineCriteria = TemplateExtensionManager.GetInlineExpression(useCriteriaProperty.StringValue, symbolSetCollection);
                if (!String.IsNullOrEmpty(inlineCriteria))
                    criteriaNamedObject = NamedExpressionManager.EvaluateExpression(inlineCriteria, null, symbolSetCollection);
                else
                {
                    NamedExpression namedExpression = NamedExpressionManager.GetExpressionByNameAndFilePtr(useCriteriaProperty.StringValue, dgnFilePtr, false);
                    if (null == namedExpression)
                        return defaultForEmptyOrNone;
                    criteriaNamedObject = NamedExpressionManager.EvaluateExpression(namedExpression.Expression, null, namedExpression.RequiredSymbolSets);
                }

                // Evaluates to defaultForEmptyOrNone if the object didn't evaluate
                if (null == criteriaNamedObject)
                    return defaultForEmptyOrNone;

                // Use named Expressions to determine if this item is shown!
                if (criteriaNamedObject.GetType() == typeof(bool))
                {
                    // Only a true bool result decides; every other outcome falls back to the
                    // default.
                    return (bool)criteriaNamedObject;
                }

                return defaultForEmptyOrNone;
            }
            return defaultForEmptyOrNone;
        }
        /// <summary>
        /// Picks a main task path that exists in the main task tree. It tries, in order: the
        /// MainTaskPath of the clicked task, the MainTaskPath of the current root, the
        /// MS_DEFAULT_MAINTASKPATH variable, and finally the first top-level node with children in
        /// the first application-data file that has nodes. Returns null when the tree is missing or
        /// nothing qualifies.
        /// </summary>
        public static unsafe string GetPathForMainFromTaskPath(string taskPath, string currentRootPath)
        {
            string mainTaskPath;

            // First Try the Gui Node's TaskPath That Was Clicked On
            ECXDataTree mainTaskTree = TemplateExtensionManager.MainTaskDataTree;

            if (null == mainTaskTree)
                return null;

            // If this yields a non-empty path that the tree lacks, the root-path and variable
            // steps are skipped, because both require an empty mainTaskPath, and the file scan
            // decides.
            mainTaskPath = ToolBoxManager.GetMainTaskPathFromWorkflowNode(taskPath);
            if (!String.IsNullOrEmpty(mainTaskPath) && (null != mainTaskTree.FindNodeByPath(mainTaskPath, null)))
                return mainTaskPath;

            // Then Try to get the Main Task Path from the main-dependent TaskPath
            if (String.IsNullOrEmpty(mainTaskPath) && !String.IsNullOrEmpty(currentRootPath))
            {
                // A single leading backslash is removed before the root path is looked up in the
                // task tree.
                if (currentRootPath.StartsWith("\\"))
                    currentRootPath = currentRootPath.Substring(1);

                mainTaskPath = ToolBoxManager.GetMainTaskPathFromWorkflowNode(currentRootPath);
                if (!String.IsNullOrEmpty(mainTaskPath) && (null != mainTaskTree.FindNodeByPath(mainTaskPath, null)))
                    return mainTaskPath;
            }
            // Then try the configured default main task path
            if (String.IsNullOrEmpty(mainTaskPath))
            {
                mainTaskPath = MdlConfigVar.GetExpandedConfigVar("MS_DEFAULT_MAINTASKPATH");
                if (!String.IsNullOrEmpty(mainTaskPath) && (null != mainTaskTree.FindNodeByPath(mainTaskPath, null)))
                    return mainTaskPath;
            }

            // Use the first valid main task path from the first valid main task we come across
            foreach (DgnFileEntry dgnFileEntry in mainTaskTree.FileList)
            {
                // Only loaded application-data files with at least one top-level node are
                // considered; within one, the first top-level node that has children is returned.
                if (dgnFileEntry.IsApplicationData && (null != dgnFileEntry.DgnFileP) && (dgnFileEntry.GetNodeCount(false) > 0))
                {
                    foreach (ECXDataTreeNode firstDataNode in dgnFileEntry.Nodes)
                    {
                        if (0 < firstDataNode.GetNodeCount(false))
                            return firstDataNode.FullPath;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves each child through GetEffectiveTaskContainerNode, following references, and
        /// adds the resolved container under the parent GUI node; children whose references cannot
        /// be resolved, or that form loops, are skipped.
        /// </summary>
        public static unsafe void AddChildToolContainers(guiTreeNode* pParentContainerNode, guiTreeModel* pTreeModel, ECXDataTreeNodeCollection nodeCollection, bool get3dToolBoxes)
        {
            foreach (ECXDataTreeNode childDataNode in nodeCollection)
            {
                ECXDataTreeNode nodeForProcessing = ToolBoxManager.GetEffectiveTaskContainerNode(childDataNode, null);
                if (null == nodeForProcessing)
                    continue;
                ToolBoxManager.AddToolContainerNode(nodeForProcessing, pParentContainerNode, pTreeModel, get3dToolBoxes);
            }
        }
    }
}
