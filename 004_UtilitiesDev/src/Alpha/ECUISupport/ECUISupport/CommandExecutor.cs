using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.Collections;
using Bentley.ConfigurableECPlugin;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.EC.AbstractUI;
using Bentley.Ustn.Element;
using Bentley.Exceptions;
using Bentley.MicroStation;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Controls;

namespace Bentley.ECUISupport
{
    /// <summary>
    /// Class that can handle commands when the tool-bars and/or menu-items are clicked.
    /// </summary>
    public partial class CommandExecutor : IAUICommandExecutorExtension, IEventHookHandler, IDisposable
    {
        /// <summary>
        /// Holds the state of any command if there is any active.
        /// </summary>
        private static bool s_wasAnyCommandActiveBefore = false;
        /// <summary>
        /// Holds if select was active before.
        /// </summary>
        private static bool s_selectWasActive;

        /// <summary>
        /// The configuration config-var that is used to determine if non-graphical elements will be displayed in Element-Info.
        /// </summary>
        static String CFG_VAR_ECB_SHOW_NON_GRAPHICAL_ELEMENTS_IN_ELEMENT_INFO = "ECB_SHOW_NON_GRAPHICAL_ELEMENTS_IN_ELEMENT_INFO";

        /// <summary>
        /// Getter telling if any command is active.
        /// </summary>
        private static bool IsAnyCommandActive
        {
            // True when at least one of the five modes (highlight, transparent, zoom, isolate,
            // select) is on. The order of the checks does not matter.
            get
            {
                if (MSAUICommandManagerExtension.Highlight)
                    return true;
                if (MSAUICommandManagerExtension.Transparent)
                    return true;
                if (MSAUICommandManagerExtension.Zoom)
                    return true;
                if (MSAUICommandManagerExtension.Isolate)
                    return true;
                if (MSAUICommandManagerExtension.Select)
                    return true;
                return false;
            }
        }
        /// <summary>
        ///  Determines if the item or any of its parent items is a selection-node.
        /// </summary>
        /// <param name="displayItem">The item containing the property</param>
        /// <returns>True if the selection-node is found.</returns>
        private static bool ItemIncludesSelectionNode(AUIDisplayItem displayItem)
        {
            // A null item counts as having no selection node instead of throwing.
            if (null == displayItem) return false;
            // An item counts as a selection node when its extended data has the custom ad-hoc
            // query key. The item itself is checked before its ancestors.
            if (displayItem.ExtendedData.ContainsKey("ConfigurableNavigationProviderCustomAdhocQuery")) return true;
            AUIDisplayItem parentNode = NavigationHelper.GetParentNode(displayItem);
            if (null != parentNode)
            {
                // Walks up toward the root and stops at the first ancestor that has the key, so at
                // most one lookup is made per level of depth.
                do
                {
                    if (parentNode.ExtendedData.ContainsKey("ConfigurableNavigationProviderCustomAdhocQuery"))
                        return true;
                    parentNode = NavigationHelper.GetParentNode(parentNode);
                } while (null != parentNode);
            }
            return false;
        }

