/*
 * Builds the EC schema class that describes editable UI template entries. LoadSchema registers
 * WinForms editors for the icon and expression extended types, creates the top-level class named
 * by ClassName, adds one property per kind of entry, and finally adds the class to m_schema. The
 * Create methods in this file each make a nested ECClass, fill it with properties and wrap it in a
 * single property through GenerateProperty. Each member gets a localized label looked up under a
 * "PROPERTY_" key, a sort priority, often a category, and sometimes an extended type or a hidden
 * flag. Several builders are called from more than one parent, and every call builds a new nested
 * class.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{    
    using ECObjects = Bentley.ECObjects.ECObjects;

    // <summary>
    //  Base class for UIExtenders which are used by the UIExtenderManager
    // </summary>
    public partial class BaseUIExtender : IUIExtender
    {
        /// <summary>
        /// Builds a property that is placed in a category and hidden from the property pane, for
        /// values that travel with the data but are not edited directly. The label key is
        /// "PROPERTY_" plus the name, with one exception for the locks category.
        /// </summary>
        private ECProperty GenerateHiddenPropertyInCategory (string name, IECType type, IECInstance category, int sortPriority)
            {
            ECProperty prop = new ECProperty (name, type);

            ECPropertyPane.SetCategory (prop, category);
            ECPropertyPane.SetPriority (prop, sortPriority);
            // The category test compares references to m_LocksCategory, so only that exact
            // instance triggers the special key. For example, name "Angle" in that category looks
            // up "PROPERTY_LockAngle", while "Angle" in any other category looks up
            // "PROPERTY_Angle".
            if ((category == m_LocksCategory) && (name.Equals ("Angle")))
                {
                prop.DisplayLabel = TemplateExtensionManager.GetLocalizedString ("PROPERTY_Lock" + name);
                }
            else
                {
                prop.DisplayLabel = TemplateExtensionManager.GetLocalizedString ("PROPERTY_" + name);
                }
            // Hiding is applied only after category, priority and label are set, so the property
            // still carries a label even though the pane does not show it.
            ECPropertyPane.HideProperty (prop);

            return prop;
            }

        /// <summary>
        /// Makes a visible property with a priority and a localized label but no category. Every
        /// Create method here uses it for the outer property that wraps a nested class, and
        /// LoadSchema uses it for the UIType member.
        /// </summary>
        private ECProperty GenerateProperty (string name, IECType type, int sortPriority)
            {
            ECProperty prop = new ECProperty (name, type);

            ECPropertyPane.SetPriority (prop, sortPriority);
            prop.DisplayLabel = TemplateExtensionManager.GetLocalizedString ("PROPERTY_" + name);

            return prop;
            }

        /// <summary>
        /// Like GenerateProperty, but it also attaches an extended type. A null category is allowed
        /// and simply leaves the property without one, instead of passing null to SetCategory.
        /// </summary>
        private ECProperty GenerateExtendedTypeProperty (string name, IECType type, ECPropertyPane.PropertyExtendedType extendedType, IECInstance category, int sortPriority)
            {
            ECProperty prop = new ECProperty (name, type);

            ECPropertyPane.SetPriority (prop, sortPriority);
            ECPropertyPane.SetExtendedType (prop, extendedType);
            if (null != category)
                ECPropertyPane.SetCategory (prop, category);
            prop.DisplayLabel = TemplateExtensionManager.GetLocalizedString ("PROPERTY_" + name);

            return prop;
            }

        /// <summary>
        /// Builds and registers the whole top-level class. The editor registrations come first, so
        /// the icon and expression extended types already have their WinForms editors when
        /// properties that use them are built. The class is added to m_schema only after all of its
        /// members are present.
        /// </summary>
        private void LoadSchema ()
            {
            // Each call maps an extended-type field to the editor class that the property pane
            // opens for it. These fields must be set before LoadSchema runs.
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_IconExtendedType, typeof (IconSpecificationEditor));
            ECPropertyPane.SetExtendedTypeWinFormUIEditor (m_ExpressionExtendedType, typeof (ExpressionTypeEditor));

            ECClass structClass   = new ECClass (ClassName);

            // add a hidden ECProperty to the ECClass
            ECProperty UITypeProperty = GenerateProperty ("UIType", ECObjects.StringType, 100000);
            // UIType is a string at priority 100000 that is kept in the class but hidden from the
            // pane.
            ECPropertyPane.HideProperty (UITypeProperty);
            structClass.Add (UITypeProperty);

            // Each Create call builds its own nested class and returns the single property that
            // wraps it. That wrapper property becomes one member of the top-level class.
            structClass.Add (CreateNamedToolProperty ());
            structClass.Add (CreateNamedToolRefProperty ());
            structClass.Add (CreateTaskRefProperty ());
            structClass.Add (CreateMainTaskRefProperty ());
            structClass.Add (CreateApplicationToolRefProperty ());
            structClass.Add (CreateToolContainerProperty ());
            structClass.Add (CreateContextContainerProperty ());
            structClass.Add (CreateToolSeparatorProperty ());
            ECProperty appMenu = CreateAppMenuProperty ();
            structClass.Add (appMenu);
            ECProperty appMenuItem = CreateAppMenuItemProperty ();
            structClass.Add (appMenuItem);
            structClass.Add (CreateUserMenuProperty ());
            structClass.Add (CreateUserMenuItemProperty ());
            structClass.Add (CreateUserDeleteMenuEntry ());
            structClass.Add (CreateContextMenuProperty ());
            structClass.Add (CreateContextMenuItemProperty ());

            // Registration happens last, so m_schema only ever receives the finished class.
            m_schema.AddClass (structClass);
            }

        /// <summary>
        /// Describes an entry that removes a user menu item. The menu path, menu id and item search
        /// id all go in the delete-menu category, with priorities of 100000, 99000 and 98000 in
        /// that order.
        /// </summary>
        private ECProperty CreateUserDeleteMenuEntry ()
            {
            ECClass menuObjClass = new ECClass ("UserDeleteMenuEntryStruct", true);

            menuObjClass.Add (GeneratePropertyInCategory ("MenuPath", ECObjects.StringType, m_DeleteMenuDataCategory, 100000));
            menuObjClass.Add (GeneratePropertyInCategory ("MenuId", ECObjects.IntegerType, m_DeleteMenuDataCategory, 99000));
            menuObjClass.Add (GeneratePropertyInCategory ("ItemSearchId", ECObjects.IntegerType, m_DeleteMenuDataCategory, 98000));

            // The wrapper property takes the name "UserDeleteMenuEntry" and priority 95000 in the
            // top-level class, while its nested class is named "UserDeleteMenuEntryStruct".
            ECProperty option = GenerateProperty ("UserDeleteMenuEntry", menuObjClass, 95000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;            
            }
        /// <summary>
        /// Describes an application menu. The editable members are Dimension, the two criteria
        /// strings, MenuId, SearchId and a nested modification-data struct. Help, hook, attribute
        /// and icon values are hidden members, all in the app-menu category.
        /// </summary>
        private ECProperty CreateAppMenuProperty ()
            {
            ECClass appMenu   = new ECClass ("AppMenu", true);    

            ECProperty dimensionProp = GeneratePropertyInCategory ("Dimension", ECObjects.IntegerType, m_AppMenuDataCategory, 100000);
            appMenu.Add (dimensionProp);
            // Dimension is stored as an integer, but it is edited through the dimension extended
            // type.
            ECPropertyPane.SetExtendedType (dimensionProp, m_DimensionExtendedType);
            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_AppMenuDataCategory, 99900);
            appMenu.Add (showHideCriteria);
            // Both criteria strings use the same criteria extended type and both have priority
            // 99900, so their relative order is left to how the pane breaks ties.
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_AppMenuDataCategory, 99900);
            appMenu.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            appMenu.Add (CreateMenuModificationDataProperty ());

            // MenuId shares priority 100000 with Dimension.
            appMenu.Add (GeneratePropertyInCategory ("MenuId", ECObjects.IntegerType, m_AppMenuDataCategory, 100000));
            // The hidden members step down by 1000 from 99000 to 90000, with SearchId at 95000 as
            // the only visible one among them.
            appMenu.Add (GenerateHiddenPropertyInCategory ("Attributes", ECObjects.IntegerType, m_AppMenuDataCategory, 99000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("HelpInfo", ECObjects.IntegerType, m_AppMenuDataCategory, 98000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("HelpTaskId", ECObjects.StringType, m_AppMenuDataCategory, 97000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("HookId", ECObjects.IntegerType, m_AppMenuDataCategory, 96000));
            appMenu.Add (GeneratePropertyInCategory ("SearchId", ECObjects.IntegerType, m_AppMenuDataCategory, 95000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("HasIcon", ECObjects.IntegerType, m_AppMenuDataCategory, 94000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("IconID", ECObjects.IntegerType, m_AppMenuDataCategory, 93000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("IconType", ECObjects.IntegerType, m_AppMenuDataCategory, 92000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("IconTaskId", ECObjects.StringType, m_AppMenuDataCategory, 91000));
            appMenu.Add (GenerateHiddenPropertyInCategory ("IconName", ECObjects.StringType, m_AppMenuDataCategory, 90000));

            ECProperty option = GenerateProperty ("AppMenu", appMenu, 94000);
            ECPropertyPane.SetMembersIndependent (option);

            return option; 
            }

        /// <summary>
        /// Builds the menu-path and relative-placement data shared by app menus, app menu items,
        /// user menus and user menu items. Each of those four callers gets a new
        /// "ModificationDataStruct" class from its own call.
        /// </summary>
        private ECProperty CreateMenuModificationDataProperty ()
            {
            ECClass menuObjClass = new ECClass ("ModificationDataStruct", true);

            menuObjClass.Add (GeneratePropertyInCategory ("MenuPath", ECObjects.StringType, m_MenuModDataCategory, 99000));
            menuObjClass.Add (GeneratePropertyInCategory ("RelativeItem", ECObjects.StringType, m_MenuModDataCategory, 98000));
            menuObjClass.Add (GeneratePropertyInCategory ("MenuId", ECObjects.IntegerType, m_MenuModDataCategory, 97000));
            menuObjClass.Add (GeneratePropertyInCategory ("ItemSearchId", ECObjects.IntegerType, m_MenuModDataCategory, 96000));

            ECProperty RelativeLocationProperty = GeneratePropertyInCategory ("RelativeLocation", ECObjects.IntegerType, m_MenuModDataCategory, 92000);
            menuObjClass.Add (RelativeLocationProperty);
            // RelativeLocation is an integer that is edited through the relative-position extended
            // type, which sets where the item goes relative to RelativeItem.
            ECPropertyPane.SetExtendedType (RelativeLocationProperty, m_menuRelativePositionExtendedType);

            ECProperty option = GenerateProperty ("ModificationData", menuObjClass, 98000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes an application menu item. It follows the AppMenu layout and adds an
        /// accelerator plus hidden command, submenu, mark, enable and icon values. Most members go
        /// in the app-menu-item category.
        /// </summary>
        private ECProperty CreateAppMenuItemProperty ()
            {
            ECClass appMenuItem   = new ECClass ("AppMenuItem", true);

            ECProperty dimensionProp = GeneratePropertyInCategory ("Dimension", ECObjects.IntegerType, m_AppMenuItemDataCategory, 100000);
            appMenuItem.Add (dimensionProp);
            ECPropertyPane.SetExtendedType (dimensionProp, m_DimensionExtendedType);
            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_AppMenuItemDataCategory, 99900);
            appMenuItem.Add (showHideCriteria);
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            // Unlike its siblings, this member takes m_AppMenuDataCategory as its category.
            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_AppMenuDataCategory, 99900);
            appMenuItem.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            appMenuItem.Add (CreateMenuModificationDataProperty ());

            appMenuItem.Add (GenerateHiddenPropertyInCategory ("HelpInfo", ECObjects.IntegerType, m_AppMenuItemDataCategory, 99000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("HelpTaskId", ECObjects.StringType, m_AppMenuItemDataCategory, 98000));
            // HookId has priority 100000, the same as Dimension, even though it is added after the
            // help members.
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("HookId", ECObjects.IntegerType, m_AppMenuItemDataCategory, 100000));
            ECProperty accelerator = GeneratePropertyInCategory ("Accelerator", ECObjects.IntegerType, m_AppMenuItemDataCategory, 97000);
            appMenuItem.Add (accelerator);
            // Accelerator is an integer that is edited through the accelerator extended type.
            ECPropertyPane.SetExtendedType (accelerator, m_AcceleratorExtendedType);
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("Enabled", ECObjects.IntegerType, m_AppMenuItemDataCategory, 96000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("Mark", ECObjects.IntegerType, m_AppMenuItemDataCategory, 95000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("SubMenuType", ECObjects.IntegerType, m_AppMenuItemDataCategory, 94000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("SubmenuId", ECObjects.IntegerType, m_AppMenuItemDataCategory, 93000));
            appMenuItem.Add (GeneratePropertyInCategory ("SearchId", ECObjects.IntegerType, m_AppMenuItemDataCategory, 92000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("CommandNumber", ECObjects.IntegerType, m_AppMenuItemDataCategory, 91000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("HasIcon", ECObjects.IntegerType, m_AppMenuItemDataCategory, 90000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("IconID", ECObjects.IntegerType, m_AppMenuItemDataCategory, 89000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("IconType", ECObjects.IntegerType, m_AppMenuItemDataCategory, 88000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("IconTaskId", ECObjects.StringType, m_AppMenuItemDataCategory, 87000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("IconName", ECObjects.StringType, m_AppMenuItemDataCategory, 86000));
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("CommandTaskId", ECObjects.StringType, m_AppMenuItemDataCategory, 85000));
            // The hidden members step down by 1000 from 99000 to 84000, apart from HookId at
            // 100000 and the visible Accelerator at 97000 and SearchId at 92000.
            appMenuItem.Add (GenerateHiddenPropertyInCategory ("Unparsed", ECObjects.StringType, m_AppMenuItemDataCategory, 84000));

            ECProperty option = GenerateProperty ("AppMenuItem", appMenuItem, 93000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes a context menu with only the show/hide and enable/disable criteria and a
        /// Priority member, all in the general category. It has no Dimension and no modification
        /// data.
        /// </summary>
        private ECProperty CreateContextMenuProperty ()
            {
            ECClass contextMenu = new ECClass ("ContextMenu", true);

            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_GeneralDataCategory, 99900);
            contextMenu.Add (showHideCriteria);
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_GeneralDataCategory, 99900);
            contextMenu.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            // Priority uses the context-menu priority extended type, and its sort priority of
            // 99800 places it after the two criteria in priority order.
            ECProperty contextMenuPriority = GeneratePropertyInCategory ("Priority", ECObjects.IntegerType, m_GeneralDataCategory, 99800);
            contextMenu.Add (contextMenuPriority);
            ECPropertyPane.SetExtendedType (contextMenuPriority, m_ContextMenuPriority);

            ECProperty option = GenerateProperty ("ContextMenu", contextMenu, 93000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes a context menu item. Besides the criteria, a mark expression, Priority and a
        /// hidden Type, it nests a command item, a tool item and an application tool reference.
        /// </summary>
        private ECProperty CreateContextMenuItemProperty ()
            {
            ECClass contextMenuItem = new ECClass ("ContextMenuItemStruct", true);

            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_GeneralDataCategory, 99900);
            contextMenuItem.Add (showHideCriteria);
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            // The priorities 99900, 99898 and 99897 are distinct, so the show, enable and mark
            // members keep a fixed relative order under the pane's priority sort.
            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_GeneralDataCategory, 99898);
            contextMenuItem.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            ECProperty markExpression = GeneratePropertyInCategory ("MarkExpression", ECObjects.StringType, m_GeneralDataCategory, 99897);
            contextMenuItem.Add (markExpression);
            // MarkExpression uses the expression extended type, whose editor LoadSchema registers.
            ECPropertyPane.SetExtendedType (markExpression, m_ExpressionExtendedType);

            ECProperty contextMenuPriority = GeneratePropertyInCategory ("Priority", ECObjects.IntegerType, m_GeneralDataCategory, 99800);
            contextMenuItem.Add (contextMenuPriority);
            ECPropertyPane.SetExtendedType (contextMenuPriority, m_ContextMenuPriority);

            // the Type is hidden in the WinForms UI
            ECProperty type = GeneratePropertyInCategory ("Type", ECObjects.IntegerType, m_GeneralDataCategory, 99000);
            contextMenuItem.Add (type);
            ECPropertyPane.HideProperty (type);

            // Each of these calls builds a new nested class. The same builders are called again
            // from CreateUserMenuItemProperty, and CreateApplicationToolRefProperty is also called
            // from LoadSchema.
            contextMenuItem.Add (CreateCmdMenuItemProperty ());
            contextMenuItem.Add (CreateToolMenuItemProperty ());
            contextMenuItem.Add (CreateApplicationToolRefProperty ());

            ECProperty option = GenerateProperty ("ContextMenuItem", contextMenuItem, 92000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes a user menu with Dimension, the two criteria and modification data, all in the
        /// general category.
        /// </summary>
        private ECProperty CreateUserMenuProperty ()
            {
            ECClass subMenu   = new ECClass ("UserMenu", true);    

            ECProperty dimensionProp = GeneratePropertyInCategory ("Dimension", ECObjects.IntegerType, m_GeneralDataCategory, 100000);
            subMenu.Add (dimensionProp);
            ECPropertyPane.SetExtendedType (dimensionProp, m_DimensionExtendedType);

            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_GeneralDataCategory, 99900);
            subMenu.Add (showHideCriteria);
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_GeneralDataCategory, 99898);
            subMenu.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            subMenu.Add (CreateMenuModificationDataProperty ());

            ECProperty option = GenerateProperty ("UserMenu", subMenu, 93000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;            
            }

        /// <summary>
        /// Describes a user menu item. It combines the user-menu members with a mark criterion, an
        /// accelerator and a hidden Type, and it nests the command, tool and application-tool
        /// structs that context menu items also use.
        /// </summary>
        private ECProperty CreateUserMenuItemProperty ()
            {
            ECClass menuItem   = new ECClass ("UserMenuItemStruct", true);

            ECProperty dimensionProp = GeneratePropertyInCategory ("Dimension", ECObjects.IntegerType, m_GeneralDataCategory, 100000);
            menuItem.Add (dimensionProp);
            ECPropertyPane.SetExtendedType (dimensionProp, m_DimensionExtendedType);

            ECProperty showHideCriteria = GeneratePropertyInCategory ("ShowHideCriteria", ECObjects.StringType, m_GeneralDataCategory, 99900);
            menuItem.Add (showHideCriteria);
            ECPropertyPane.SetExtendedType (showHideCriteria, m_UseCriteriaType);

            ECProperty enableDisableCriteria = GeneratePropertyInCategory ("EnableDisableCriteria", ECObjects.StringType, m_GeneralDataCategory, 99898);
            menuItem.Add (enableDisableCriteria);
            ECPropertyPane.SetExtendedType (enableDisableCriteria, m_UseCriteriaType);

            // For user menu items, the mark condition is a ShowMarkCriteria string that uses the
            // criteria extended type, not the expression type that context menu items use.
            ECProperty showMarkCriteria = GeneratePropertyInCategory ("ShowMarkCriteria", ECObjects.StringType, m_GeneralDataCategory, 99897);
            menuItem.Add (showMarkCriteria);
            ECPropertyPane.SetExtendedType (showMarkCriteria, m_UseCriteriaType);
            ECProperty accelerator = GeneratePropertyInCategory ("Accelerator", ECObjects.IntegerType, m_GeneralDataCategory, 97000);
            menuItem.Add (accelerator);
            ECPropertyPane.SetExtendedType (accelerator, m_AcceleratorExtendedType);

            // the Type is hidden in the WinForms UI
            ECProperty type = GeneratePropertyInCategory ("Type", ECObjects.IntegerType, m_GeneralDataCategory, 99000);
            menuItem.Add (type);
            ECPropertyPane.HideProperty (type);

            menuItem.Add (CreateMenuModificationDataProperty ());
            menuItem.Add (CreateCmdMenuItemProperty ());
            menuItem.Add (CreateToolMenuItemProperty ());
            menuItem.Add (CreateApplicationToolRefProperty ());

            ECProperty option = GenerateProperty ("UserMenuItem", menuItem, 92000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes a menu item that points at a tool. Its only member is ToolPath, a string
        /// edited through the tool-path extended type.
        /// </summary>
        private ECProperty CreateToolMenuItemProperty ()
            {
            ECClass toolMenuItem   = new ECClass ("ToolMenuItemStruct", true);

            ECProperty toolPath = GeneratePropertyInCategory ("ToolPath", ECObjects.StringType, m_GeneralDataCategory, 99000);
            ECPropertyPane.SetExtendedType (toolPath, m_ToolPathExtendedType);
            toolMenuItem.Add (toolPath);

            ECProperty option = GenerateProperty ("ToolMenuItem", toolMenuItem, 91000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }

        /// <summary>
        /// Describes a command menu item as an icon specification plus processing data. The icon
        /// goes in the general category at priority 100000.
        /// </summary>
        private ECProperty CreateCmdMenuItemProperty ()
            {
            ECClass cmdMenuItem   = new ECClass ("CmdMenuItemStruct", true);

            cmdMenuItem.Add (CreateIconProperty (m_GeneralDataCategory, 100000));
            cmdMenuItem.Add (CreateProcessingDataProperty ());

            // CmdMenuItem uses priority 91000, the same as ToolMenuItem, and both are added as
            // members of the same parent classes.
            ECProperty option = GenerateProperty ("CmdMenuItem", cmdMenuItem, 91000);
            ECPropertyPane.SetMembersIndependent (option);

            return option;
            }
        }
}
