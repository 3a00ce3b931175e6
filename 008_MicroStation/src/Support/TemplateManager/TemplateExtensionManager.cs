/*
 * Keeps one shared manager for the customization data trees: element templates, toolboxes, tasks,
 * main tasks, menus, context menus, view popup menus and tentative popup menus. The trees are
 * stored by tree type and reached through static accessors that go through the lazily created
 * Instance. The manager tracks the active design file pointer, which loading and refresh paths
 * need before they do any work. Work is handed to registered customize and style extenders for
 * comparing, activating, copying and attaching template data. After data changes, it rebuilds
 * dependent UI (task navigation, menus, template selector, edit dialogs), builds XML difference
 * reports, looks up localized strings and caches icon data.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Resources;
using System.Reflection;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class TemplateExtensionManager : IECSchemaLocater
    {
        /// <summary>
        /// Created in the constructor and exposed through ApplicationState, which reads it without
        /// a null check because Instance always creates the manager first.
        /// </summary>
        private CustomizeState                  m_ApplicationState;
        /// <summary>
        /// Held only for callers through the TemplateManagerAddin property; nothing else here reads
        /// it.
        /// </summary>
        private AddIn                           m_TemplateManagerAddin;
        /// <summary>
        /// The single shared manager, created and initialized on first access of Instance and never
        /// reset here.
        /// </summary>
        private static TemplateExtensionManager s_TemplateExtensionManager = null;
        /// <summary>
        /// Built on the first GetLocalizedString call, from the "LocalizableStrings" resources of
        /// the executing assembly, and reused by both overloads afterwards.
        /// </summary>
        private static System.Resources.ResourceManager s_stringResourceManager = null;        
        /// <summary>
        /// Static, so the native setup in Initialize runs at most once per process.
        /// </summary>
        private static bool                     s_initialized = false;
        /// <summary>
        /// Set while ActivateToolByPath runs so that a nested call made during activation returns
        /// at once instead of activating again.
        /// </summary>
        private static bool                     s_currentlyProcessingCmd = false;
        /// <summary>
        /// Icon data cache keyed by resource id; each list holds entries for that id that differ by
        /// resource type or owner task, e.g. id 5 may hold (type 1, "A") and (type 1, "B").
        /// </summary>
        private static Dictionary<int, List<MdlIconData>> s_MdlIconDataCache = new Dictionary<int, List<MdlIconData>>();

        /// <summary>
        /// Pointer to the active design file; it stays null until SetActiveDgnFile is called, and
        /// while it is null RefreshExternalData does nothing and GetActiveFileName returns an empty
        /// string.
        /// </summary>
        private unsafe Bentley.DgnFile* m_activeDgnFileP;
        /// <summary>
        /// Only stores the pointer; it does not reload any tree, so callers must reload or refresh
        /// caches themselves after switching files.
        /// </summary>
        internal unsafe void SetActiveDgnFile (Bentley.DgnFile* fileP)
            {
            m_activeDgnFileP = fileP;
            }
        public unsafe Bentley.DgnFile* GetActiveDgnFile()
            {
            return m_activeDgnFileP;
            }
        /// <summary>
        /// Compares by pointer identity, not by file name.
        /// </summary>
        public unsafe bool IsActiveDgnFile (Bentley.DgnFile* fileP)
            {
            return fileP == m_activeDgnFileP;
            }
        /// <summary>
        /// Stays null until the first AddContextMenuProvider call creates the list.
        /// </summary>
        protected ECMenuProviderList            m_menuProviders;
        /// <summary>
        /// Read and written through the static ActiveElementTemplate property.
        /// </summary>
        protected ECXDataTreeNode               m_ActiveElementTemplate;
        /// <summary>
        /// Registration order matters: activation, comparison and default-data calls visit
        /// extenders in this order, and CreateDefaultToolData uses only the first UI extender.
        /// </summary>
        protected List<ICustomizeExtender>      m_CustomizeExtenders;
        protected List<IStyleTemplateExtender>  m_StyleTemplateExtenders;
        protected List<IECXDataTreeEditDialogs> m_DataTreeEditDialogs;
        /// <summary>
        /// Keyed by the int value of ECXDataTreeType; all entries are added in the constructor and
        /// the static tree accessors index it directly.
        /// </summary>
        protected Dictionary<int, ECXDataTree>  m_DataTrees;
        protected string                        m_LastToolPathActivated;
        /// <summary>
        /// Lazily built cache for MergedTaskTreeNodeCollection; RefreshTaskTools sets it to null so
        /// the next read rebuilds it.
        /// </summary>
        protected ECXDataTreeNodeCollection     m_MergedTaskTreeNodeCollection;

        /// <summary>
        /// Builds the eight data trees, each with the same application id and node type, its own
        /// minor id, and a user and a system dgnlib list variable. LoadDataTree and LoadDgnLibs
        /// later read those variables.
        /// </summary>
        public TemplateExtensionManager()
            {
            m_ApplicationState          = new CustomizeState();
            m_CustomizeExtenders        = new List<ICustomizeExtender>();
            m_StyleTemplateExtenders    = new List<IStyleTemplateExtender>();
            m_DataTreeEditDialogs       = new List<IECXDataTreeEditDialogs>();
            m_ActiveElementTemplate     = null;
            m_MergedTaskTreeNodeCollection = null;
            m_LastToolPathActivated     = string.Empty;

            // Create the set of ECXDataTree objects that the application will support.  For now, this set
            // is static eventhough it's stored in a dictionary which supports an insert procedure.
            m_DataTrees = new Dictionary<int, ECXDataTree>();

            // Element templates are the only tree that reads MS_DGNLIBLIST and
            // _USTN_SYSTEMDGNLIBLIST. They do not set CollectDataOnlyFromDgnlib, so LoadDataTree
            // always reads the active file for them.
            ECXDataTree tree = new ECXDataTree ("ElementTemplates", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ElementTemplateMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_DGNLIBLIST", "_USTN_SYSTEMDGNLIBLIST", true );
            m_DataTrees.Add((int)(ECXDataTreeType.ElementTemplates), tree);

            tree = new ECXDataTree ("ToolBoxes", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ToolBoxMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            // With CollectDataOnlyFromDgnlib set, LoadDataTree reads the active file only when
            // that file is in the dgnlib list or capability 510 is enabled.
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.ToolBoxes), tree);

            tree = new ECXDataTree ("Tasks", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.TaskMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            // Tasks and MainTasks share the same application id and node type, but get different
            // hash prefixes: one backslash here and two for MainTasks.
            tree.HashValuePrefix = "\\";
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.Tasks), tree);

            tree = new ECXDataTree ("MainTasks", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.MainTaskMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            tree.HashValuePrefix = "\\\\";
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.MainTasks), tree);

            // Menus is the only tree built with false as the last constructor argument. It keeps
            // CollectDataOnlyFromDgnlib at its default, and ConstructMenuDataTree later merges its
            // file entries into one baseline.
            tree = new ECXDataTree ("Menus", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.MenuMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", false );
            m_DataTrees.Add((int)(ECXDataTreeType.Menus), tree);

            tree = new ECXDataTree ("ContextMenus", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ContextMenuMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.ContextMenus), tree);

            tree = new ECXDataTree ("ViewPopupMenus", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ViewPopupMenuMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.ViewPopupMenus), tree);

            tree = new ECXDataTree ("TentativePopupMenus", (ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.TentativePopupMenuMinorId, (uint)CustomizeDataValues.Type66NodeType, "MS_GUIDGNLIBLIST", "_USTN_SYSTEM_GUIDGNLIBLIST", true );
            tree.CollectDataOnlyFromDgnlib = true;
            m_DataTrees.Add((int)(ECXDataTreeType.TentativePopupMenus), tree);
            }

        /// <summary>
        /// Instance calls this right after construction; the static flag makes repeat calls return
        /// at once. Native support is set up first, then the attribute handlers, and last the node
        /// handler is built and registered with the native side.
        /// </summary>
        public unsafe void Initialize()
            {
            if ( s_initialized )
                return;

            wrapper_initializeNativeSupport();
            s_initialized = true;

            Bentley.ECXAttributes.ECXAttributes.Initialize();
            TemplateReferenceAttributes.InitializeHandler();
            FragmentAttributes.InitializeHandler();

            // The handler object is built in place, by PlacementCtor, inside a 12-byte native
            // block; if the allocation returns null, handler stays null and null is what gets
            // registered.
            DataNodeType66Handler* memory = (DataNodeType66Handler*) wrapper_new (12);
            DataNodeType66Handler* handler = null;
            bool constructed = false;
            try
                {
                if (null != memory)
                    handler = DataNodeType66Handler.PlacementCtor (memory);
                // Reached only if PlacementCtor did not throw, so the finally block frees the
                // block just when the exception path left it without a live handler.
                constructed = true;
                }
            finally
                {
                // Release the memory only if the handler could not be constructed in it.
                if (!constructed)
                    wrapper_delete (memory);
                }
            // The handler is registered even when it is null, that is, when the allocation failed.
            wrapper_mdlSystem_setECXDataTreeNodeType66Handler ((Bentley.Ustn.IECXDataTreeNodeType66Handler*) handler);
            }

        /// <summary>
        /// Returns an XML fragment that opens StandardsError, writes a complete StandardSource
        /// section, then opens Errors and its Columns. StandardsError and Errors are left unclosed,
        /// because CompareInstanceData appends each extender's error text and then the
        /// GenerateErrorFooter output after it.
        /// </summary>
        private string GenerateErrorHeader (ECXDataTreeNode localNode, ECXDataTreeNode dgnlibNode)
            {
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
            writer.Formatting = Formatting.None;

            writer.WriteStartElement ("StandardsError");
            writer.WriteStartElement ("StandardSource");

            string label;
            // The title says whether a library template with the same path was found; the Row
            // naming that template and its library file is written only in that case.
            if (null != dgnlibNode)
                {
                label = TemplateExtensionManager.GetLocalizedString ("SCLABEL_MatchingElementTemplate");
                }
            else
                {
                label = TemplateExtensionManager.GetLocalizedString ("SCLABEL_NoMatchingElementTemplate");
                }
            writer.WriteElementString ("Title", label);

            writer.WriteStartElement ("Columns");
            writer.WriteAttributeString ("name", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_ElementTemplate"));
            writer.WriteAttributeString ("source", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_Library"));
            writer.WriteEndElement ();  // Columns

            if (null != dgnlibNode)
                {
                writer.WriteStartElement ("Row");
                writer.WriteAttributeString ("name", dgnlibNode.FullPath);
                writer.WriteAttributeString ("source", dgnlibNode.ParentDgnFile.FileName);
                writer.WriteEndElement ();  // Row
                }

            writer.WriteEndElement ();  // StandardSource

            writer.WriteStartElement ("Errors");

            writer.WriteElementString ("ErrorHeading", TemplateExtensionManager.GetLocalizedString ("SCLABEL_DifferencesBetweenLocalTemplateStandard"));

            writer.WriteStartElement ("Columns");
            writer.WriteAttributeString ("name", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_Property"));
            writer.WriteAttributeString ("current", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_CurrentValue"));
            writer.WriteAttributeString ("standard", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_StandardValue"));
            writer.WriteEndElement ();  // Columns

            writer.Flush ();
            // Flush pushes the buffered XML into the memory stream; rewinding to the start lets
            // the reader return everything written.
            stream.Seek (0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader (stream);
            return reader.ReadToEnd ();
            }

        /// <summary>
        /// Same layout as GenerateErrorHeader, but the row names the template node itself and its
        /// own file, and the heading describes element-versus-template differences; it returns an
        /// empty string for a null node.
        /// </summary>
        private string GenerateElementErrorHeader (ECXDataTreeNode localNode)
            {
            if (null == localNode)
                return string.Empty;

            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
            writer.Formatting = Formatting.None;

            writer.WriteStartElement ("StandardsError");
            writer.WriteStartElement ("StandardSource");

            writer.WriteElementString ("Title", TemplateExtensionManager.GetLocalizedString ("SCLABEL_MatchingElementTemplate"));

            writer.WriteStartElement ("Columns");
            writer.WriteAttributeString ("name", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_ElementTemplate"));
            writer.WriteAttributeString ("source", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_Library"));
            writer.WriteEndElement ();  // Columns

            writer.WriteStartElement ("Row");
            writer.WriteAttributeString ("name", localNode.FullPath);
            writer.WriteAttributeString ("source", localNode.ParentDgnFile.FileName);
            writer.WriteEndElement ();  // Row

            writer.WriteEndElement ();  // StandardSource

            writer.WriteStartElement ("Errors");

            writer.WriteElementString ("ErrorHeading", TemplateExtensionManager.GetLocalizedString ("SCLABEL_DifferencesBetweenElementAndLocalTemplate"));

            writer.WriteStartElement ("Columns");
            writer.WriteAttributeString ("name", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_Property"));
            writer.WriteAttributeString ("current", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_CurrentValue"));
            writer.WriteAttributeString ("standard", TemplateExtensionManager.GetLocalizedString ("SCLABEL_Attribute_StandardValue"));
            writer.WriteEndElement ();  // Columns

            writer.Flush ();
            stream.Seek (0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader (stream);
            return reader.ReadToEnd ();
            }

        #region TemplateExtensionManager extensions to be used by external classes so they don't have to know how the data tress, file entries, etc are structured
        public event CustomizeDataRefreshEventHandler OnCustomizeDataRefresh;
        public event TemplateActivatedEventHandler OnActivateTemplate;
        public event TaskActivatedEventHandler OnActivateTask;
        public event ToolActivatedEventHandler OnActivateTool;

        /// <summary>
        /// Each Trigger method copies the event delegate to a local before the null check, so a
        /// handler removed between the check and the call cannot cause a null invocation.
        /// </summary>
        public void TriggerCustomizedUIChangedEvent (ChangedDataType changeType)
            {
            Templates.Support.CustomizeDataRefreshEventHandler handler = OnCustomizeDataRefresh;
            if (null != handler)
                handler (changeType);
            }
        public void TriggerTemplateActivatedEvent (string templatePath)
            {
            Templates.Support.TemplateActivatedEventHandler handler = OnActivateTemplate;
            if (null != handler)
                handler (templatePath);
            }
        public void TriggerToolActivatedEvent (string toolPath, ToolActivationType activationType)
            {
            Templates.Support.ToolActivatedEventHandler handler = OnActivateTool;
            if (null != handler)
                handler (toolPath, activationType);
            }
        public void TriggerTaskActivatedEvent (string taskPath)
            {
            Templates.Support.TaskActivatedEventHandler handler = OnActivateTask;
            if (null != handler)
                handler (taskPath);
            }

        /// <summary>
        /// Returns the manager's dictionary; reading it goes through Instance, which creates and
        /// initializes the manager on first use.
        /// </summary>
        public static Dictionary<int, ECXDataTree> DataTrees
            {
            get
                {
                if (null != Instance)
                    return Instance.m_DataTrees;

                return null;
                }
            }
        public void AddContextMenuProvider(IECContextMenuProvider provider)
            {
            if (null == m_menuProviders )
                m_menuProviders = new ECMenuProviderList();

            m_menuProviders.Add (provider);
            }
        /// <summary>
        /// Builds the merged task list once and caches it. It first uses the explicit GUI task root
        /// paths; only if none of them resolve does it gather every task node from the active file
        /// and the two GUI dgnlib lists.
        /// </summary>
        public ECXDataTreeNodeCollection MergedTaskTreeNodeCollection 
            { 
            get 
                {
                ECXDataTreeNodeCollection mergedTaskCollection = m_MergedTaskTreeNodeCollection;
                if ( null != mergedTaskCollection )
                    return mergedTaskCollection;

                // If the user has explicitly enumerated a set of Task IDs to be included in the main task bar, that's what we should return
                mergedTaskCollection = new ECXDataTreeNodeCollection();
                string[] guiTaskRoots = ToolBoxManager.GetGuiTaskRoots();
                if ( null != guiTaskRoots )
                    {
                    // Null and empty root paths are skipped; e.g. roots {"\\A", "", null} lead to
                    // one lookup, and if "\\A" is not in the task tree the list stays empty and
                    // the fallback below runs.
                    for (int light = 0; light < guiTaskRoots.Length; light += 1)
                        {
                        if ( null != guiTaskRoots[light] && guiTaskRoots[light].Length > 0 )
                            {
                            ECXDataTreeNode taskNode = TaskDataTree.FindNodeByPath (guiTaskRoots[light], null);
                            if ( null != taskNode )
                                mergedTaskCollection.AddOrphan (taskNode);
                            }
                        }
                    }

                // If we didn't find the master list named tasks, then we need to read all the tasks from the dgnlib files.  This
                //  will include tasks that have the kind of Task that means "do not place in GUI", so remember to check that flag 
                // when displaying the tasks.
                if (0 == mergedTaskCollection.Count)
                    {
                    FileNameList mergedDgnlibList = new FileNameList();
                    // The active file goes in at index 0 so its tasks come before library tasks;
                    // it is included only when LoadUICustomizationsFromActiveFile allows it.
                    if ( LoadUICustomizationsFromActiveFile && null == mergedDgnlibList.FindByName (Instance.GetActiveFileName())   )
                        mergedDgnlibList.Insert (0, new FileName (Instance.GetActiveFileName()));

                    mergedDgnlibList.LoadUsingCfgVariable ("MS_GUIDGNLIBLIST",          false);
                    mergedDgnlibList.LoadUsingCfgVariable ("_USTN_SYSTEM_GUIDGNLIBLIST", false);

                    foreach (FileName dgnlibFile in mergedDgnlibList)
                        {
                        // Files are matched by stored name against the task tree's file list; a
                        // listed file with no entry, an entry hidden from the customize dialog, or
                        // an entry with no nodes adds nothing.
                        DgnFileEntry fileEntry = TaskDataTree.FileList.GetEntryByName (dgnlibFile.StoredName);
                        if ( null != fileEntry && fileEntry.DisplayInCustomizeDialog && 0 != fileEntry.GetNodeCount (false) )
                            {
                            foreach (ECXDataTreeNode node in fileEntry.Nodes)
                                mergedTaskCollection.AddOrphan (node);
                            }
                        }
                    }

                // The result is cached even when empty, so the lookups run again only after the
                // field is cleared by RefreshTaskTools or the setter.
                m_MergedTaskTreeNodeCollection = mergedTaskCollection;
                return mergedTaskCollection;
                }
            set { m_MergedTaskTreeNodeCollection = value; }
            }
        /// <summary>
        /// True only when the toolbox tree has a current file and either that file is a dgnlib or
        /// capability 510 is enabled. LoadDataTree checks the same capability number when deciding
        /// whether to read the active file.
        /// </summary>
        public static bool LoadUICustomizationsFromActiveFile 
            { 
            get
                {
                if (null != ToolBoxDataTree.CurrentFile && 
                    (true == ToolBoxDataTree.CurrentFile.IsDgnLib || Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (510)) )
                    {
                    return true;
                    }
                return false;
                }
            }
        /// <summary>
        /// These hand out the manager's own lists, so adding to them directly skips the class-name
        /// duplicate check done by AddTemplateExtender and AddStyleTemplateExtender.
        /// </summary>
        public static List<ICustomizeExtender>   TemplateSchemaExtenders { get { return (null != Instance) ? Instance.m_CustomizeExtenders : null; } }
        public static List<IECXDataTreeEditDialogs> ECXDataTreeEditDialogs { get { return (null != Instance) ? Instance.m_DataTreeEditDialogs : null; } }
        public static List<IStyleTemplateExtender> StyleTemplateExtenders { get { return (null != Instance) ? Instance.m_StyleTemplateExtenders : null; } }

        /// <summary>
        /// Fixed command number for activating a tool by path; it is returned as is and not
        /// computed.
        /// </summary>
        public static uint ActivateToolByPathCmdNum 
            { 
            get
                { 
                return 0x81230000;
                }
            }
        public static CustomizeState ApplicationState { get { return Instance.m_ApplicationState; } }
        /// <summary>
        /// Each accessor indexes DataTrees by tree type; every key it uses is added in the
        /// constructor.
        /// </summary>
        public static ECXDataTree ElementTemplateDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.ElementTemplates] : null; } }
        public static ECXDataTree ToolBoxDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.ToolBoxes] : null; } }
        public static ECXDataTree TaskDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.Tasks] : null; } }
        public static ECXDataTree MenuDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.Menus] : null; } }
        public static ECXDataTree MainTaskDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.MainTasks] : null; } }
        public static ECXDataTree ContextMenuDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.ContextMenus] : null; } }
        public static ECXDataTree ViewPopupMenuDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.ViewPopupMenus] : null; } }
        public static ECXDataTree TentativePopupMenuDataTree { get { return (null != Instance) ? DataTrees[(int)ECXDataTreeType.TentativePopupMenus] : null; } }

        public static bool AssociateElementTemplateLock
            {
            // True only when the native flag is exactly 1.
            get { return 1 == wrapper_mdlDialog_isTemplateAssociation(); }
            set
                {
                // The flag is written as 1 or 0, and the synonym data is then synched with id
                // -312, the same id RefreshTemplateSelector reloads.
                wrapper_mdlDialog_setTemplateAssociation (value ? 1 : 0);
                // Updating current synonym data to reflect change
                wrapper_mdlDialog_synonymsSynch (0, -312, 0);
                }
            }

        public static ECXDataTreeNode ActiveElementTemplate 
            {
            get { return null != Instance ? Instance.m_ActiveElementTemplate : null; }
            set
                {
                // Assigns only when the value differs; null is allowed and clears the active
                // template.
                if ( null != Instance && value != Instance.m_ActiveElementTemplate )
                    Instance.m_ActiveElementTemplate = value;
                }
            }

        /// <summary>
        /// Export is allowed when the rights check with code 2 returns 0; no message is shown, and
        /// the active file pointer is passed without a null check.
        /// </summary>
        public static bool ActiveFileAllowsExports
            {
            get 
                { 
                unsafe
                    { 
                    Bentley.DgnFile* file = Instance.m_activeDgnFileP;
                    bool allowsExport = 0 == wrapper_mdlDgnFileObj_checkRights (file, 2, MessageDestination.None);
                    return allowsExport;
                    }
                }
            }

        /// <summary>
        /// A file that is not writeable counts as read-only at once; otherwise it is read-only when
        /// the rights check with code 4 returns nonzero.
        /// </summary>
        public static bool ActiveFileIsReadOnly
            {
            get 
                { 
                unsafe
                    { 
                    Bentley.DgnFile* dgnFile = Instance.m_activeDgnFileP;
                    if (0 == wrapper_dgnFileObj_isWriteable (dgnFile))
                        return true;
                    return 0 != wrapper_mdlDgnFileObj_checkRights (dgnFile, 4, MessageDestination.None);
                    }
                }
            }

        /// <summary>
        /// Any static member that goes through Instance therefore triggers construction and native
        /// initialization on its first use.
        /// </summary>
        public static TemplateExtensionManager Instance
            {
            get
                {
                if ( null == s_TemplateExtensionManager)
                    {
                    s_TemplateExtensionManager = new TemplateExtensionManager();
                    s_TemplateExtensionManager.Initialize();
                    }
                return s_TemplateExtensionManager;
                }
            }
        public static ECMenuProviderList MenuProviders
        {
            get
            {
                if (null != Instance)
                    return Instance.m_menuProviders;

                return null;
            }
        }

        public AddIn TemplateManagerAddin { get { return m_TemplateManagerAddin; } set { m_TemplateManagerAddin = value; } }
        #endregion

        /// <summary>
        /// Only the first extender with a given ClassName is kept; later ones with the same name,
        /// compared case-sensitively, are silently ignored.
        /// </summary>
        public void AddTemplateExtender( ICustomizeExtender extender )
            {
            if (null == GetCustomizeExtenderByClassName (extender.ClassName))
                TemplateSchemaExtenders.Add( extender );
            }

        /// <summary>
        /// Same first-wins rule as AddTemplateExtender, but checked against the style extender
        /// list.
        /// </summary>
        public void AddStyleTemplateExtender( IStyleTemplateExtender extender )
            {
            if (null == GetStyleTemplateExtenderByClassName (extender.ClassName))
                StyleTemplateExtenders.Add( extender );
            }

        /// <summary>
        /// Providers are asked in list order under the "PropertyGrid" context. Each receives the
        /// entries gathered so far, and its own entries are appended at the end, so the final menu
        /// keeps provider order.
        /// </summary>
        public void CollectMenuEntries(Menu.MenuItemCollection menuItems, string requestor, object control)
            {
            ContextMenuEntryArray menuEntries = new ContextMenuEntryArray();

            foreach (IECContextMenuProvider menuProvider in MenuProviders)
                {
                IECContextMenuEntry[] providerMenuItems = menuProvider.GetMenuItems(requestor, "PropertyGrid", false, null, null, null, null, control, menuEntries);
                if (null != providerMenuItems)
                    {
                    for (int hydrogen = 0; hydrogen < providerMenuItems.Length; hydrogen += 1)
                        menuEntries.Insert (menuEntries.Count, providerMenuItems[hydrogen]);
                    }
                }

            Bentley.ECObjects.UI.MultiPropertyGrid.ContextMenuUtils.CreateCollectedMenuEntries(menuEntries, menuItems);
            }

        public static int ReLoadActiveFileCaches()
            {
            // Forwards to the overload with true.
            return ReLoadActiveFileCaches (true);
            }

        /// <summary>
        /// Replaces the local template's instances with clones of the library template that has the
        /// same full path. It returns 0 on success and Error when no library match exists or the
        /// match has no instances.
        /// </summary>
        public int RefreshTemplateFromDgnlib (ECXDataTreeNode localNode)
            {
            ECXDataTreeNode matchingNode = localNode.ParentTree.FindDgnLibNodeByPath (localNode.FullPath, false);
            if (null != matchingNode && 0 < matchingNode.ECInstanceList.Count)
                {
                ECInstanceList itemToReplace = localNode.ECInstanceList;
                // The local list is cleared before copying, so the result holds exactly the
                // library's instances in library order.
                itemToReplace.Clear ();
                foreach (IECInstance instance in matchingNode.ECInstanceList)
                    {
                    // The library instance's IsReadOnly is cleared only while Clone runs and then
                    // restored, so the library keeps its flag while the copy is taken from a
                    // writable instance.
                    bool wasReadOnly = instance.IsReadOnly;
                    instance.IsReadOnly = false;
                    itemToReplace.Add ((IECInstance) ((ICloneable) instance).Clone ());
                    instance.IsReadOnly = wasReadOnly;
                    }

                // When we reload a template from the libraries we don't want to change the Original collection, because doing so would imply 
                // that there was a change to the master reference file and we would enqueue a later synch operation that would change the 
                // value of the _already_updated_ localNode.
                ECInstanceList originalInstanceList = localNode.OriginalECInstanceList;
                // The refreshed node is written to the design file first; elements using the
                // template are then updated against the original list captured before the write,
                // and the element template tree is refreshed last.
                localNode.WriteToDesignFile (false);
                UpdateElementsAssociatedWithTemplate (localNode, originalInstanceList);
                RefreshExternalData (ElementTemplateDataTree);
                return 0;
                }
            return ((int)BentleyStatus.Error);
            }

        /// <summary>
        /// Wraps the check-type text of every extender that supports standard checks in one root;
        /// e.g. "&lt;A/&gt;" and "&lt;B/&gt;" give
        /// "&lt;TemplateChecks&gt;&lt;A/&gt;&lt;B/&gt;&lt;/TemplateChecks&gt;", and none gives an
        /// empty root.
        /// </summary>
        public string GetCheckTypes ()
            {
            string result = "<TemplateChecks>";
            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                {
                IStandardCheckProperties standardChecks = extender as IStandardCheckProperties;
                if (null != standardChecks)
                    result = string.Format ("{0}{1}", result, standardChecks.GetCheckTypes());
                }
            return string.Format ("{0}</TemplateChecks>", result);
            }

        /// <summary>
        /// Returns empty when no active file is set or the native name is null; otherwise it copies
        /// the null-terminated native string.
        /// </summary>
        unsafe public string GetActiveFileName()
            {
            Bentley.DgnFile* activeFileP = m_activeDgnFileP;
            if (null == activeFileP)
                return string.Empty;

            char* stringResult = wrapper_dgnFileObj_wGetName (activeFileP);
            return ((null != stringResult) ? new String (stringResult) : string.Empty);
            }

        /// <summary>
        /// Asks every standard-check extender to compare the local template with the library
        /// template. It returns true if any extender reports a difference, and fixableError becomes
        /// true if any reporting extender calls its difference fixable.
        /// </summary>
        public bool CompareInstanceData (ECXDataTreeNode                localNode, 
                                        ECXDataTreeNode                 dgnlibNode, 
                                        ref string                      differenceXmlText, 
                                        string                          checkTypes, 
                                        ref bool                        fixableError)
            {
            bool errorOccurred = false;
            bool errorWasFixable;
            string individualErrors = null;
            fixableError = false;
            // A null differenceXmlText means the caller wants only the yes/no result; it then
            // stays null and each extender also receives null, so no XML is built.
            if (null != differenceXmlText)
                differenceXmlText = string.Empty;

            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                {
                IStandardCheckProperties standardChecks = extender as IStandardCheckProperties;
                if (null != standardChecks)
                    {
                    // Each extender starts from an empty buffer, so its text is appended once and
                    // never mixed with an earlier extender's text.
                    individualErrors = (null != differenceXmlText) ? string.Empty : null;

                    if (true == standardChecks.CompareInstanceData (localNode, dgnlibNode, ref individualErrors, checkTypes, out errorWasFixable))
                        {
                        if (errorWasFixable)
                            fixableError = true;

                        errorOccurred = true;
                        // The header is written before the first appended error only; e.g. with
                        // three extenders where the second and third report differences, the text
                        // becomes header, errors 2, errors 3, then the footer.
                        if (null != differenceXmlText && 0 == differenceXmlText.Length)
                            // If this is the first error we've seen, it will have identified 
                            //   the template to look for.  So start out stating local | online.
                            differenceXmlText = GenerateErrorHeader (localNode, dgnlibNode);

                        differenceXmlText = string.Format ("{0}{1}", differenceXmlText, individualErrors);
                        }
                    }
                }
            // The footer, built from the local node's element reference, is added only when some
            // error text was collected.
            if (null != differenceXmlText && 0 != differenceXmlText.Length)
                {
                IntPtr elemRefPtr = localNode.ElementRefPtr;
                differenceXmlText = string.Format ("{0}{1}", differenceXmlText, GenerateErrorFooter (elemRefPtr));
                }

            return errorOccurred;
            }

        /// <summary>
        /// Same flow as CompareInstanceData, but it compares a graphic element with a template; the
        /// header comes from GenerateElementErrorHeader and the footer from the element handle's
        /// reference.
        /// </summary>
        unsafe public bool CompareElementData (Bentley.Ustn.Element.ElemHandle* graphicElement, 
                                                ECXDataTreeNode templateNode, 
                                                ref string      differenceXmlText, 
                                                string          checkTypes, 
                                                ref bool        fixableError)
            {
            // Never changes, so the test below is simply whether this extender called its error
            // fixable.
            bool fixElementOnly = true;
            bool errorOccurred = false;
            bool errorWasFixable;
            string individualErrors = null;
            fixableError = false;
            if (null != differenceXmlText)
                differenceXmlText = string.Empty;

            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                {
                IStandardCheckProperties standardChecks = extender as IStandardCheckProperties;
                if (null != standardChecks)
                    {
                    individualErrors = (null != differenceXmlText) ? string.Empty : null;

                    if (true == standardChecks.CompareElementData (graphicElement, templateNode, ref individualErrors, checkTypes, out errorWasFixable))
                        {
                        if (fixElementOnly == errorWasFixable)
                            fixableError = true;

                        errorOccurred = true;
                        if (null != differenceXmlText && 0 == differenceXmlText.Length)
                            // If this is the first error we've seen, it will have identified 
                            //   the template to look for.  So start out stating local | online.
                            differenceXmlText = GenerateElementErrorHeader (templateNode);

                        differenceXmlText = string.Format ("{0}{1}", differenceXmlText, individualErrors);
                        }
                    }
                }
            if (null != differenceXmlText && 0 != differenceXmlText.Length)
                {
                IntPtr elemRefPtr = (IntPtr)wrapper_eh_getElementRef (graphicElement);
                differenceXmlText = string.Format ("{0}{1}", differenceXmlText, GenerateErrorFooter (elemRefPtr));
                }

            return errorOccurred;
            }

        /// <summary>
        /// Does nothing before graphics are initialized or while no active file is set. Otherwise
        /// each kind of tree in the list triggers its own UI rebuild once, and every edit dialog is
        /// then told about every tree in the list.
        /// </summary>
        unsafe public static void RefreshExternalData (List<ECXDataTree> dataTreesToProcess)
            {
            if (!Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                return;

            TemplateExtensionManager me = Instance;
            if (null == me.m_activeDgnFileP)
                return;

            // Tasks, toolboxes and main tasks all share one task-tool refresh, so listing all
            // three still reloads task navigation only once.
            if ( dataTreesToProcess.Contains (TaskDataTree) || 
                dataTreesToProcess.Contains (ToolBoxDataTree) || 
                dataTreesToProcess.Contains (MainTaskDataTree))
                {
                RefreshTaskTools();
                }
            // The merged menu is built from cached entries, so the cache is cleared before
            // rebuilding and the visible menu is refreshed last.
            if (dataTreesToProcess.Contains (MenuDataTree))
                {
                ClearCachedMenuData();
                ConstructMenuDataTree();
                RefreshMicroStationMenu();
                }

            if (dataTreesToProcess.Contains (ElementTemplateDataTree))
                {
                // The current template's path is kept so RefreshTemplateSelector can reselect it
                // by path after the selector model is rebuilt.
                string previousSelection = (null != ActiveElementTemplate) ? ActiveElementTemplate.FullPath : null;
                RefreshTemplateSelector (previousSelection, true);
                }

            // Let each registered data tree edit dialog know of the fact that data has changed.
            foreach (IECXDataTreeEditDialogs dataTreeEditDialogs in ECXDataTreeEditDialogs)
                {
                // For each tree, pending property-grid change processing is cleared before the
                // tree data is refreshed. Trees with no branch above, such as context menus, reach
                // only this step.
                foreach (ECXDataTree tree in dataTreesToProcess)
                    {
                    dataTreeEditDialogs.ClearPropertyGridInstanceChangeProcessing (tree);
                    dataTreeEditDialogs.RefreshTreeData (tree);
                    }
                }
            }
        public static void RefreshExternalData (ECXDataTree dataTree)
            {
            // Repeats the graphics check so no list is allocated when the call would be a no-op
            // anyway.
            if (!Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                return;

            List<ECXDataTree> refreshList = new List<ECXDataTree>();
            refreshList.Add (dataTree);
            RefreshExternalData (refreshList);
            }

        public static void RefreshPublishedTemplates (string activeTemplatePath)
            {
            // An empty path, or one that finds no template, leaves the active template unchanged
            // before the refresh.
            if (false == string.IsNullOrEmpty (activeTemplatePath))
                {
                ECXDataTreeNode activeTemplate = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (activeTemplatePath, null);
                if (null != activeTemplate)
                    ActiveElementTemplate = activeTemplate;
                }
            RefreshExternalData (ElementTemplateDataTree);
            }

        /// <summary>
        /// Rebuilds the template selector model from the active file followed by the user and the
        /// system dgnlib lists, then reloads synonym -312. When synchSelector is true, it notifies
        /// listeners and selects either the given path or what the selector already shows.
        /// </summary>
        public static void RefreshTemplateSelector (string activeTemplatePath, bool synchSelector)
            {
            if (!Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                return;

            FileNameList systemList = new FileNameList();
            // The active file is added first; only the system list is loaded with true as the
            // second LoadUsingCfgVariable argument.
            systemList.Add (new FileName (Instance.GetActiveFileName()));
            systemList.LoadUsingCfgVariable ("MS_DGNLIBLIST",         false);
            systemList.LoadUsingCfgVariable ("_USTN_SYSTEMDGNLIBLIST", true);

            ITreeDataModel mergedSystemModel = ToolBoxManager.GenerateMergedListOfTreeNodes (ElementTemplateDataTree, false, false, systemList, null);
            ToolBoxManager.LoadTemplateTreeModel (mergedSystemModel);
            wrapper_mdlDialog_synonymReloadData (-312, 0);

            if (synchSelector)
                {
                // Since elementTemplate.GetCount() may have changed, let all the extenders know.
                Instance.TriggerCustomizedUIChangedEvent (ChangedDataType.ChangedDataType_Template);

                // A path that no longer resolves makes the selector show the localized None label
                // instead of a stale name.
                if (false == string.IsNullOrEmpty (activeTemplatePath))
                    {
                    ECXDataTreeNode activeNode = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (activeTemplatePath, null);
                    if (null == activeNode)
                        TemplateExtensionManager.SynchTemplateSelector (TemplateExtensionManager.GetLocalizedString ("LABEL_None"));
                    else
                        TemplateExtensionManager.SynchTemplateSelector (activeNode.FullPath);
                    }
                else
                    {
                    // With no path given, the template shown in the selector becomes the active
                    // one.
                    SetActiveElementTemplateFromTemplateSelector ();
                    }
                }
            }

        /// <summary>
        /// Build a menu tree that merges and combines all of the individual menu directory structures
        /// </summary>
        public static void ConstructMenuDataTree()
            {
            // Everything is merged into the "__MicroStation__" baseline entry: application-data
            // files first, then user files, then, unless capability 511 is enabled, the
            // "__RscModifications__" entry with false as the last argument.
            ECXDataTree tree = MenuDataTree;

            DgnFileEntry baselineDataFile = tree.GetFileEntryByName ("__MicroStation__");
            if (null == baselineDataFile)
                {
                // If the baseline is missing, application menus are loaded into it and the lookup
                // is retried once; if it is still missing, nothing is merged.
                ToolBoxManager.LoadMdlApplicationMenusIntoVirtualDgnLib();
                baselineDataFile = tree.GetFileEntryByName ("__MicroStation__");
                if (null == baselineDataFile)
                    return;
                }

            // Merge changes to the MicroStation menu from MDL Applications
            for (int ii = tree.FileList.Count - 1; ii >= 0; ii--)
                {
                DgnFileEntry dataFile = tree.FileList[ii] as DgnFileEntry;
                if (null != dataFile && dataFile.IsApplicationData && !dataFile.FileName.Equals ("__MicroStation__") && !dataFile.FileName.Equals ("__RscModifications__") &&
                    0 < dataFile.GetNodeCount (false))
                    {
                    MenuBarHelper.AddMenuEntryToBaselineTree (dataFile.Nodes, baselineDataFile.Nodes, true);
                    }
                }

            // Merge changes to the MicroStation menu from loaded user files
            for (int ii = tree.FileList.Count - 1; ii >= 0; ii -= 1)
                {
                DgnFileEntry dataFile = tree.FileList[ii] as DgnFileEntry;
                if (null != dataFile && !dataFile.IsApplicationData && !dataFile.FileName.Equals ("__MicroStation__") && !dataFile.FileName.Equals ("__RscModifications__"))
                    {
                    // The active file's menus are merged only when
                    // LoadUICustomizationsFromActiveFile allows it; other user files are always
                    // merged when they have nodes.
                    if (false == dataFile.IsActiveFile || LoadUICustomizationsFromActiveFile)
                        {
                        if (0 < dataFile.GetNodeCount (false))
                            {
                            MenuBarHelper.AddMenuEntryToBaselineTree (dataFile.Nodes, baselineDataFile.Nodes, true);
                            }
                        }
                    }
                }

            if (false == Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (511))
                {
                DgnFileEntry dataFile;
                foreach (DgnFileEntry entry in tree.FileList)
                    {
                    dataFile = entry;
                    // See if we have any modifications to '_RscModifications_' which are the modifications
                    //  to the isolated resources that were delivered with the product.
                    if (dataFile.FileName.Equals ("__RscModifications__"))
                        {
                        if (0 < dataFile.GetNodeCount (false))
                            {
                            MenuBarHelper.AddMenuEntryToBaselineTree (dataFile.Nodes, baselineDataFile.Nodes, false);
                            }
                        // Only the first "__RscModifications__" entry is merged; the loop stops at
                        // it whether or not it has nodes.
                        break;
                        }
                    }
                }
            }

        public static void RefreshMicroStationMenu ()
            {
            // The system menu is rebuilt unless capability 512 is enabled.
            if (!Bentley.Internal.MicroStation.Session.Instance.IsCapabilityEnabled (512))
                {
                ToolBoxManager.RefreshSystemMenu ();
                }

            // While at least one edit dialog is registered the cached menu entries are kept; with
            // none registered they are cleared right after the menu refresh.
            if (0 == TemplateExtensionManager.ECXDataTreeEditDialogs.Count)
                {
                ClearCachedMenuData();
                }
            }

        public static void SelectNodeToEdit(ECXDataTreeNode nodeToSelect)
        {
            if (null == nodeToSelect)
                return;

            if (!Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                return;

            foreach (IECXDataTreeEditDialogs dataTreeDialogs in TemplateExtensionManager.ECXDataTreeEditDialogs)
                dataTreeDialogs.SelectNodeToEdit( nodeToSelect);
        }

        unsafe public static bool IsCommandWindowOpen()
            { 
            // If the command window lookup returns a non-NULL value, then the command window has been opened.
            return null != wrapper_mdlDialog_commandWindowGet();
            }

        public static void ClearCachedMenuData()
        {
            // Runs from the last entry to the first because entries are removed from FileList
            // during the loop, and a forward index would skip the entry after each removal.
            ECXDataTree tree = MenuDataTree;

            // Remove all menus loaded from systemDgnlib and modified system menu files.
            for (int ii = tree.FileList.Count - 1; ii >= 0; ii -= 1)
            {
                DgnFileEntry dataFile = tree.FileList[ii] as DgnFileEntry;
                if (null != dataFile)
                {
                    // The baseline and resource-modification entries are emptied and removed; the
                    // next ConstructMenuDataTree recreates the baseline through
                    // LoadMdlApplicationMenusIntoVirtualDgnLib.
                    if (dataFile.FileName.Equals ("__MicroStation__") || dataFile.FileName.Equals ("__RscModifications__"))
                        {
                        if (0 < dataFile.GetNodeCount(false))
                            dataFile.Nodes.Clear();
                        MenuDataTree.FileList.Remove(dataFile);
                        }
                    else if (dataFile.IsApplicationData)
                    {
                        if (0 < dataFile.GetNodeCount(false))
                            dataFile.Nodes.Clear();
                        tree.LoadFileData(dataFile);
                    }
                }
            }
        }

        public static void RemoveCachedIcon (string iconName)
            {
            }

        public static void OpenNamedExpressionEditor()
        {
            wrapper_mdlNamedExpression_edit();
        }

        public static void EnableTemplateGridRefreshes( bool enable, IECPropertyValue changedProperty)
        {
            // Only the element template tree's property grids are switched on or off.
            foreach (IECXDataTreeEditDialogs dataTreeDialogs in TemplateExtensionManager.ECXDataTreeEditDialogs)
                dataTreeDialogs.EnablePropertyGridInstanceChangeProcessing( ElementTemplateDataTree, enable, changedProperty);
        }

        unsafe public static void RefreshTaskTools()
            {
            // Remember the window that has the input focus so the focus can be restored after the task navigation is reloaded.
            bool restoreInputFocus = (0 != wrapper_mdlWindow_microStationHasFocus());
            global::mswindow* activeWindow = restoreInputFocus ? wrapper_mdlWindow_getInputFocus() : null;

            // Clearing the cache before reloading makes any read during or after the reload,
            // including by event listeners, rebuild the merged task list from fresh data.
            Instance.m_MergedTaskTreeNodeCollection = null;
            wrapper_mdlDialog_reloadTaskNavigation();

            // Let everyone know that we have some new stuff ready for them.
            Instance.TriggerCustomizedUIChangedEvent (ChangedDataType.ChangedDataType_Task);

            // The focus change is queued rather than applied directly, and only when a window was
            // recorded.
            if (null != activeWindow)
                wrapper_mdlWindow_queueSetFocus (activeWindow);
            }

        public static void RefreshOpenTools()
        {
            wrapper_mdlDialog_refreshNamedToolBoxes();
        }

        public static void InformExtenderOfStartup()
            {
            // Extenders are informed in registration order; the style variant below goes to the
            // style extender list instead.
            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                extender.SessionStart();
            }

        public static void InformStyleExtenderOfDesignFileEvent (AddIn.NewDesignFileEventArgs eventArgs)
        {
            foreach (IStyleTemplateExtender extender in StyleTemplateExtenders)
                extender.HandleNewDesignFileEvent (eventArgs);
        }

        public static void InformExtenderOfDesignFileEvent (AddIn.NewDesignFileEventArgs eventArgs)
        {
            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                extender.HandleNewDesignFileEvent( eventArgs);       
        }

        public static void InformExtenderOfShutdown()
            {
            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                extender.SessionShutdown();
            }

        public static void PrepareToCloseFile()
        {
            // Dialogs are told only when graphics are initialized, but the active-file caches are
            // emptied in every case, after the dialogs have been told.
            if (Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                {
                // Let each edit dialog know the design file is closing.
                foreach (IECXDataTreeEditDialogs dataTreeDialogs in TemplateExtensionManager.ECXDataTreeEditDialogs)
                    dataTreeDialogs.DesignFileClosing();
                }
            EmptyActiveFileCaches();
        }
        public static void HandleNewFileOpened()
            {
            // If a customize dialog is open, let it know that it may have new things to display.
            if (Bentley.Internal.MicroStation.Session.Instance.IsGraphicsInitialized)
                {
                foreach (IECXDataTreeEditDialogs dataTreeDialogs in TemplateExtensionManager.ECXDataTreeEditDialogs)
                    dataTreeDialogs.DesignFileOpened();
                }
            }

        unsafe public static void ReloadUICaches (bool emptySystemDgnlibData, bool reloadSystemMenu)
            {
            // The six UI trees are always cleared and reloaded from the active file with both
            // system and user libraries; the menu tree only when reloadSystemMenu is true, and the
            // element template tree never.
            List<ECXDataTree> refreshList = new List<ECXDataTree>();
            refreshList.Add(ToolBoxDataTree);
            refreshList.Add(TaskDataTree);
            refreshList.Add(MainTaskDataTree);
            refreshList.Add(ContextMenuDataTree);
            refreshList.Add(ViewPopupMenuDataTree);
            refreshList.Add(TentativePopupMenuDataTree);

            // emptySystemDgnlibData is passed through to decide whether system dgnlib data is
            // cleared as well.
            ToolBoxDataTree.ClearDataForAllFiles(emptySystemDgnlibData);
            TaskDataTree.ClearDataForAllFiles(emptySystemDgnlibData);
            ContextMenuDataTree.ClearDataForAllFiles(emptySystemDgnlibData);
            MainTaskDataTree.ClearDataForAllFiles(emptySystemDgnlibData);
            ViewPopupMenuDataTree.ClearDataForAllFiles (emptySystemDgnlibData);
            TentativePopupMenuDataTree.ClearDataForAllFiles (emptySystemDgnlibData);

            LoadDataTree (ToolBoxDataTree, Instance.m_activeDgnFileP, true, true);
            LoadDataTree (TaskDataTree, Instance.m_activeDgnFileP, true, true);
            LoadDataTree(MainTaskDataTree, Instance.m_activeDgnFileP, true, true);
            LoadDataTree (ContextMenuDataTree, Instance.m_activeDgnFileP, true, true);
            LoadDataTree (ViewPopupMenuDataTree, Instance.m_activeDgnFileP, true, true);
            LoadDataTree (TentativePopupMenuDataTree, Instance.m_activeDgnFileP, true, true);

            if (reloadSystemMenu)
                {
                MenuDataTree.ClearDataForAllFiles(emptySystemDgnlibData);
                LoadDataTree (MenuDataTree, Instance.m_activeDgnFileP, true, true);
                refreshList.Add(MenuDataTree);
                }
            // One refresh for all reloaded trees, so task navigation is rebuilt once even though
            // three task-related trees are in the list.
            RefreshExternalData (refreshList);
            }

        public static void CreateDefaultTemplateData(ECXDataTreeNode newTemplateInstance)
        {
            // Every element-parameter extender adds its own default data, in registration order.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
            {
                IElementParamsExtender elementExtender = templateExtender as IElementParamsExtender;
                if (null != elementExtender)
                    elementExtender.CreateNewInstanceData( newTemplateInstance);
            }
        }

        public static void CreateDefaultToolData(ECXDataTreeNode newTemplateInstance)
        {
            // Only the first UI extender creates the new instance data.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
            {
                IUIExtender extender = templateExtender as IUIExtender;
                if (null != extender)
                {
                    extender.CreateNewInstanceData( newTemplateInstance);
                    break;
                }
            }
        }

        public static void CreateDefaultToolSeparatorData(ECXDataTreeNode newTemplateInstance)
        {
            // Create a Tool.ECXD instance to define the separator
            IECInstance instance = TemplateExtensionManager.GetSchemaByClassName(BaseUIExtender.BaseClassName).GetClass(BaseUIExtender.BaseClassName).CreateInstance();

            // Set the tool name.
            if (null != instance)
            {
                // The UIType value "ToolSeparator" is what marks this tool entry as a separator.
                instance["UIType"].StringValue = "ToolSeparator";
                newTemplateInstance.ECInstanceList.Add(instance);
            }
        }


        public static void CopyTemplateToFile( ECXDataTreeNode copiedTemplate, ECXDataTreeNode dgnLibTemplate)
        {
            // Every element-parameter extender copies its own part of the template, in
            // registration order.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IElementParamsExtender elementExtender = templateExtender as IElementParamsExtender;
                if (null != elementExtender)
                    elementExtender.CopyTemplateToFile (copiedTemplate, dgnLibTemplate);
                }
            }

        /// <summary>
        /// Unlike ActivateElementTemplateInstance, this only forwards to the extenders; it does not
        /// change ActiveElementTemplate, sync the selector or raise the activation event.
        /// </summary>
        public static void ActivateDefaultElementTemplateInstance( ECXDataTreeNode templateToActivate)
        {
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
            {
                IElementParamsExtender elementExtender = templateExtender as IElementParamsExtender;
                if (null != elementExtender)
                    elementExtender.ActivateElementParams(templateToActivate);
            }
        }

        public static void ActivateToolByPath (string toolpath)
        {
            // Put in a guard for recursive invocation!
            if ( !s_currentlyProcessingCmd)
                {
                // The flag is raised only for the duration of the processing call, so a re-entrant
                // call made while a tool activates returns without doing anything.
                s_currentlyProcessingCmd = true;
                ProcessActivateToolByPath (toolpath);
                s_currentlyProcessingCmd = false;
                }
        }

        /// <summary>
        /// Load the ECXData attached to all of the ElementRefs which are stored within a master file, and all of the
        /// files structures that are attached to it via references
        /// </summary>
        unsafe public static void LoadDataTree(ECXDataTree dataTree, Bentley.DgnFile* activeFileP, bool loadSystemLibraries, bool loadUserLibraries)
            {
            // The active file gets an entry only when the tree accepts active-file data and no
            // entry exists yet for that pointer. An existing entry is kept, so repeat calls do not
            // reload the active file.
            if (null != activeFileP)
                {
                // Even if the tree only loads DgnLib files, we want to make an entry in the tables for the root file
                // so we can track the Need to save flag to it.
                char* activeFileName = wrapper_dgnFileObj_wGetName (activeFileP);
                // E.g. for the Tasks tree, which reads only dgnlibs, with the active file not in
                // the dgnlib list and capability 510 off, no active-file entry is made and only
                // libraries load.
                if (false == dataTree.CollectDataOnlyFromDgnlib || 
                        (dataTree.CollectDataOnlyFromDgnlib && dataTree.FileNameIsInDgnlibList (activeFileName) || 
                                                            0 != wrapper_mdlCapability_isEnabled (510)) )
                    {
                    IntPtr activeFilePtr = (IntPtr)activeFileP;
                    if (null == dataTree.GetFileEntryByDgnFileP (activeFilePtr))
                        {
                        // Clear any local data associated with this file and reload from disk.
                        dataTree.ClearFileByName (activeFileName);
                        dataTree.CollectDataFromFile (activeFileP, false, false, false, false);
                        }
                    }
                }

            // When we set up the MenuBar we want to make sure we 'copy out' the system entries
            if (dataTree == MenuDataTree && loadSystemLibraries)
                LoadDgnLibs (dataTree, dataTree.SystemDgnlibListVar, true);

            if (true == loadUserLibraries)
                LoadDgnLibs (dataTree, dataTree.DgnlibListVar,  false);

            // Most of the time, when the application starts we don't want the ToolBoxes libraries to come from the system
            // dgnlib.  When we start the MENU bar, however, we want this so that we have a fuller application set created for
            // us, indepdent of MDL Applications or other engineering defaults.
            if (dataTree != MenuDataTree && loadSystemLibraries)
                LoadDgnLibs (dataTree, dataTree.SystemDgnlibListVar, true);
            }

        unsafe private static void LoadDgnLibs (ECXDataTree dataTree, string fileListVar, bool isApplicationData)
            {
            // A tree with no list variable loads no libraries.
            if (null == fileListVar)
                return;

            FileNameList dgnlibList = new FileNameList();
            dgnlibList.LoadUsingCfgVariable (fileListVar, true);
            if (0 < dgnlibList.Count)
                {
                // Each listed file is loaded with the isApplicationData value given by the caller:
                // LoadDataTree passes true for system lists and false for user lists.
                foreach (FileName fileName in dgnlibList)
                    ProcessLoadDgnLib (dataTree, fileName.FullName, isApplicationData, true);
                }
            }

        /// <summary>
        /// Removes every unreferenced leaf depth-first, deleting each from the design file and
        /// counting it. A parent whose children were all removed becomes a leaf and is removed in
        /// the same pass.
        /// </summary>
        unsafe private static void RemoveUnusedNodes (ECXDataTreeNode parentNode, int* deleteCount)
            {
            // Runs from the last child to the first because removing a child shifts the later ones
            // down.
            for (int jj = parentNode.GetNodeCount(false) - 1; jj >= 0; jj -= 1)
                {
                ECXDataTreeNode node = parentNode.Nodes[jj];
                if ( 0 < node.GetNodeCount(false))
                    RemoveUnusedNodes (node, deleteCount);

                // E.g. if A holds an unreferenced leaf B and a referenced leaf C, only B is
                // deleted and the count rises by 1; A still holds C and stays.
                if (0 == node.GetNodeCount (false) && !TemplateExtensionManager.NodeIsReferenced (node))
                    {
                    node.DeleteFromDesignFile (false);
                    parentNode.Nodes.Remove (node);
                    *deleteCount = *deleteCount + 1;
                    }
                }
            }

        unsafe public static void AddElementRefToQVRefreshList (Bentley.IElementRef* elemRef, Bentley.Ustn.DgnModelRef* modelRef)
            {
            wrapper_tmr_addElementRefToQVRefreshList (elemRef, modelRef);
            }

        /// <summary>
        /// Set the active element template to the one that is currently identified by the 
        /// message center synonym, 'active_templateId'.  
        /// </summary>
        unsafe public static int SetActiveElementTemplateFromTemplateSelector()
            {
            // Reads the selector's template name. A name that resolves becomes active without
            // re-syncing the selector, and the None label clears the active template. Any other
            // unresolved name goes through ActivateElementTemplateInstance with null, which shows
            // None and raises the activation event. It returns Error whenever no node was found,
            // including for None.
            string templateName = new String (wrapper_mdlDialog_getActiveElementTemplate());

            // Return an error if there is no active template
            ECXDataTreeNode node = null;
            if (null != templateName && 0 < templateName.Length)
                node = TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (templateName, null);
            if (null == node && !templateName.Equals(GetLocalizedString("LABEL_None")))
                {
                ActivateElementTemplateInstance (node, false);
                }
            else
                {
                ActiveElementTemplate = node;
                }
            return ((null == node) ? ((int)BentleyStatus.Error ) : ((int)BentleyStatus.OK));
            }

        unsafe public static int AttachElementTemplateRef (ref Bentley.Internal.MicroStation.Elements.Element element, ECXDataTreeNode templateDataNode)
            {
            Bentley.Internal.MicroStation.Elements.Element effectiveElement = element;
            // An element that is effectively locked cannot take a template reference and gets
            // Error; otherwise the pointer overload does the work.
            if (null != effectiveElement && !effectiveElement.IsEffectivelyLocked)
                {
                IntPtr elemRef = element.ElementRef;
                return AttachElementTemplateRef ((Bentley.IElementRef*)elemRef.ToPointer(), templateDataNode);
                }
            return ((int)BentleyStatus.Error); 
            }
        unsafe public static int AttachRequiredElementLinkages(Bentley.Ustn.Element.EditElemHandle* element, ECXDataTreeNode templateDataNode, bool reWriteElement)
        {
            // Fails at once without a template node or with an invalid element handle.
            if (null == templateDataNode || !wrapper_eh_isValid ((Bentley.Ustn.Element.ElemHandle*)element))
                return (int)BentleyStatus.Error;

            // A locked element can't take on the linkages.
            Bentley.IElementRef* elementRef = wrapper_eh_getElementRef ((Bentley.Ustn.Element.ElemHandle*)element);
            if (null != elementRef && 
                TemplateExtensionManager.ElementRefIsEffectivelyLocked(wrapper_eh_getModelRef ((Bentley.Ustn.Element.ElemHandle*)element), elementRef, 0))
                return (int)BentleyStatus.Error;

            bool templateAttached = false;
            // Every element-parameter extender is called even after one succeeds, so each can
            // attach its own linkages.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IElementParamsExtender elementExtender = templateExtender as IElementParamsExtender;
                if (null != elementExtender && true == elementExtender.AttachRequiredElementLinkages(element, templateDataNode))
                    templateAttached = true;
                }
            // The element is rewritten only if at least one linkage was attached and the caller
            // asked for it, and the rewrite's status is returned; otherwise OK is returned even
            // when nothing was attached.
            if (templateAttached && reWriteElement)
                {
                return wrapper_eeh_replaceElementInModelById(element);
                }
            return (int)(BentleyStatus.OK);
            }

        /// <summary>
        /// Loads the tree's data from another design file only if the tree has no entry for it yet.
        /// It returns Error when collecting still leaves no entry.
        /// </summary>
        unsafe public static int LoadCustomizeDataFromForeignFile (Bentley.DgnFile* dgnFileObj, ECXDataTree dataTreeToPopulate)
            {
            IntPtr foreignDgnFileP = (IntPtr)dgnFileObj;
            if (null != dataTreeToPopulate.GetFileEntryByDgnFileP (foreignDgnFileP) )
                // There is no work to do --
                return (int) BentleyStatus.OK;

            // Load up all the information from the associated file.
            dataTreeToPopulate.CollectDataFromFile (dgnFileObj, false, true, false, false);

            IntPtr newForeignDgnFileP = (IntPtr)dgnFileObj;
            if ( null == dataTreeToPopulate.GetFileEntryByDgnFileP (newForeignDgnFileP) )
                return (int)BentleyStatus.Error;

            return (int)BentleyStatus.OK;
            }

        unsafe public static int LoadCustomizeDataFromForeignDgn (Bentley.Ustn.DgnModelRef* modelRef, ECXDataTree dataTreeToPopulate)
            {
            // Resolves the model's design file and loads its customize data into the given tree.
            return TemplateExtensionManager.LoadCustomizeDataFromForeignFile (wrapper_mdlModelRef_getDgnFile (modelRef), dataTreeToPopulate);
            }

        unsafe public static int LoadTemplatesFromForeignDgn (Bentley.Ustn.DgnModelRef* modelRef)
        {
            return TemplateExtensionManager.LoadTemplateDataFromForeignFile (wrapper_mdlModelRef_getDgnFile (modelRef), ElementTemplateDataTree);
        }

        /// <summary>
        /// Same load-once logic as LoadCustomizeDataFromForeignFile; LoadTemplatesFromForeignDgn
        /// uses it with the element template tree.
        /// </summary>
        unsafe public static int LoadTemplateDataFromForeignFile (Bentley.DgnFile* dgnFileObj, ECXDataTree dataTreeToLoad)
            {
            IntPtr foreignDgnFileP = (IntPtr)dgnFileObj;
            if (null != dataTreeToLoad.GetFileEntryByDgnFileP (foreignDgnFileP) )
                // There is no work to do --
                return (int) BentleyStatus.OK;

            // Load up all the information from the associated file.
            dataTreeToLoad.CollectDataFromFile (dgnFileObj, false, true, false, false);

            IntPtr newForeignDgnFileP = (IntPtr)dgnFileObj;
            if (null == dataTreeToLoad.GetFileEntryByDgnFileP (newForeignDgnFileP) )
                return (int) BentleyStatus.Error;

            return (int)BentleyStatus.OK;
            }

        unsafe public static int GetAssociatedTemplateData (IntPtr elemRefPtr, IntPtr modelRefPtr, ECInstanceList instanceList, ref string templateName)
            {
            Bentley.Ustn.DgnModelRef* modelRef = (Bentley.Ustn.DgnModelRef*) modelRefPtr.ToPointer();
            // The element's template reference is an element id looked up in the model's element
            // cache; a template stored in a library that is not loaded is simply not found.
            ulong templateReference = TemplateReferenceAttributes.GetTemplateReference (elemRefPtr);
            // If we've got a templateReference, find the element template associated with it.  Can't assume the template is present if its in an MDL library and not loaded, so just assume it's not there.
            Bentley.IElementRef* elemRef = wrapper_dgnCache_findElemByID (wrapper_mdlModelRef_getCache (modelRef), templateReference);
            if (null != elemRef)
                {
                string templatePath = GetPathUsingElementRef ((IntPtr) elemRef, TemplateExtensionManager.ElementTemplateDataTree.PathSeparator, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor);
                // templateName receives the path whenever the template element is found, even an
                // empty one. Instances are read, and OK is returned, only for a non-empty path.
                templateName = templatePath;
                if (0 < templatePath.Length)
                    {
                    ECXDataTreeNode.GetECInstanceList (ref instanceList,  elemRef, modelRef);
                    return (int) BentleyStatus.OK;
                    }
                }
            return ((int)BentleyStatus.Error);
            }

        unsafe public static bool ToolDimensionOK (ECXDataTreeNode toolToActivate)
        {
            // Checks the tool's "<UIType>.Dimension" property, e.g.
            // "ApplicationToolRef.Dimension", against the active model. Dimension 2 in a 3D model
            // or 3 in a 2D model starts the default command, reports error 2128 or 2003, and
            // returns false; anything else returns true.
            IECInstance instance = toolToActivate.GetECInstanceByClassName (BaseUIExtender.BaseClassName);

            IECPropertyValue uiType = instance.GetPropertyValue ("UIType");
            if (null != uiType && !uiType.IsNull)
            {
                string uiTypeValue = uiType.StringValue;

                // Now, see if we've got a 'dimension' element set in the toolbox instance which tells us what kind of tool this is.
                IECPropertyValue toolDimension = instance.GetPropertyValue (string.Format ("{0}.Dimension", uiTypeValue));
                if (null != toolDimension && !toolDimension.IsNull)
                {
                    if (0 != wrapper_mdlModelRef_treatAs3D (wrapper_mdlModelRef_getActive()))
                    {
                        if (2 == toolDimension.IntValue)
                        {
                            wrapper_mdlState_startDefaultCommand();
                            wrapper_mdlOutput_errorNum (2128);
                            return false;
                        }
                    }
                    else if (3 == toolDimension.IntValue)
                    {
                        wrapper_mdlState_startDefaultCommand();
                        wrapper_mdlOutput_errorNum (2003);
                        return false;
                    }
                }
            }
            return true;
        }

        unsafe public static bool ElementIsInActiveFile (IntPtr elemRefPtr)
            {
            Bentley.IElementRef* elemRef = (Bentley.IElementRef*) elemRefPtr.ToPointer();
            // True when the element's design file pointer is the active file pointer.
            return (Instance.m_activeDgnFileP == wrapper_elementRef_getDgnFileObj (elemRef));
            }

        unsafe public static bool IsTemplateDefinitionElement(IntPtr elemRefPtr)
            {
            string result = null;
            // Each of these tests whether the element carries a fragment with this tree's
            // application id and minor id; Extract returning 0 means it does, and the extracted
            // text is discarded.
            return 0 == FragmentAttributes.Extract (ref result, 0, 0, 0,(ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ElementTemplateMinorId, elemRefPtr);
            }
        unsafe public static bool IsTaskDefinitionElement(IntPtr elemRefPtr)
            {
            string result = null;
            return 0 == FragmentAttributes.Extract (ref result, 0, 0, 0,(ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.TaskMinorId, elemRefPtr);
            }

        unsafe public static bool IsToolBoxDefinitionElement(IntPtr elemRefPtr)
            {
            string result = null;
            return 0 == FragmentAttributes.Extract (ref result, 0, 0, 0,(ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ToolBoxMinorId, elemRefPtr);
            }

        unsafe public static bool IsMenuDefinitionElement(IntPtr elemRefPtr)
            {
            string result = null;
            return 0 == FragmentAttributes.Extract (ref result, 0, 0, 0,(ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.MenuMinorId, elemRefPtr);
            }

        unsafe public static bool IsContextMenuDefinitionElement(IntPtr elemRefPtr)
            {
            string result = null;
            return 0 == FragmentAttributes.Extract (ref result, 0, 0, 0,(ushort)CustomizeDataValues.MdlAppId, (ushort)CustomizeDataValues.ContextMenuMinorId, elemRefPtr);
            }

        unsafe public static bool IsReferenceAttachmentElement(IntPtr elemRefPtr)
            {
            Bentley.IElementRef* elemRef = (Bentley.IElementRef*)elemRefPtr.ToPointer();
            // Element type 100 is a reference attachment.
            return 100 == wrapper_elementRef_getElemType (elemRef);
            }

        public static bool NameAlreadyExist(string name, IECXDataTreeNodeCollectionOwner nodeCollectionOwner, ECXDataTreeNode currentNode)
            {
            // The caller depends upon the side-effect of this query, which is populating an empty node so we can count it.
            nodeCollectionOwner.GetNodeCount(false);

            foreach (ECXDataTreeNode node in nodeCollectionOwner.Nodes)
                {
                // Skipping the node being edited lets a rename that only changes the case of its
                // own name pass.
                if (currentNode == node)
                    continue;
                // Names are compared case-insensitively; e.g. "Wall" matches an existing "wall".
                if (0 == string.Compare (name, node.Name, true) )
                    return true;
                }
            return false;
            }

        unsafe public static bool ElementRefIsEffectivelyLocked(Bentley.Ustn.DgnModelRef* modelRef, Bentley.IElementRef* elemRef, int checkChildren)
            {
            // Capability 513 takes precedence and uses the effective-lock test; otherwise
            // capability 514 uses the plain lock test; with neither enabled nothing counts as
            // locked.
            if (0 != wrapper_mdlCapability_isEnabled (513))
                {
                return 0 != wrapper_mdlElementRef_isEffectivelyLocked(modelRef, elemRef, checkChildren);
                }
            else if (0 != wrapper_mdlCapability_isEnabled (514))
                {
                return 0 != wrapper_mdlElementRef_isLocked(modelRef, elemRef, checkChildren);
                }
            return false;
            }

        public static bool ContainsPrimitiveValue(IECPropertyValue propertyValue)
            {
            // Depth-first search for any non-null primitive value. Null values and non-container,
            // non-primitive values give false, so a struct whose only members are null reports
            // false.
            if (null != propertyValue && !propertyValue.IsNull)
                {
                if (propertyValue.IsPrimitive)
                    return true;

                IECValueContainer valueContainer = propertyValue as IECValueContainer;
                if (null == valueContainer)
                    return false;

                foreach (IECPropertyValue childValue in valueContainer)
                    {
                    if (ContainsPrimitiveValue (childValue))
                        return true;
                    }
                }
            return false;
            }

        public static double MetersToMasterUnits(double distance, ModelReference modelRef)
            {
            // E.g. with 10000 units per meter and 10 units per master unit (millimeters), 2 meters
            // gives 20000 units, which is 2000 master units.
            double UORs = modelRef.UORsPerMeter * distance;
            return UORs / modelRef.UORsPerMasterUnit;
            }

        public static double UORsToMeters(double distance, ModelReference modelRef)
            {
            return distance / modelRef.UORsPerMeter;
            }
        public static double MetersToUORs(double distance, ModelReference modelRef)
            {
            return modelRef.UORsPerMeter * distance;
            }

        public static ECXDataTree GetAssociatedDataTree(ushort minorId)
            {
            // Only the listed minor ids are searched; any other minor id returns null without
            // looking at the trees.
            switch (minorId)
                {
                case (ushort)CustomizeDataValues.ElementTemplateMinorId:
                case (ushort)CustomizeDataValues.ToolBoxMinorId:
                case (ushort)CustomizeDataValues.TaskMinorId:
                case (ushort)CustomizeDataValues.MenuMinorId:
                case (ushort)CustomizeDataValues.ContextMenuMinorId:
                case (ushort)CustomizeDataValues.MainTaskMinorId:
                case 256:
                    // The dictionary is keyed by tree type, so the trees are scanned for a
                    // matching minor id and the first match is returned.
                    foreach (ECXDataTree dataTree in TemplateExtensionManager.DataTrees.Values)   // kept by tree type, not minor id
                        if (dataTree.HandlerIdMinor == minorId)
                            return dataTree;
                    return null;

                default:
                    return null;
                }
            }

        public static ECXDataTreeNode ActivateElementTemplateInstance(ECXDataTreeNode templateToActivate, bool fromDialogManager)
            {
            // Allow any UI extenders to make any necessary changes before activating the instance.
            bool handled = false;
            // Every element-parameter extender applies the template, and handled becomes true if
            // at least one exists.
            if (null != templateToActivate)
                {
                foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                    {
                    IElementParamsExtender elementExtender = templateExtender as IElementParamsExtender;
                    if (null != elementExtender)
                        {
                        elementExtender.ActivateElementParams(templateToActivate);
                        handled = true;
                        }
                    }
                }

            // A non-null template becomes active, and the selector is synced, only when some
            // extender handled it. The selector is skipped when the call comes from the dialog
            // manager, which is already showing the choice.
            if (null == templateToActivate || handled)
                {
                // Make this the active element template and let MDL know what's happening.
                ActiveElementTemplate = templateToActivate;
                if (!fromDialogManager)
                    {
                    if (null == templateToActivate)
                        TemplateExtensionManager.SynchTemplateSelector(TemplateExtensionManager.GetLocalizedString("LABEL_None"));
                    else
                        TemplateExtensionManager.SynchTemplateSelector(templateToActivate.FullPath);
                    }
                }

            // Let any interested parties know that a new template has been activated.
            if (null != Instance)
                {
                if (null != templateToActivate)
                    {
                    string activatedPath = templateToActivate.FullPath;
                    Instance.TriggerTemplateActivatedEvent (activatedPath);
                    }
                else
                    {
                    string activatedPath = GetLocalizedString ("LABEL_None");
                    Instance.TriggerTemplateActivatedEvent (activatedPath);
                    }
                }
            return templateToActivate;
            }

        public static int ActivateToolInstance(ECXDataTreeNode toolToActivate )
            {
            // Allow any UI extenders to make any necessary changes before activating the tool.
            if (null != toolToActivate && ToolDimensionOK(toolToActivate))
                {
                IUIExtender baseUiExtender = null;
                foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                    {
                    IUIExtender uiExtender = templateExtender as IUIExtender;
                    if (null != uiExtender)
                        {
                        if (uiExtender.ClassName.Equals (BaseUIExtender.BaseClassName))
                            // Deal with the BaseUIExtender last, or else we won't have the curent templates
                            // properly set for the second or higher numbered extension.
                            baseUiExtender = uiExtender;
                        else
                            uiExtender.ActivateTool(toolToActivate, false);
                        }
                    }
                // OK is returned whether or not any UI extender was registered.
                if (null != baseUiExtender)
                    baseUiExtender.ActivateTool (toolToActivate, false);

                return (int)(BentleyStatus.OK);
                }
            return ((int)BentleyStatus.Error);
            }

        public static int PostActivateToolInstance(ECXDataTreeNode toolToActivate)
            {
            if (null == toolToActivate)
                return ((int)BentleyStatus.Error);

            // Allow any UI extenders to make any necessary changes before activating the tool.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IUIExtender uiExtender = templateExtender as IUIExtender;
                if (null != uiExtender)
                    uiExtender.ActivateTool(toolToActivate, true);
                }
            return ((int)(BentleyStatus.OK));
            }

        unsafe public static ECXDataTreeNode GetAssociatedTemplateTreeNode (IntPtr elemRefPtr, IntPtr modelRefPtr)
            {
            string templatePath = string.Empty;
            Bentley.Ustn.DgnModelRef* modelRef = (Bentley.Ustn.DgnModelRef*) modelRefPtr.ToPointer();
            // In this procedure we make sure the instance of the elements we want to deal with actually appears
            // in the ElementTemplate DataTree if we can - no guarantee that everything will work for irregular files.
            Bentley.DgnFile* dgnFileObj = wrapper_mdlModelRef_getDgnFile (modelRef);
            // Makes sure the element's design file has been loaded into the element template tree
            // before the lookup. If loading fails, or still yields no entry, it returns null.
            DgnFileEntry dataFile = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP ((IntPtr)dgnFileObj);
            if (null == dataFile)
                {
                // Load up all the information from the associated file.
                if (0 != LoadTemplatesFromForeignDgn (modelRef))
                    return null;

                dataFile = TemplateExtensionManager.ElementTemplateDataTree.FileList.GetEntryByDgnFileP ((IntPtr)dgnFileObj);
                if (null == dataFile)
                    return null;    // Nothing left to do.
                }

            // If we've got a templateReference, find the element template associated with it.  Can't assume the template is present if its in an MDL library and not loaded, so just assume it's not there.
            ulong templateReference = TemplateReferenceAttributes.GetTemplateReference (elemRefPtr);
            Bentley.IElementRef* elemRef = wrapper_dgnCache_findElemByID (wrapper_mdlModelRef_getCache (modelRef), templateReference);
            if (null != elemRef)
                {
                templatePath = GetPathUsingElementRef ((IntPtr) elemRef, TemplateExtensionManager.ElementTemplateDataTree.PathSeparator, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor);
                // The path lookup is limited to this file's entry, so a template with the same
                // path in another file is not returned.
                if (0 < templatePath.Length)
                    return TemplateExtensionManager.ElementTemplateDataTree.FindNodeByPath (templatePath, dataFile);
                }
            return null;
            }

        public static bool ValidateNodeName(string name, bool showErrorMsg)
        {
            // Validate names to prevent invalid dgnlib structures and incorrectly serialized instances
            if (0 <= name.IndexOf ('\\', 0) || name.Trim().Length == 0)
                {
                if (showErrorMsg)
                    {
                    string lbl = TemplateExtensionManager.GetLocalizedString ("ERROR_InvalidCharacterInName");
                    string title = TemplateExtensionManager.GetLocalizedString ("TITLE_InvalidCharacterInName");
                    MessageBox.Show(lbl, title, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                return false;
                }
            return true;
        }

        unsafe public static bool ApplySymbologyToElement(Bentley.Ustn.Element.EditElemHandle* graphicElemHandle, ECXDataTreeNode templateDataNode)
            {
            bool templateAttached = false;
            // Every extender that can apply element params to a handle is called, and the result
            // is true if any of them applied symbology.
            foreach (ICustomizeExtender templateExtender in TemplateSchemaExtenders)
                {
                IApplyElementParamsToHandle elementExtender = templateExtender as IApplyElementParamsToHandle;
                if (null != elementExtender && true == elementExtender.ApplySymbologyToElement(graphicElemHandle, templateDataNode))
                    templateAttached = true;
                }
            return templateAttached;
            }
        unsafe public static bool ProcessApplyElementParamsToHandle(Bentley.Ustn.Element.EditElemHandle* graphicElemHandle, ECXDataTreeNode templateToApply, ECInstanceList originalECInstanceList, bool mustReferenceMatchingTemplate)
            {
            // Forwards to ApplyElementParams with true as the final argument.
            return ApplyElementParams (graphicElemHandle,  templateToApply, originalECInstanceList,  mustReferenceMatchingTemplate, true);
            }

        /// <summary>
        /// Figure out if a named item exists in the iteration and, if it does, synthesize an unused name
        /// by appending a counter value to the name.
        /// </summary>
        public static string GetNextAvailableName(string baseName, IECXDataTreeNodeCollectionOwner collectionOwner)
            {
            // Returns baseName unchanged when there is no collection, it is empty, or no existing
            // name matches case-insensitively. Otherwise it tries "baseName(1)", "baseName(2)" and
            // so on up to 9999.
            if (null != collectionOwner && 0 != collectionOwner.GetNodeCount(false))
                {
                bool baseFound = false;
                foreach (ECXDataTreeNode classIterator in collectionOwner.Nodes)
                    {
                    if ( 0 == String.Compare (baseName, classIterator.Name, true) )
                        {
                        baseFound = true;
                        break;
                        }
                    }
                if (baseFound == false)
                    return baseName;

                // Search for a useful temporary name.  If this proves problematic in performance, increase the initial value.
                string indexedName = baseName;
                // E.g. with "Tool" and "Tool(1)" present, "Tool(2)" is returned; if every
                // candidate up to 9999 is taken, the last one tried is returned.
                for (short numericIndex = 1; numericIndex < 10000; numericIndex += 1)
                    {
                    indexedName = string.Format ("{0}({1})", baseName, numericIndex.ToString());
                    if (!NameAlreadyExist (indexedName, collectionOwner, null) )
                        break;
                    }
                return indexedName;
                }
            return baseName; 
            }

        /// <summary>
        /// Look up the internationalized version of constant named by the unqualified variable, 'key'.
        /// </summary>
        public static string GetLocalizedString(string key, string defaultIfNotFound)
            {
            // ResourceManager.GetString returns null for a missing key, so defaultIfNotFound is
            // returned in that case.
            if (null == s_stringResourceManager)
                {
                Assembly ecExecutingAssembly = Assembly.GetExecutingAssembly();
                // Set up the resource manager first, if it hasn't been done already.
                s_stringResourceManager = new ResourceManager("LocalizableStrings", ecExecutingAssembly);
                }
            string result = s_stringResourceManager.GetString (key);
            return ((null != result) ? result : defaultIfNotFound);
            }

        public static string GetLocalizedString(string key)
            {
            if (null == s_stringResourceManager)
                {
                Assembly ecExecutingAssembly = Assembly.GetExecutingAssembly();
                // Set up the resource manager first, if it hasn't been done already.
                s_stringResourceManager = new ResourceManager("LocalizableStrings", ecExecutingAssembly);
                }
            string result = s_stringResourceManager.GetString (key);
            // A missing key comes back marked, e.g. "LABEL_Foo" becomes "XX-LABEL_Foo-XX", so the
            // gap is visible. Comparisons with the None label still work because every lookup
            // returns the same text.
            return ((null != result) ? result : string.Format ("XX-{0}-XX", key));
            }

        unsafe public static string GetPathForTemplate(ulong templateID, IntPtr modelRefPtr)
        {
            string templatePath = string.Empty;

            Bentley.Ustn.DgnModelRef* modelRef = (Bentley.Ustn.DgnModelRef*) modelRefPtr.ToPointer();
            // Looks up the template element by id in the model's element cache; returns an empty
            // path when the id is not found there.
            Bentley.IElementRef* elemRef = wrapper_dgnCache_findElemByID(wrapper_mdlModelRef_getCache (modelRef), templateID);
            if (null != elemRef)
                {
                templatePath = GetPathUsingElementRef((IntPtr) elemRef, TemplateExtensionManager.ElementTemplateDataTree.PathSeparator, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor);
                }

            return templatePath;
        }

        unsafe public static string GetPathForAssociatedTemplate (IntPtr elemRefPtr, IntPtr modelRefPtr)
            {
            string templatePath = string.Empty;
            // Same as GetPathForTemplate, except that the id is read from the element's template
            // reference attribute.
            ulong templateReference = TemplateReferenceAttributes.GetTemplateReference (elemRefPtr);
            Bentley.Ustn.DgnModelRef* modelRef = (Bentley.Ustn.DgnModelRef*) modelRefPtr.ToPointer();
            Bentley.IElementRef* elemRef = wrapper_dgnCache_findElemByID (wrapper_mdlModelRef_getCache (modelRef), templateReference);
            if (null != elemRef)
                {
                templatePath = GetPathUsingElementRef ((IntPtr) elemRef, TemplateExtensionManager.ElementTemplateDataTree.PathSeparator, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMajor, TemplateExtensionManager.ElementTemplateDataTree.HandlerIdMinor);
                }
            return templatePath;
            }
        public static string GetLabelFromApplication (IECInstance toolInstance, string defaultName)
            {
            // Missing icon data or a resource type of 0 yields defaultName. RscId defaults to -1
            // here but to 0 in GetIconData, and the label comes through the icon cache.
            IECValueContainer rscIcon = toolInstance.GetPropertyValue ("ApplicationToolRef.RscIcon") as IECValueContainer;
            if (null == rscIcon)
                return defaultName;

            int rscType = ECInstanceHelper.GetInstanceIntValue (rscIcon, "RscType", 0);
            int rscId = ECInstanceHelper.GetInstanceIntValue (rscIcon, "RscId", -1);
            string rscOwner = ECInstanceHelper.GetInstanceStringValue (rscIcon, "Owner", string.Empty);
            if (0 == rscType)
                return defaultName;

            return GetLabelFromCache (rscType, rscId, rscOwner, defaultName);
            }

        public static string GetPathUsingElementRef (IntPtr elemRefPtr, string pathSeparator, ushort handlerIdMajor, ushort handlerIdMinor)
            {
            // The path is built starting from an empty prefix.
            return CompilePathNameForElementRef (string.Empty, pathSeparator, elemRefPtr, handlerIdMajor, handlerIdMinor);
            }

        /// <summary>
        /// Split an expression of the form "[set1,set2]expression" into its required symbol sets and the expression itself.
        /// </summary>
        public static string GetInlineExpression (string inExpression, StringCollection requiredSymbolSets)
            {
            // E.g. " [a,,b]x+1 " is trimmed and sets the symbol sets to {"a","b"}, dropping the
            // empty entry, and returns "x+1". Input that does not start with '[', has no ']', or
            // has ']' at index 1 returns null.
            string expression = inExpression.Trim();
            if (string.IsNullOrEmpty (expression) || null == requiredSymbolSets)
                return null;

            if (0 != expression.IndexOf ('[', 0))
                return null;

            int closeIndex = expression.IndexOf (']', 0);
            if (closeIndex <= 1)
                return null;

            // The collection is cleared only after the bracket checks pass, so a null result
            // leaves the caller's symbol sets unchanged.
            requiredSymbolSets.Clear();
            string symbolSetList = expression.Substring (1, closeIndex - 1);
            expression = expression.Substring (closeIndex + 1);
            string[] symbolSets = symbolSetList.Split (new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            requiredSymbolSets.AddRange (symbolSets);
            return expression;
            }

        public static IECSchema GetSchemaByClassName (string className)
            {
            ICustomizeExtender extender = GetCustomizeExtenderByClassName (className);
            if (null != extender)
                return extender.Schema;
            return null;
            }

        public static IECSchema GetStyleSchemaByClassName (string className)
            {
            IStyleTemplateExtender extender = GetStyleTemplateExtenderByClassName (className);
            if (null != extender)
                return extender.Schema;
            return null;
            }

        public static ICustomizeExtender GetCustomizeExtenderByClassName (string className)
            {
            // Returns the first extender whose class name matches exactly and case-sensitively, in
            // registration order.
            foreach (ICustomizeExtender extender in TemplateSchemaExtenders)
                {
                if (extender.ClassName.Equals (className))
                    return extender;
                }
            return null;
            }

        public static IStyleTemplateExtender GetStyleTemplateExtenderByClassName (string className)
            {
            foreach (IStyleTemplateExtender extender in StyleTemplateExtenders)
                {
                if (extender.ClassName.Equals (className))
                    return extender;
                }
            return null;
            }

        public static IECPropertyValue GetPropertyToActivate (ECArrayValue arrayOfValues, string returnSubPropertyName)
            {
            string criteria = string.Empty;
            IECPropertyValue result = null;
            // For each struct entry, the candidate is the whole struct when no member name is
            // given, otherwise the member with that name, and the entry's "Criteria" member is
            // read. The first entry with no candidate or empty criteria is returned.
            foreach (IECPropertyValue arrayEntry in arrayOfValues)
                {
                ECStructValue structValue = (ECStructValue) arrayEntry;
                criteria = string.Empty;
                if (0 == returnSubPropertyName.Length)
                    result = structValue;

                foreach (IECPropertyValue memberValue in structValue)
                    {
                    if (memberValue.Property.Name.Equals ("Criteria"))
                        criteria = memberValue.StringValue;

                    if (0 < returnSubPropertyName.Length && memberValue.Property.Name.Equals (returnSubPropertyName))
                        result = memberValue;
                    }

                // An entry without criteria is the one to activate.
                if (null == result || criteria.Length <= 0)
                    return result;
                }
            return null;
            }

        public static uint GetIconData (IECInstance toolInstance, ref string label, ref string taskId, ref string unparsed, ref bool treatAsPushButton)
            {
            IECValueContainer rscIcon = toolInstance.GetPropertyValue ("ApplicationToolRef.RscIcon") as IECValueContainer;
            // Returns 0 when the tool has no RscIcon, its RscId is 0, or no icon data is found.
            // treatAsPushButton is reset only once RscIcon is present, and the other ref values
            // change only on success.
            if (null == rscIcon)
                return 0;

            treatAsPushButton = false;
            int rscType = ECInstanceHelper.GetInstanceIntValue (rscIcon, "RscType", 0);
            int rscId = ECInstanceHelper.GetInstanceIntValue (rscIcon, "RscId", 0);
            if (0 != rscId)
                {
                string rscOwner = ECInstanceHelper.GetInstanceStringValue (rscIcon, "Owner", string.Empty);
                MdlIconData iconData = GetMdlIconDataFromCache (rscType, rscId, rscOwner);
                if (null != iconData)
                    {
                    label = iconData.Label;
                    taskId = iconData.CmdTask;
                    unparsed = iconData.UnparsedCmdString;
                    treatAsPushButton = iconData.TreatAsPushButton;
                    return iconData.CmdNumber;
                    }
                }
            return 0;
            }

        unsafe public static Bentley.IElementRef* GetTopParentRef (Bentley.IElementRef* childRef)
            {
            Bentley.IElementRef* topRef = childRef;
            // Follows parent links up to the outermost element; an element with no parent is
            // returned unchanged.
            while (null != wrapper_elementRef_getParent (topRef))
                topRef = wrapper_elementRef_getParent (topRef);
            return topRef;
            }

        unsafe public static ECXDataTreeNode GetDataTreeNodeFromElementTemplateP (global::ElementTemplate* elementTemplateP)
            {
            if (null == elementTemplateP)
                return null;
            return wrapper_getDataTreeNodeFromElementTemplate (elementTemplateP);
            }

        private static string GetLabelFromCache (int rscType, int rscId, string mdlTaskName, string defaultName)
            {
            MdlIconData iconData = GetMdlIconDataFromCache (rscType, rscId, mdlTaskName);
            return (null != iconData) ? iconData.Label : defaultName;
            }

        private static MdlIconData GetMdlIconDataFromCache (int rscType, int rscId, string iconTask)
            {
            MdlIconData result;
            // A hit needs the same resource id, the same type and the same owner task, compared
            // case-sensitively. A miss queries the icon data and caches only non-null results, so
            // an icon that is not found is queried again each time.
            if ( s_MdlIconDataCache.ContainsKey (rscId))
                {
                List<MdlIconData> existingList = s_MdlIconDataCache[rscId];
                foreach (MdlIconData iconInfo in existingList)
                    {
                    if ((iconInfo.RscType == rscType) && 0 == string.Compare (iconTask, iconInfo.IconTask))
                        return iconInfo;
                    }

                // E.g. with (type 1, id 5, "A") cached, asking for (1, 5, "B") searches the id-5
                // list, misses, queries, and appends the new entry to that same list.
                result = GetMdlIconData (rscType, rscId, iconTask);
                if (null != result)
                    existingList.Add (result);
                return result;
                }
            
            result = GetMdlIconData (rscType, rscId, iconTask);
            if (null != result)
                {
                List<MdlIconData> newList = new List<MdlIconData>();
                newList.Add (result);
                s_MdlIconDataCache.Add (rscId, newList);
                }
            return result;
            }

        private static void ProcessActivateToolByPath (string toolpath)
        {
            // Without a tool path there is nothing to activate.
            if (null == toolpath || 1 > toolpath.Length)
                return;

            // Name-based item activation --
            ECXDataTreeNode taskNode = ToolBoxManager.GetToolNodeToProcess(toolpath);
            // The path must resolve to a node that has a base UI instance; otherwise nothing is
            // activated.
            if (null == taskNode)
                return;

            IECInstance instance = taskNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null == instance)
                return;

            IECPropertyValue uiTypeProperty;
            // Only task tree nodes branch on UIType; nodes from any other tree are activated as
            // tools directly.
            if (taskNode.ParentTree == TemplateExtensionManager.TaskDataTree)
            {
                uiTypeProperty = instance.GetPropertyValue ("UIType");
                // A named tool reference is redirected to the toolbox node at its ToolPath and
                // stops if that path does not resolve. A reference without a ToolPath value
                // activates the task node itself.
                if (uiTypeProperty.StringValue.Equals ("NamedToolRef"))
                {
                    IECPropertyValue toolPathProperty = instance.GetPropertyValue ("NamedToolRef.ToolPath");
                    if (null != toolPathProperty && !toolPathProperty.IsNull)
                    {
                        ECXDataTreeNode node = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath (toolPathProperty.StringValue, null);
                        if (null == node)
                            return;
                        taskNode = node;
                    }
                }
                else if (uiTypeProperty.StringValue.Equals ("ToolContainer"))
                {
                    // A tool container is activated as a task, not as a tool.
                    TemplateExtensionManager.ActivateTaskInstance (taskNode);
                    return;
                }
                else if (uiTypeProperty.StringValue.Equals ("ApplicationToolRef"))
                {
                    TemplateExtensionManager.ActivateToolInstance (taskNode);
                    return;
                }
            }
            // Any other UIType, and a redirected named tool reference, reach this tool activation.
            if (null != taskNode)
                TemplateExtensionManager.ActivateToolInstance (taskNode);
        }

        #region IECSchemaLocater implementation
        public virtual IECSchema LocateSchema ( string schemaName, int versionMajor, int versionMinor, SchemaMatchType matchType, IECSchema parentSchema, object context)
            {
            // Searches customize extender schemas first, then each style extender's own schema
            // followed by its add-on schemas, and returns the first schema whose name matches
            // exactly. Matching is by name only.
            foreach (ICustomizeExtender customExtender in TemplateSchemaExtenders)
                {
                IECSchema schema = customExtender.Schema;
                if ( null == schema)
                    continue;
                string locatedName = schema.Name;
                if (null != locatedName && schemaName.Equals (locatedName))
                    return schema;
                }

            foreach (IStyleTemplateExtender customExtender in StyleTemplateExtenders)
                {
                IECSchema schema = customExtender.Schema;
                if ( null != schema )
                    {
                    string locatedName = schema.Name;
                    if (null != locatedName && schemaName.Equals (locatedName))
                        return schema;
                    }

                foreach ( IAddonStyleExtender addOnSchema in customExtender.AddonStyleExtenders)
                    {
                    schema = addOnSchema.Schema;
                    if (null != schema)
                        {
                        string locatedName = schema.Name;
                        if (null != locatedName && schemaName.Equals (locatedName))
                            return schema;
                        }
                    }
                }
            return null;
            }
        #endregion
    }
}
