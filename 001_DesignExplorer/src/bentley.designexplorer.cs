using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Instance;

namespace Bentley.DesignExplorer
    {
    #region --- Enums and Delegate definitions

    //====================================================================================
    // @enum        NavigatorTreeLayout
    //====================================================================================
    public enum NavigatorTreeLayout
        {
        /// <summary>
        /// Values start at 1, so default(NavigatorTreeLayout), which is 0, matches no member; set
        /// fields of this type explicitly.
        /// </summary>
        Tree = 1,   // default - treeview
        Grid = 2,   // grid
        };

    //====================================================================================
    // @enum        ActionType
    //====================================================================================
    public enum ActionType
        {
        /// <summary>
        /// The values start at 1, so default(ActionType) is 0 and matches no member.
        /// </summary>
        Individual = 1, 
        Group = 2,      // applicable to group of nodes
        };

    //====================================================================================
    // @enum        ActionItemType
    //====================================================================================
    public enum ActionItemType
        {
        /// <summary>
        /// Values are explicit, so the listing order has no effect on the numbers; Individual is 1,
        /// and 0 matches no member.
        /// </summary>
        Menu = 2,       // a sub-menu
        Toggle = 3,     // checkbox type
        Individual = 1, // regular menu item w/o toggle capabilities
        };

    //====================================================================================
    // @enum        ImageType
    //====================================================================================
    public enum ImageType
        {
        /// <summary>
        /// The values start at 1, so an unset ImageType is 0 and matches no member.
        /// </summary>
        Normal = 1,     // default node image
        Selected = 2,   // node when selected
        Collapsed = 3,  // node when collapsed
        };

    //====================================================================================
    // @enum        ChildrenType
    //====================================================================================
    public enum ChildrenType
        {
        /// <summary>
        /// The values start at 1, so an unset ChildrenType is 0 and matches no member.
        /// </summary>
        All = 1,        // get all children
        FolderType = 2, // get children that are considered folder -- functionality can be implemented by apps
        LeafType = 3,   // get leaf type children nodes -- functionality can be implemented by apps
        };

    //====================================================================================
    // @enum        NavigatorTreeViewType
    //====================================================================================
    public enum NavigatorTreeViewType
        {
        /// <summary>
        /// These members take implicit values 0 to 4 in declaration order, so inserting or
        /// reordering members renumbers them. None is 0 and is therefore the default.
        /// </summary>
        None,           // no view
        Normal,         // a simple tree view will be available that follows the type of navigation selected by the user - tree or grid view
        DropDown,       // a tree view is available with a drop down button beside it
        AddressBar,     // a address bar is currently available
        /// <summary>
        /// NavigatorTreeViewType.Grid is 4 while NavigatorTreeLayout.Grid is 2, so a numeric cast
        /// between the two enums does not map Grid to Grid.
        /// </summary>
        Grid,           // a grid view will be available - note: approapriate type of data handler (INavigatorGridHandler) has to be supplied along with Grid as the navigator type while constructing the tree.
        }

    //====================================================================================
    // @enum        NavigatorOrganizeStyle
    //====================================================================================
    public enum NavigatorOrganizeStyle
        {
        /// <summary>
        /// Flat is 0, so it is also the default of an unset NavigatorOrganizeStyle.
        /// </summary>
        Flat = 0,           // do not organize at all
        ByProperty = 1,     // organize by property names -- Useful only when there is actual property provider
        ByPropertyCount = 2, // By number of instances up to each level --may - useful only when there is actual property provider
        /// <summary>
        /// This value lies outside the 0 to 2 range of the concrete styles, so code that indexes or
        /// range-checks by style value has to handle it first.
        /// </summary>
        Inherit = -1,       // occurs only when parent's organize style is being queried
        };

    //====================================================================================
    // @enum        DataObjectAcceptLocation
    //====================================================================================
    public enum DataObjectAcceptLocation 
        {
        /// <summary>
        /// Because Reject is 0, default(DataObjectAcceptLocation) is Reject, so a result that is
        /// never assigned refuses the data object.
        /// </summary>
        Reject = 0,     // dataobject can't be accepted
        Above = 1,      // can be accepted just above the node
        Below = 2,      // can be accepted just below the node
        Into = 3,       // sub-node
        }

    //====================================================================================
    // @enum        DataObjectAcceptEffect
    //====================================================================================
    public enum DataObjectAcceptEffect
        {
        /// <summary>
        /// Because Copy is 0, default(DataObjectAcceptEffect) and an unset field read as Copy, not
        /// None. The numbers also differ from DragDropEffects in System.Windows.Forms, where None
        /// is 0, Copy 1, Move 2 and Link 4, so convert between the two by name rather than by
        /// numeric cast.
        /// </summary>
        Copy = 0,    // copy is supported 
        Move = 1,    // move is supported
        Link = 2,    // link is supported
        /// <summary>
        /// Although listed last, None is numerically the highest effect.
        /// </summary>
        None = 3,    // Effect is not specified
        }

//====================================================================================
    // @delegate    CreateDataObjectFunction
    //
    // @param       navigatorNodesIn A list of NavigatorNodes to access data provider
    //                      appropriately to construct DataObject to be copied or moved or
    //                      to be dragged and dropped
    // @returns     A valid DataObject constructed from input navigator node
    //
    // @remarks An Applicaton utilizing this API has to create this function and supply it
    //          at the appropriate call time.
    //          The call back function will be called at the time of copy/paste or have to
    //          drag and drop.
    //====================================================================================
    public delegate IDataObject CreateDataObjectFunction(List<NavigatorNode> navigatorNodesIn);

    //====================================================================================
    // @delegate    MergeClipboardCustomDataFunction
    //
    // @param       dataObjectOut this points to the new combined data object that an 
    //                      application can construct by appending the custom data of the
    //                      input data object
    // @param       dataObjectIn input DataObject
    //
    // @remarks     An application has to provide this function and supply to the API
    //              InitializeClipboardCustomDataReader before the CreateDataObjectFunction
    //              callback is supplied to the system.
    //              At the call, an application should construct an customized data in the  
    //              dataObjectOut and append/insert
    //              the custom data in the clipboards data object - so that custom data can
    //              be accepted by specific handler-instance supplied during InitializeClipboardCustomDataReader
    //==================================================================================== 
    public delegate void MergeClipboardCustomDataFunction(IDataObject dataObjectOut, IDataObject dataObjectIn);

    //====================================================================================
    // @delegate    ActionFunction
    //
    // @param       navigatorNodesIn navigator nodes on which this action should be performed
    // @returns     A non-zero value indicates that the action failed for the input nodes
    //
    // @remarks     The action call back.
    //====================================================================================
    public delegate int ActionFunction(List<NavigatorNode> navigatorNodesIn);

     //=================================================================================
    // @interface   INavigatorTreeProvider
    //=================================================================================
    public interface INavigatorTreeProvider : IProvider
        {
        /// <summary>
        ///  Property of the associated NavigatorTree
        /// </summary>
        NavigatorTree NavigatorTree { get; }       // associated  NavigatorTree

        /// <summary>
        ///  Property of the associated ActionGeneratorManager
        /// </summary>        
        ActionGeneratorManager ActionGeneratorManager { get; }

        // Gets or Sets the Layout of the Children
        NavigatorTreeLayout Layout { get; set; }

        //=====  Navigator tree methods =======================

        // Create and return a treeview root node. Remarks, root node will not be associated with the treeview
        // at this point NodeCreateStarted callback will be made before attempting to create root. Root creation
        // can be aborted by handling the NodeCreateStarted callback and defining the NodeCreateAbort base
        // argument status.
        // -- If provider does not have selection capability then returns null
        NavigatorNode CreateRoot();

        void RegisterNode(NavigatorNode nodeIn);
        void DeregisterNode(NavigatorNode nodeIn);
        bool DoesAllowChildren(NavigatorNode nodeIn);

        /// <summary>
        /// After this call all Action related properties (that is, NodeAction, IsMenu, SubNode, etc ) will be applied to the context menus.
        /// </summary>
        List<Action> GetActionList(NavigatorNode nodeIn);

        /// <summary>
        /// Used to get an instance of selection provider that typically comes from required add-ins like Bentley.DesignExplorer.Provider.Selection.dll
        /// </summary>
        /// <param name="addIn">Instance of the AddIn the caller supports is typically D.E.S</param>
        IProvider GetSelectionProvider(object addIn, IStringLocalizer localizer);
        }

    //=================================================================================
    // @interface   ISelectionHandler
    //
    // @remarks     The concrete implementation of following methods should allow Framework
    //              to navigate all the way to the domain object.
    //=================================================================================
    public interface ISelectionHandler
        {
        /// <summary>
        /// Called whenever the associated selection handler wants to clear the existing selection
        /// </summary>
        void ClearSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn);

        /// <summary>
        /// The tree is passed on every call, so one selection handler can serve several trees
        /// without holding a reference to any of them.
        /// </summary>
        void AddToSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn);

        void RemoveFromSelection(NavigatorTree treeIn, List<NavigatorNode> navigatorNodesIn);
        }

    //=================================================================================
    // @interface   IChildHandler
    //=================================================================================
    public interface IChildHandler
        {
        bool CanHaveChildren(NavigatorNode nodeIn);
        List<NavigatorNode> GetChildren(NavigatorNode nodeIn, ChildrenType typeIn);

        // When the children types are specified, applications should be capable of differentiating based 
        // on type. This implementation will become more useful when navigating very large hierarchies.
        // More specifically this will be useful in the context of actions.
        }

    //=================================================================================
    // @interface   IActionGenerator
    //=================================================================================
    public interface IActionGenerator 
        {
        // return number of actions obtained for the node
        int GetActionList(NavigatorNode nodeIn, List<Action> actionArrayOut);
        }

    //=================================================================================
    // @interface   IDisplayNameHandler
    //
    // @remarks     When the displayname handler is set to NULL then Text version of the
    //              node will be used as the Displayname
    //=================================================================================
    public interface IDisplayNameHandler
        {
        string GetDisplayName (NavigatorNode nodeIn);
        }

    //====================================================================================
    // @interface   IDisplayImageHandler
    //
    // @remarks     When the displayimage handler is set to NULL then corresponding provider's 
    //              NodeImage will be used for all the node types.
    //=================================================================================
    public interface IDisplayImageHandler
        {
        // a negative return value indicates that node image will fallback on default provider's node image. See provider's nodeimage property
        int GetImageIndex(NavigatorNode nodeIn, ImageType imageTypeIn); 
        }

    //=================================================================================
    // @interface   IToolTipHandler
    //=================================================================================
    public interface IToolTipHandler
        {
        string GetToolTip(NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IDisplayBoldHandler
    //=================================================================================
    public interface IDisplayBoldHandler
        {
        bool IsBold(NavigatorNode nodeIn);
        }


    //=================================================================================
    // @interface   IDisplayForeColorHandler
    //=================================================================================
    public interface IDisplayForeColorHandler
        {
        Color GetForegroundColor (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IDisplayBackColorHandler
    //=================================================================================
    public interface IDisplayBackColorHandler
        {
        Color GetBackgroundColor (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IItemCheckedHandler
    //=================================================================================
    public interface IItemCheckedHandler
        {
        // Note: If TreeView is not of type TreeViewWithCheckBoxes then all calls will return false
        bool IsChecked (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IClipboardSourceHandler
    //=================================================================================
    public interface IClipboardSourceHandler
        {
        List<string> GetDataObjectNames(NavigatorNode nodeIn);
        
        bool CanBeClipboardCopied (NavigatorNode nodeIn);
        bool CanBeClipboardCut (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IClipboardTargetHandler
    //=================================================================================
    public interface IClipboardTargetHandler  
        {
        /// <summary>
        /// Each clipboard node handler should answer if it can accept the DataObject as specified
        /// resulting in the returned location 
        /// as Above a node, Below a node or Into
        /// a node
        /// </summary>
        /// <param name="nodeIn">Current node
        /// over which the dragged action is occuring.</param>
        /// <param name="dataObjectIn">Dataobject created from the current selection that needs to be acceopted
        /// </param>
        /// <param name="acceptPositionIn">Relative position of the mouse on the target node as a ratio to size.
        /// For exmaple, if
        /// the mouse is on the top of the target node then acceptPositionIn will be 0.0 and if it is on the bottom
        /// then it will be 
        /// 1.0 and so.
        /// </param>
        /// <param name="effect">Drag-action being performed</param>
        /// <returns>DataObjectAcceptLocation indicated whether data object can be accepted or not</returns>
        DataObjectAcceptLocation CanAcceptDataObject(NavigatorTree treeIn, NavigatorNode nodeIn, IDataObject dataObjectIn, Double acceptPositionIn, DataObjectAcceptEffect effect);
        // returns non-zero value on error
        int AcceptData(NavigatorTree treeIn, NavigatorNode nodeIn, IDataObject dataObjectIn, DataObjectAcceptLocation acceptLocationIn, DataObjectAcceptEffect effect);
        }

    //=================================================================================
    // @interface   IDeleteHandler
    //=================================================================================
    public interface IDeleteHandler
        {
        bool CanBeDeleted (NavigatorNode nodeIn);
        // returns non-zero value on error
        int Delete (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   INavigatorGridHandler
    //
    // @remarks     Supplies the columns of the grid view
    //=================================================================================
    public interface INavigatorGridHandler
        {
        /// <summary>
        /// This is the handler that the Grid view type of NavigatorTreeViewType requires when the
        /// tree is constructed.
        /// </summary>
        List<NavigatorGridColumn> GridColumns { get; }
        }

    //=================================================================================
    // @interface   IOrganizerHandler 
    //
    // @remarks     Organizer's components are called first before this interface is called into during
    //              building time. If the organizer does not have a valid wrapper then this interface will be 
    //              called into organize.
    //              During Organize Operation, this interface will be called first and the organizer's components
    //              will be called next.
    //              Type of organization is determined by the navigator's organizer. See Organizer.NavigatorOrganizeStyle
    //              and Navigator.Organizer
    //              In addition to this, 
    //              since Folders take up some display area, it is often useful to have no folder
    //              for organizing nodes. instead if we think of something like the keywords on the schema node,
    //              then those can be flat listed. One can specify such type of organize using NavigatorOrganizeStyle.Flat
    //=================================================================================
    public interface IOrganizerHandler
        {
        // Navigator - If true then all nodes that its organizer can wrap must be accepted. See IWrapperHandler
        // of the organizer and Organizer.CanBeWrapped 
        bool CanBeOrganized (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IGetNameHandler
    //
    // @remarks     Get name update all the native data representing domain oject
    //=================================================================================
    public interface IGetNameHandler
        {
        string GetName (NavigatorNode nodeIn); 
        }

    //=================================================================================
    // @interface   ISetNameHandler 
    //
    // @remarks     Set name update all the native data representing domain oject
    //=================================================================================
    public interface ISetNameHandler 
        {
        int SetName (NavigatorNode nodeIn, string nameIn);
        bool CanBeRenamed (NavigatorNode nodeIn); 
        }

    // used to keep track of Id's by data providers; for example most schema have valid ID's that can be used for 
    // navigator persistence and
    // cudtom data-exchange. Custom data exchanger can use this id to locate and setup framework appropriately
    //=================================================================================
    // @interface   IGetIDHandler
    //
    // @remarks     Needed for persistence
    //=================================================================================
    public interface IGetIDHandler
        {
        string GetID (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   ISelectionEnabledHandler
    //
    // @remarks     Handler for selectoion-capability of the node
    //=================================================================================
    public interface ISelectionEnabledHandler
        {
        bool IsSelectionEnabled (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IDomainObjectHandler
    // 
    // @remarks     Object must be wrapped in an ECInstance wrapper
    //=================================================================================
    public interface IDomainObjectHandler
        {
        object GetDomainObject (NavigatorNode nodeIn);
        }

    //=================================================================================
    // @interface   IDomainObjectHiliteHandler
    //=================================================================================
    public interface IDomainObjectHiliteHandler
        {
        /// <summary>
        /// These take no node, so what gets highlighted is fixed by the implementing instance
        /// itself.
        /// </summary>
        void Hilite();
        void Dehilite();
        }

    //=================================================================================
    // @interface   IStringLocalizer
    //
    // @remarks     used to localize string
    //=================================================================================
    public interface IStringLocalizer
        {
        string GetLocalizedString (string resoureStringIn);
        }

    //=================================================================================
    // @interface   IPropertyHandler
    //
    // @remarks     use this interface to get/set a property on the domain object
    //=================================================================================
    public interface IPropertyHandler
        {
        /// <summary>
        /// Property values travel as strings in both directions, and the name is a plain string, so
        /// any conversion to or from the domain type happens inside the implementation.
        /// </summary>
        string GetPropertyString (NavigatorNode nodeIn, string propertyNameIn);
        /// <summary>
        /// The bool return is the only success signal available to callers.
        /// </summary>
        bool SetPropertyString (NavigatorNode nodeIn, string propertyNameIn, string valueIn);
        }

    //=================================================================================
    // @interface   IPropertyDisplayHandler
    //
    // @remarks     used as an interface to display property similar to IDisplayNameHandler
    //=================================================================================
    public interface IPropertyDisplayHandler
        {
        string GetPropertyDisplayString (NavigatorNode nodeIn, string propertyNameIn);
        }

    //=================================================================================
    // @interface   IPropertyPaneGenerator
    //
    // @remarks     Used to generate a custom property pane for the navigator
    //=================================================================================
    public interface IPropertyPaneGenerator
        {
        ECPropertyPane GetPropertyPane(string stateFileNameIn);
        }

    //=================================================================================
    // @interface   IPropertyGenerator
    //
    // passes thru properties or is an owner/parent of all its {*redundatn*} children properties
    //=================================================================================
    public interface IPropertyGenerator
        {
        ECInstanceList GetPropertyList(NavigatorNode nodeIn);
        // this is needed by quick property panel to determine a list at would be updated when ever this node is 'refreshed' in the 
        // property panel
        bool PassesThruChildrenProperties (NavigatorNode nodeIn); 
        }

    //=================================================================================
    // @interface   IProvider
    //=================================================================================
    public interface IProvider
        {        
        // This property establish connection with the parent application from the provider 
        object Application { get; }

        string Name { get; }
        string LocalizedName { get; }
        /// <summary>
        /// IProvider exposes no setter for IsEnabled; through this interface it changes only via
        /// Enable and Disable, whereas Visible can be set directly.
        /// </summary>
        bool IsEnabled { get; }

        bool Visible { get; set; }

        string ImageName { get; set; }

        void Enable();
        void Disable();
        void Reload();
        void Refresh(bool refreshPropertiesIn);
        /// <summary>
        /// The Schedule forms return void, so callers cannot learn when the reload or refresh
        /// actually runs.
        /// </summary>
        void ScheduleReload(); 
        void Clear();
        void ScheduleRefresh (bool reloadPropertiesIn);
        }

    //=================================================================================
    // @interface   IProviderEventTracking
    //
    // @remarks     Implement this interface if the provider needs to be capable of
    //              'Tracking' any event like 'Selection Manager' event
    //=================================================================================
    public interface IProviderEventTracking
        {
        void EnableEventTracking ();
        void DisableEventTracking ();
        }

    //=================================================================================
    // @interface   IProviderToolBoxHandler
    //
    // @remarks     Implement this interface if the provider needs to supply a ToolBoxItem.
    //              And return the tool box in SetProviderToolBox, if the toolbox is already exist;
    //              othervise build a new one.    
    //
    //              The provider's panel should be completely reloaded here as well.
    //=================================================================================
    public interface IProviderToolBoxHandler
        {
        ProviderToolItem[] GetProviderToolItems (IProvider providerIn);

        /// <summary>
        /// The toolbox and panel are passed as a plain Control, so any WinForms control can fill
        /// the role.
        /// </summary>
        void SetProviderToolBox  (IProvider providerIn, Control toolBoxIn);
        void SetProviderToolItemsEnableStatus(IProvider providerIn);
        
        /// <summary>
        /// Every member takes the provider, so one handler object can serve the panels and
        /// toolboxes of several providers.
        /// </summary>
        Control GetProviderPanel (IProvider providerIn);
        void SetProviderPanel (IProvider providerIn, Control panelIn);
        void SetProviderPanelEnableStatus(IProvider providerIn);
        }

    //=================================================================================
    // @enum    ProxyHints
    //
    // @remarks     This information is used to get the actual domain object instance.
    //=================================================================================
    public enum ProxyHints
        {
        /// <summary>
        /// FromProxy is listed first, but default(ProxyHints) is FromBase, because FromBase has the
        /// value 0.
        /// </summary>
        FromProxy = 1,      // default case 
        FromBase = 0,       // first call the base implementation - when base object as a proxy defined
        };
    /// <summary>
    /// Both handlers follow the standard (sender, args) pattern, so they can back ordinary C#
    /// events.
    /// </summary>
    public delegate void NavigatorTreePathEventHandler(
        object senderIn, NavigatorTreePathEventArgs eventArgsIn);
    public delegate void NavigatorTreeEventHandler(
    object senderIn, NavigatorTreeEventArgs eventArgsIn);
    public enum NodeCreateStatus
        {
        /// <summary>
        /// Being 0, this is also the value of an unassigned NodeCreateStatus, so a status left
        /// untouched means the tree does not create the node itself.
        /// </summary>
        CREATE_DONE = 0,        // node has been created by the event handler, any number of counts or other processing 
                                // maybe done - no need to create node to the tree
        CREATE_CONTINUE = 1,    // normal - create node and all attendant provider processing as well
        CREATE_ABORT = 2,       // do not create this node - ignore
        }

    /// <summary>
    /// Provides additional properties for the SHAutoComplete() option.  
    /// To enable autocomplete for the file system, use the SHAC_FILESYSTEM flag alone; this setting includes the AutoSuggest and AutoAppend features. If only SHAC_FILESYSTEM | SHAC_URLALL is specified, the autoappend feature is enabled; otherwise, use the SHAC_AUTOAPPEND_FORCE_ON flag to force it to be on. Similarly, autosuggest is enabled only by specifying SHAC_FILESYSTEM; use SHAC_AUTOSUGGEST_FORCE_ON to force it on.
    /// </summary>
    public enum SHACFlags : int
        {
        /// <summary>
        /// SHAC_AUTOAPPEND_FORCE_OFF is written with unchecked because 0x80000000 exceeds
        /// int.MaxValue, so as an int it is negative (-2147483648). SHAC_URLALL refers to members
        /// declared after it, which C# allows, and works out to 0x4 | 0x2 = 0x6. The enum has no
        /// Flags attribute, so combined values are joined with explicit casts, and ToString prints
        /// a plain number for any combination that matches no member.
        /// </summary>
        SHAC_DEFAULT = 0x00000000,

        /// <summary>
        /// Include the autoappend feature with SHAC_FILESYSTEM and SHAC_URLALL to explicitly prohibit its activation.
        /// </summary>
        SHAC_AUTOAPPEND_FORCE_OFF = unchecked((int)0x80000000),

        /// <summary>
        /// Include the autoappend feature with SHAC_FILESYSTEM alone to explicitly activate the autoappend feature.
        /// </summary>
        SHAC_AUTOAPPEND_FORCE_ON = 0x40000000,

        /// <summary>
        /// Include the autosuggest feature with SHAC_FILESYSTEM alone to explicitly prohibit its activation.
        /// </summary>
        SHAC_AUTOSUGGEST_FORCE_OFF = 0x20000000,

        /// <summary>
        /// Include the autosuggest feature with SHAC_FILESYSTEM alone to explicitly activate the autosuggest feature.
        /// </summary>
        SHAC_AUTOSUGGEST_FORCE_ON = 0x10000000,

        /// <summary>
        /// Include the file system directories in the optional predefined enumeration of AutoComplete strings. Enables autosuggest and autoappend except when this feature is disabled by including SHAC_AUTOAPPEND_FORCE_OFF and SHAC_AUTOSUGGEST_FORCE_OFF in the list.
        /// </summary>
        SHAC_FILESYS_DIRS = 0x00000020,

        /// <summary>
        /// Use the file system to populate the optional predefined enumeration of AutoComplete strings. Enables autosuggest and autoappend except when this feature is disabled by including SHAC_AUTOAPPEND_FORCE_OFF and SHAC_AUTOSUGGEST_FORCE_OFF in the list.
        /// </summary>
        SHAC_FILESYS_ONLY = 0x00000010,

        /// <summary>
        /// Use all other available enumerations as the AutoComplete source. It combines the bit flags SHAC_URLMRU and SHAC_URLHISTORY by using the bitwise OR operator. Requires OLE initialization.
        /// </summary>
        SHAC_URLALL = (SHAC_URLMRU | SHAC_URLHISTORY),

        /// <summary>
        /// Allow the user to navigate with the TAB key through the child components of the dialog box. 
        /// </summary>
        SHAC_USETAB = 0x00000008,

        /// <summary>
        /// Use the most recently used URLs to populate the AutoComplete list. Requires OLE initialization.
        /// </summary>
        SHAC_URLMRU = 0x00000004,

        /// <summary>
        /// Use the URL history list to populate the AutoComplete list. Requires OLE initialization.
        /// </summary>
        SHAC_URLHISTORY = 0x00000002,

        /// <summary>
        /// This is bit 0; every other source or force flag occupies a different bit, so they can be
        /// OR-ed together without overlap.
        /// </summary>
        SHAC_FILESYSTEM = 0x00000001
        }

    #endregion
    }