        /// <summary>
        /// Checks if any of the items contains a selection-node.
        /// </summary>
        /// <param name="selectedItems">The items to look through.</param>
        /// <returns>True if any of the items contains a selection-node.</returns>
        private static bool ItemListIncludesSelectionNode(IEnumerable<AUIDisplayItem> selectedItems)
        {
            // Stops at the first item that is, or lies under, a selection node. An empty sequence
            // gives false.
            foreach (AUIDisplayItem displayItem in selectedItems)
            {
                if (ItemIncludesSelectionNode(displayItem))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Transforms an ecEvent into extendedParameters - by using the extendedData.
        /// </summary>
        /// <param name="ecEvent">The ECEvent we need to obtain parameters from.</param>
        /// <returns>The extendedParameters from the given ECEvent.</returns>
        static private IExtendedParameters GetExtendedParameters(ECEvent ecEvent)
        {
            // Every key from the event is copied first. The display settings are then added under
            // their own fixed key.
            IExtendedParameters extendedParameters = ExtendedParameters.Create();
            if (null != ecEvent.ExtendedData)
            {
                foreach (String key in ecEvent.ExtendedData.Keys)
                {
                    extendedParameters.Add(key, ecEvent.ExtendedData[key]);
                }
            }
            // Settings are reloaded on each call, so changes saved in the options dialog apply to
            // the next event.
            DisplaySettingsData data = DisplaySettingsManager.LoadSettings();
            extendedParameters.Add(DisplaySettingsData.ExtendedParametersKey, data);
            return extendedParameters;
        }
        /// <summary>
        ///  Helper function to extract all graphical elements from the given display items.
        /// </summary>
        /// <param name="connection">Connection to the repository.</param>
        /// <param name="displayItems">The items from which we need to obtain the elements from.</param>
        /// <returns>A list of elements, represented by ElementHandles.</returns>
        private static DisposableElemHandleCollection GetElementsFromDisplayItems(RepositoryConnection connection, IEnumerable<AUIDisplayItem> displayItems, IExtendedParameters extendedParameters)
        {
            // The caller owns the returned collection and must dispose it to release the element
            // handles.
            DisposableElemHandleCollection list = new DisposableElemHandleCollection();
            foreach (AUIDisplayItem displayItem in displayItems)
            {
                // The items in the display-tree may not have ECInstances attached.
                // This occurs when a related instances are experiencing bandwidth displaying and are left behind - replaced with partial items. 
                AUIDisplayItem item = null;
                // Items with an instance are rebuilt as new navigation nodes before the locator
                // sees them. Partial items are passed through unchanged.
                if (null != displayItem.IECInstance) item = NavigationNodeCreationHelper.CreateInstanceNavigationNode(displayItem.IECInstance, true);
                else item = displayItem;
                IList<IntPtr> subList = ElementLocatorManager.GetElement(connection, item, extendedParameters);
                if (null != subList && subList.Count > 0) // skip all null-pointers that were returned - otherwise we will unboxing-null references
                    list.AddRange(subList);
            }
            return list;
        }
        /// <summary>
        /// Hook on to the Event-Hook manager.
        /// </summary>
        public CommandExecutor()
        {
            // m_appTypes is static, so every new instance rewrites the same shared array. It is
            // filled before registering so ApplicationTypes is ready once the hook is live.
            m_appTypes = new String[] {
                MultiSelectedEvent.APPLICATION,
                HelpRequestedEvent.APPLICATION,
                ShowECBDetailsEvent.APPLICATION
            };
            // The hook stays registered until Dispose is called.
            EventHookManager.RegisterEventHook(this);
        }

        /// <summary>
        /// Property giving access to the Application types this class wants to handle.
        /// </summary>
        public virtual string[] ApplicationTypes
        {
            get { return m_appTypes; }
        }

        /// <summary>
        /// These defaults hold until the first command reaches the shared code and loads the saved
        /// display settings.
        /// </summary>
        private static double s_inflationFactor = 1.5;
        private static String[] m_appTypes = null;
        private static bool s_applyOnlyToSelectedView = true;

        /// <summary>
        /// Handle command requests.
        /// </summary>
        /// <param name="connection">The connection to the repository.</param>
        /// <param name="commandID">The ID of the command we need to handle.</param>
        /// <param name="parameters">Extended parameters allocated by the caller application.</param>
        /// <returns>True if the handler handled the command</returns>
        virtual public bool ExecuteCommand(RepositoryConnection connection, String commandID, IExtendedParameters parameters)
        {
            // The pane toggle reports handled even when no toolbar provider exists, so the command
            // is never passed on.
            if ("DetailsPaneSwitchingOnOffCommand" == commandID)
            {
                if (null != DPToolBarProvider.Instance)
                    DPToolBarProvider.SwitchDetailsPaneOnOff();
                return true;
            }

            // Each toggle flips one mode and falls through to the shared code below, which applies
            // the new state to the selected items.
            if ("TransparentElements" == commandID)
            {
                MSAUICommandManagerExtension.Transparent = !MSAUICommandManagerExtension.Transparent;
            }
            else if ("HighlightElement" == commandID)
            {
                MSAUICommandManagerExtension.Highlight = !MSAUICommandManagerExtension.Highlight;
            }
            else if ("ZoomElement" == commandID)
            {
                MSAUICommandManagerExtension.Zoom = !MSAUICommandManagerExtension.Zoom;
            }
            else if ("IsolateElement" == commandID)
            {
                MSAUICommandManagerExtension.Isolate = !MSAUICommandManagerExtension.Isolate;
            }
            else if ("SelectElement" == commandID)
            {
                MSAUICommandManagerExtension.Select = !MSAUICommandManagerExtension.Select;
            }
            else if ("ZoomHighlightIsolateOptions" == commandID)
            {
                DisplaySettingsForm form = new DisplaySettingsForm();
                // Cancelling the options dialog ends the command. On OK, the reloaded settings are
                // applied below.
                if (DialogResult.OK != form.ShowDialog()) return true;
            }
            else if ("CommandResetAllViews" == commandID)
            {
                MicrostationCommands.ClearAllViews();
                return true;
            }
            else if ("CommandExecuteOnElement" != commandID)
            {
                return false;
            }
            // True only for a direct request to act on the clicked items. The toggle commands
            // arrive here with this false.
            bool clickOnItem = ("CommandExecuteOnElement" == commandID);

            DisplaySettingsData data = DisplaySettingsManager.LoadSettings();

            IExtendedParameters extendedParameters = ExtendedParameters.Create();
            extendedParameters.Add(DisplaySettingsData.ExtendedParametersKey, data);
            // These statics take their values from the settings loaded for this command.
            s_inflationFactor = (double)data.ZoomFactor;
            s_applyOnlyToSelectedView = data.ApplyOnlyToSelectedView;
            // First refresh runs with no items. The refresh with the real selection follows inside
            // the try block.
            MSAUICommandManagerExtension.UpdateCommandItems(null, false);
            // Keeps the select mode as it was before this command, so turning Select off still
            // clears the selection below.
            bool selectWasActive = s_selectWasActive;
            s_selectWasActive = MSAUICommandManagerExtension.Select;

            // With null or empty parameters nothing is located. The method returns false even
            // though a mode may already have been flipped above.
            if (null != parameters && parameters.Count >= 1)
            {
                if (!parameters.ContainsKey("displayItem"))
                {
                    return false;
                }

                // The cast throws if the displayItem entry is not a SelectArguments.
                SelectArguments args = (SelectArguments)parameters["displayItem"];

                IEnumerable<AUIDisplayItem> displayItems = args.Items;
                if (null == displayItems)
                    return false;

                bool containsSelectionNodes = ItemListIncludesSelectionNode(displayItems);

                Cursor oldCursor = null;
                DisposableElemHandleCollection list = null;
                try
                {
                    // View updates stay suspended until the finally block, so they resume on every
                    // exit, including the early returns.
                    MicrostationCommands.SuspendViewUpdates(true);
                    // Grid rows and selection nodes keep the current selection. Otherwise it is
                    // cleared while Select is on or right after it is switched off.
                    if (!args.IsGrid && !containsSelectionNodes)
                    {
                        if ((!MSAUICommandManagerExtension.Select && selectWasActive) || MSAUICommandManagerExtension.Select)
                        {
                            MicrostationCommands.SetComponentSelectState(false);
                            MicrostationCommands.ClearSelectState(true);
                        }
                    }
                    MSAUICommandManagerExtension.UpdateCommandItems(displayItems, args.IsGrid);
                    // When every mode is off and no item was clicked, no elements are located. The
                    // views are reset only if a mode was marked active before.
                    if (!IsAnyCommandActive && !clickOnItem)
                    {
                        if (s_wasAnyCommandActiveBefore)
                        {
                            s_wasAnyCommandActiveBefore = false;
                            MicrostationCommands.SetComponentViewState(false, false, false, false);
                        }
                        return true;
                        // Nothing to do! it is not a request to execute... and no commands are active.
                    }

                    //get elements from selected items

                    oldCursor = Cursor.Current;
                    list = null;
                    Cursor.Current = Cursors.WaitCursor; // may take some time...
                    // Locating elements can be slow. The wait cursor stays until the finally block
                    // restores the saved one.
                    list = GetElementsFromDisplayItems(connection, displayItems, extendedParameters);
                    if (clickOnItem)
                    {
                        bool highlight = false, zoom = false, isolate = false, select = false, transparent = false;
                        // A flag counts only when its value is exactly the string "true". A value
                        // that is not a string makes the cast throw.
                        if (parameters.ContainsKey("DO_HIGHLIGHT") && (String)parameters["DO_HIGHLIGHT"] == "true")
                        {
                            highlight = true;
                        }
                        if (parameters.ContainsKey("DO_ZOOM") && (String)parameters["DO_ZOOM"] == "true")
                        {
                            zoom = true;
                        }
                        if (parameters.ContainsKey("DO_ISOLATE") && (String)parameters["DO_ISOLATE"] == "true")
                        {
                            isolate = true;
                        }
                        if (parameters.ContainsKey("DO_SELECT") && (String)parameters["DO_SELECT"] == "true")
                        {
                            select = true;
                        }
                        if (parameters.ContainsKey("DO_TRANSPARENT") && (String)parameters["DO_TRANSPARENT"] == "true")
                        {
                            transparent = true;
                        }
                        // highlight by default
                        if (!highlight && !zoom && !isolate && !select && !transparent)
                        {
                            highlight = true;
                        }
                        // The fifth argument is the select request only for tree items that are
                        // not selection nodes. The sixth is the request as given.
                        ExecuteCommandOnElements(list, highlight, zoom, isolate, (!args.IsGrid && !containsSelectionNodes && select), select, transparent);
                    }
                    else if (s_wasAnyCommandActiveBefore && "ZoomHighlightIsolateOptions" != commandID)
                    {
                        if (!MSAUICommandManagerExtension.Highlight && !MSAUICommandManagerExtension.Zoom &&
                            !MSAUICommandManagerExtension.Isolate && !MSAUICommandManagerExtension.Select && !MSAUICommandManagerExtension.Transparent)
                            s_wasAnyCommandActiveBefore = false;
                        // This branch applies the toggle states to the views as a whole. The
                        // located list is not used here.
                        MicrostationCommands.SetViews(s_applyOnlyToSelectedView);
                        MicrostationCommands.SetComponentViewState(MSAUICommandManagerExtension.Highlight, MSAUICommandManagerExtension.Zoom,
                            MSAUICommandManagerExtension.Isolate, MSAUICommandManagerExtension.Transparent);
                        // The selection state is left alone for grid rows and selection nodes,
                        // matching the clearing rule above.
                        if (!containsSelectionNodes && !args.IsGrid)
                        {
                            MicrostationCommands.SetComponentSelectState(MSAUICommandManagerExtension.Select);
                        }
                    }
                    else
                    {
                        ExecuteCommandOnElements(list,
                            MSAUICommandManagerExtension.Highlight,
                            MSAUICommandManagerExtension.Zoom,
                            MSAUICommandManagerExtension.Isolate,
                            !args.IsGrid && !containsSelectionNodes && MSAUICommandManagerExtension.Select,
                            MSAUICommandManagerExtension.Select,
                            MSAUICommandManagerExtension.Transparent);
                    }
                }
                finally
                {
                    // Cleanup runs on every exit. The list and the saved cursor are null if the
                    // exit came before they were set.
                    if (null != list) list.Dispose();
                    if (null != oldCursor) Cursor.Current = oldCursor;
                    MicrostationCommands.SuspendViewUpdates(false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Event-call-back to handle hooks that are dispatched to the ECUISupport framework.
        /// </summary>
        /// <param name="application">The application identifier</param>
        /// <param name="hookCode">The hook-code.</param>
        /// <param name="args">The event parameters.</param>
        /// <param name="returnCode">Return some value if any is expected; 0 otherwise.</param>
        /// <returns>True if the call-back handled the event.</returns>
        virtual public bool EventCallback(String application, int hookCode, object args, ref int returnCode)
        {
            // Only the multi-select code is handled. Other codes for this application fall through
            // and return false.
            if (application == MultiSelectedEvent.APPLICATION)
            {
                if (hookCode == (int)MultiSelectedEvent.Codes.ECMultipleSelect)
                {
                    MultiSelectedEvent multiSelection = (MultiSelectedEvent)args;
                    // The details pane opens only for a single selected item that is either a
                    // search root (unless the user closed the pane by hand) or a too-many-results
                    // item.
                    if (null != multiSelection && multiSelection.SelectionControl.SelectedDisplayItemsCount == 1)
                    {
                        foreach (AUIDisplayItem displayItem in multiSelection.SelectionControl.SelectedDisplayItems)
                        {
                            if (null != displayItem && null != displayItem.ExtendedData)
                            {
                                String typeString = null;
                                DisplayItemType.TryGetFrom(displayItem.ExtendedData, out typeString);
                                if (
                                        ("ECBrowserSearchRoot_Item" == typeString && !DPToolBarProvider.DetailsClosedManually)
                                        || ("ECBrowserTooManyResultsItem" == typeString)
                                    )
                                {
                                    if (KeyinCommands.IsFormVisible && !KeyinCommands.IsDetailsFormVisible)
                                        KeyinCommands.ShowDetails(String.Empty);
                                }
                            }
                        }
                    }
                    // The grid flag comes from the concrete type of the control and overrides any
                    // flag the event carries.
                    return ExecuteSelectCommand(args, typeof(ContentModelObserverGrid) == multiSelection.SelectionControl.GetType());
                }
            }
            else if (application == HelpRequestedEvent.APPLICATION)
            {
                // Other help hook codes are still reported as handled, and returnCode is left
                // unchanged.
                if (hookCode == 14)
                    returnCode = ExecuteHelpCommand(args) ? 1 : 0;
                return true;
            }
            else if (application == ShowECBDetailsEvent.APPLICATION)
            {
                if (KeyinCommands.IsFormVisible)
                {
                    // The pane is opened first, so FocusIfOpen also applies to a pane that was
                    // opened just now.
                    if (!KeyinCommands.IsDetailsFormVisible)
                        KeyinCommands.ShowDetails(String.Empty);
                    ShowECBDetailsEvent details = (ShowECBDetailsEvent)args;
                    if (KeyinCommands.IsDetailsFormVisible && details.FocusIfOpen)
                        KeyinCommands.FocusDetails();
                }
                return true; // prevent the product from handling the event
            }

            return false;
        }

        /// <summary>
        /// Perform the selection of items into the repository, optionally apply a zoom command.
        /// </summary>
        /// <param name="args">The EC-Event contains the connection and the items.</param>
        /// <param name="isGrid">Indicates if it is a 'grid-event'. Overriding the isGrid provided in the args argument.</param>
        /// <returns>True if the event was handled.</returns>
        public static bool ExecuteSelectCommand(Object args, bool isGrid)
        {
            DisposableElemHandleCollection list = null;
            Cursor oldCursor = null;
            try
            {
                // Suspension starts before the cast, so the finally block resumes view updates on
                // every exit, including a null event.
                MicrostationCommands.SuspendViewUpdates(true);

                // An argument of another type makes this cast throw. The cast below also requires
                // the same object to be an ECEvent.
                MultiSelectedEvent multiSelection = (MultiSelectedEvent)args;
                if (null == multiSelection)
                    return false;

                bool containsSelectionNodes = ItemListIncludesSelectionNode(multiSelection.SelectionControl.SelectedDisplayItems);
                // Unlike ExecuteCommand, the selection is cleared only while Select is on.
                // Switching Select off is not tracked here.
                if (!isGrid && !containsSelectionNodes && MSAUICommandManagerExtension.Select)
                {
                    MicrostationCommands.ClearSelectState(true);
                }

                IEnumerable<AUIDisplayItem> displayItems = multiSelection.SelectionControl.SelectedDisplayItems;

                // Command items are refreshed even when no mode is active.
                MSAUICommandManagerExtension.UpdateCommandItems(displayItems, isGrid);
                if (!IsAnyCommandActive)
                    return true;  // nothing to do... and no commands are active

                // Extended data from the event is passed to the element locator together with the
                // current display settings.
                IExtendedParameters extendedParameters = GetExtendedParameters((ECEvent)args);

                //get elements from selected items

                oldCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor; // may take some time...
                list = GetElementsFromDisplayItems(multiSelection.RepositoryConnection, displayItems, extendedParameters);

                ExecuteCommandOnElements(list,
                                         MSAUICommandManagerExtension.Highlight,
                                         MSAUICommandManagerExtension.Zoom,
                                         MSAUICommandManagerExtension.Isolate,
                                         !isGrid && !containsSelectionNodes && MSAUICommandManagerExtension.Select,
                                         MSAUICommandManagerExtension.Select,
                                         MSAUICommandManagerExtension.Transparent);
            }
            finally
            {
                if (null != list) list.Dispose();
                if (null != oldCursor) Cursor.Current = oldCursor;
                MicrostationCommands.SuspendViewUpdates(false);
            }
            return true;
        }
        /// <summary>
        /// Callback to handle the event.
        /// </summary>
        /// <param name="args">The arguments passed to the event-handler.</param>
        /// <returns>True if the event was handled.</returns>
        public static bool ExecuteSelectCommand(Object args)
        {
            // Treats the event as coming from a control that is not a grid.
            return ExecuteSelectCommand(args, false);
        }
        /// <summary>
        /// Callback to handle the help-event.
        /// </summary>
        /// <param name="args">The arguements passed from the event-handler.</param>
        /// <returns>True if the event was handled.</returns>
        public static bool ExecuteHelpCommand(Object args)
        {
            HelpRequestedEvent helpArgs = (HelpRequestedEvent)args;
            Control control = helpArgs.Control;
            // Any held modifier key leaves the request unhandled so it can be processed elsewhere.
            if (Control.ModifierKeys != 0) return false; // a modifier key was pressed...
            IntPtr handle = control.Handle;
            // The help namespace is read from the _USTN_HELPNAMESPACE configuration variable on
            // each request. The topic is looked up by the tag from the event.
            MicroStation.WinForms.HHInterop.HtmlHelp_ALINK_Lookup(handle.ToInt32(), Bentley.Internal.MicroStation.Interop.MdlConfigVar.GetExpandedConfigVar("_USTN_HELPNAMESPACE"), helpArgs.HelpTag);
            return true;
        }

        /// <summary>
        /// Unhook from connections.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Unregistering happens only on an explicit Dispose. With disposing false nothing is
            // done.
            if (disposing)
            {
                Unhook();
            }
        }

        /// <summary>
        /// Public interface of Dispose, which does not need parameters.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unhook from the event-system.
        /// </summary>
        private void Unhook()
        {
            EventHookManager.UnregisterEventHook(this);
        }
    }
}
