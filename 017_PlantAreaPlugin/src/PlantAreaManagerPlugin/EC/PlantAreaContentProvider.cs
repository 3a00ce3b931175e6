using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Bentley.ECSystem;
using Bentley.ECSystem.Repository;
using Bentley.EC.Presentation;
using Bentley.EC.Presentation.Content;
using Bentley.EC.Presentation.Navigation;
using Bentley.EC.Presentation.View;

using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

using Bentley.EC.Plugin;
using Bentley.Collections;
using Bentley.EC.Persistence;
using Bentley.EC.AbstractUI;

using Bentley.ECSystem.Extensibility;


namespace Bentley.Plant.PlantAreaBrowser
{
	//--------------------------------------------------------------------------------------
	//
	// Class Name: PlantAreaContentProvider
	//
	// Description: Class implementation for the PlantAreaContentProvider.
	//
	//--------------------------------------------------------------------------------------
    [ECExtension]
    public class PlantAreaContentProvider : Bentley.EC.Plugin.ContentProvider
    {
        #region private Members

        private const String PROVIDER_NAME = "Plant Area Content Provider";

        #endregion
        #region Public Members

        public static NavNode CurrentSelectedNode;
        /// <summary>
        /// This starts true and is read when trees are named. When false, the read-only tree names
        /// are used.
        /// </summary>
        public static bool IsRunningInEditMode = true;
        #endregion
        #region Public Methods Members

        public override int GetContents(RepositoryConnection connection, IList<ContentProviderPageableContainer> resultContainers, Bentley.EC.Presentation.View.ContentGroup contentGroup, NavNode navNode, int pageSize, IExtendedParameters extendedParameters)
        {
            if (navNode == null)
            {
                // With no node, no container is added and the count is zero.
                return 0;
            }
            
            

            // This is recorded before the instance check, so a node with no instance still becomes
            // the current selection. The field is static, so every provider and view sees the last
            // node asked for.
            CurrentSelectedNode = navNode;
            // If no instance is mapped to the display item, don't display the content.
            if (navNode.IECInstance == null)
            {
                return 0;
            }

            IList<object> catalogInstanceList = new List<object>();
            catalogInstanceList.Add(navNode.IECInstance);

            // The read-only flag is cleared on the shown instance here, so the property pane
            // receives it as editable. This happens whatever IsRunningInEditMode holds.
            navNode.IECInstance.IsReadOnly = false;

            // Create a ForwardCursorDataSupplier for the List
            IPageableContainerDataSupplier<object> dataSupplier = new ForwardCursorDataSupplier<object>(catalogInstanceList);

            // Create the PageableContainer
            ContentProviderPageableContainer container = new ContentProviderPageableContainer(contentGroup, connection, 1, -1, dataSupplier);

            resultContainers.Add(container);
                       
            // The return value is the number of containers added to resultContainers, always one
            // on this path.
            return 1;
            
        }

        public override ECPluginIdentifier GetECPluginIdentifier(Bentley.ECSystem.Session.ECSession session)
        {
            return new ECPluginIdentifier(PlantAreaPluginConstants.PROVIDER_ID, PROVIDER_NAME);
        }

        #endregion
        #region Private Methods Members

        #endregion
    }

	// ----------------------------------------------------------------------------------------------------
	//
	// Class Name   : PlantAreaViewProvider
	// Description  : Class implementation for the PlantAreaViewProvider.
	//
	// ----------------------------------------------------------------------------------------------------
	
    /// <summary>
	/// This is the ECView provider. It hooks up with Property Grid ContentGroup.
	/// </summary>
    [ECExtension]
    public class PlantAreaViewProvider : Bentley.EC.Plugin.ViewProvider
    {
        #region private Members

        // Provider name
        private const String PROVIDER_NAME = "PlantArea View Provider";

        #endregion
        #region Public Members Methods

        public override void GetView(RepositoryConnection connection, ECView ecView, NavNode navNode, String[] requiredFields, IExtendedParameters extendedParameters)
        {
            // Any content groups already on the view are replaced by this single group.
            ecView.ContentGroups = new List<Bentley.EC.Presentation.View.ContentGroup>();
            Bentley.EC.Presentation.View.ContentGroup contentGroup = new Bentley.EC.Presentation.View.ContentGroup();
            // This display type ties the content group to the property pane, where the content
            // provider's single instance is shown.
            contentGroup.DisplayType = "PropertyPane";
            ecView.ContentGroups.Add(contentGroup);
        }

        public override ECPluginIdentifier GetECPluginIdentifier(Bentley.ECSystem.Session.ECSession session)
        {
            return new ECPluginIdentifier(PlantAreaPluginConstants.PROVIDER_ID, PROVIDER_NAME);
        }
        #endregion
    }

    /// <summary>
    /// This is the navigation provider for the project plugin
    /// </summary>
	// ----------------------------------------------------------------------------------------------------
	//
	// Class Name   : PlantAreaNavigationProvider
	// Description  : Class implementation for the PlantAreaNavigationProvider.
	//
	// ----------------------------------------------------------------------------------------------------
    [ECExtension]
    public class PlantAreaNavigationProvider : Bentley.EC.Plugin.NavigationProvider
    {
        #region private Members

        private const String TREENODE_TEXT_FORMAT = "{0} ({1})";

        //Provider Name
        private const String PROVIDER_NAME = "PlantArea Navigation Provider";
        private ECPluginIdentifier m_info;

        //Other Member variables
        PlantAreaUtilities m_Utils;
        Bentley.Plant.Utilities.DgnUtilities m_dgn_utils;

        #endregion
        #region CONSTRUCTORS

        /// <summary>
        /// Default constructor
        /// </summary>
        public PlantAreaNavigationProvider()
            : base()
        {
            //Register the ID and Name into info.
            m_info = new ECPluginIdentifier(PlantAreaPluginConstants.PROVIDER_ID, PROVIDER_NAME);
            m_info.ECPluginID = PlantAreaPluginConstants.PROVIDER_ID;
            m_info.DisplayLabel = PROVIDER_NAME;

            // The DGN utilities object is the shared instance returned by GetInstance, not a new
            // one per provider.
            m_dgn_utils = Bentley.Plant.Utilities.DgnUtilities.GetInstance();
            m_Utils = new PlantAreaUtilities();
           
         }

        #endregion

        #region ECPlugin<NavNode> Members

        /// <summary>
        /// GetECPluginIdentifier returns this same object, so setting Info changes the identity
        /// reported for the provider.
        /// </summary>
        public ECPluginIdentifier Info
        {
            get { return m_info; }
            set { m_info = value; }
        }

        // ------------------------------------------------------------------------------------------------------
        //
        // Method Name     : CreateNavNode
        // Method Info     : This function creates the NavNode with specified values.
        //
        // Return Type     : NavNode
        // Parameter Type  : IECInstance
        //
        // ------------------------------------------------------------------------------------------------------

        private NavNode CreateNavNode(IECInstance ecInstance, bool expandableNode)
        {
            NavNode navNode = NavigationNodeCreationHelper.CreateInstanceNavigationNode(ecInstance, expandableNode);
            navNode.IECInstance = ecInstance;
            navNode.Label = Bentley.Plant.Utilities.SchemaUtilities.GetDisplayNameForECInstance(ecInstance);
            navNode.HasChildren = expandableNode;
            navNode.Key = new ECTypedKey(ecInstance);
            // Both image states get the same moniker, which is made from the literal-image prefix
            // plus the icon name for the instance's class.
            navNode.ExpandedImageID = navNode.CollapsedImageID = "ECLiteralImage://" + m_Utils.GetIconForClass(ecInstance.ClassDefinition);
            
            return navNode;
        }
        // ------------------------------------------------------------------------------------------------------
        //
        // Method Name     : CreateNavNode
        // Method Info     : This function creates the NavNode with specified values.
        //
        // Return Type     : NavNode
        // Parameter Type  : IECInstance, string1, string2, string3, string4, string 5, string 6, string7, boolean
        //
        // ------------------------------------------------------------------------------------------------------
        private NavNode CreateNavNode(IECInstance ecInstance, string schemaName, string className, string id, string description, string label, string expandedImageMoniker, string collapsedImageMoniker, bool expandableNode)
        {
            NavNode navNode = NavigationNodeCreationHelper.CreateInstanceNavigationNode(ecInstance, expandableNode);
            navNode.Description = description;
            navNode.Label = label;
            navNode.HasChildren = expandableNode;
            navNode.CollapsedImageID = collapsedImageMoniker;
            navNode.ExpandedImageID = expandedImageMoniker;
            navNode.IECInstance = ecInstance;
            return navNode;
        }
        // ------------------------------------------------------------------------------------------------------
        //
        // Method Name     : GetRootNodes
        // Method Info     : This function gets the root nodes for the DGN file from the instances of the top
        //                   level area class that are placed in the file.
        // 
        // Return Type     : NavNode -> PageableContainer
        // 
        //                   
        //
        // Parameter Type  : RepositoryConnection, IExtendedParameters
        //
        //
        // ------------------------------------------------------------------------------------------------------
        public override PageableContainer<NavNode> GetRootNodes(RepositoryConnection connection, IExtendedParameters extendedParameters)
        {
            IECClass plantClass = m_Utils.GetTopPlantAreaClass();
            ECInstanceList instanceList = m_dgn_utils.GetInstancesFromDgn(plantClass, connection);
            // This is decided once from the top class, so all root nodes share it. If the top
            // class has no child classes, every root is built as a leaf with a description;
            // otherwise every root is built as an expandable node with a typed key.
            bool hasChildren = true;
            System.Collections.ArrayList childClasses = m_Utils.GetChildClasses(plantClass);
            if (childClasses.Count == 0)
                hasChildren = false;
            List<NavNode> navNodeList = new List<NavNode>();
            NavNode navNode = null;
            if (null != instanceList)
            {
                for (int i = 0; i < instanceList.Count; i++)
                {
                    navNode = null;
                    if (!hasChildren)
                    {
                        // In this overload the description is the class label plus " Instance", so
                        // a class labelled "Unit" gives "Unit Instance". The label is the
                        // instance's display name, and both image states use the same icon
                        // moniker.
                        navNode = CreateNavNode(instanceList[i], "OpenPlant_3D.08.11", plantClass.Name, instanceList[i].InstanceId, plantClass.DisplayLabel + " Instance", Bentley.Plant.Utilities.SchemaUtilities.GetDisplayNameForECInstance(instanceList[i]), "ECLiteralImage://" + m_Utils.GetIconForClass(instanceList[i].ClassDefinition), "ECLiteralImage://" + m_Utils.GetIconForClass(instanceList[i].ClassDefinition), hasChildren);
                    }
                    else
                    {
                        navNode = CreateNavNode(instanceList[i], hasChildren);
                    }
                    navNodeList.Add(navNode);

                }
            }
            // The item count equals the list size, and the list is empty when the DGN gives no
            // instances. The caller then gets an empty container, not null.
            return new PageableContainer<NavNode>(connection.Session, navNodeList.Count, -1, new ForwardCursorDataSupplier<NavNode>(navNodeList));
        }


        //---------------------------------------------------------------------------------------------------------
        // 
        // This function gets the parent nodes for a given node. Within this function the relationship instances are
        // read from the DGN file based on the ECInstance.
        //
        //---------------------------------------------------------------------------------------------------------
        public override NavNode GetParent(RepositoryConnection connection, NavNode ecNavNode, IExtendedParameters extendedParameters)
        {
            if (ecNavNode == null)
                return null;
            if (ecNavNode.IECInstance == null)
                return null;

            IECRelationshipClass relClass = m_Utils.GetRelationshipToParentClass(ecNavNode.IECInstance.ClassDefinition);
            if (relClass == null)
            {
                return null;
            }
            // Every relationship instance of this class is read from the DGN and scanned in order.
            // The first one whose target is this node's instance decides the parent.
            ECInstanceList instanceList = m_dgn_utils.GetInstancesFromDgn(relClass.Name, connection);
            for (int i = 0; i < instanceList.Count; i++)
            {
                IECRelationshipInstance inst = instanceList[i] as IECRelationshipInstance;
                if (inst.Target == ecNavNode.IECInstance)
                {
                    IECInstance parentInstance = inst.Source;
                    // The parent is always built as expandable, since it has at least the node it
                    // was found from.
                    return CreateNavNode(inst.Source, true);
                }
            }
            return null;


        }

        //---------------------------------------------------------------------------------------------------------
        // 
        // This function gets the child nodes for a given node. Within this function the relationship instances are
        // read from the DGN file based on the ECInstance.
        // 
        //---------------------------------------------------------------------------------------------------------


        public override PageableContainer<NavNode> GetChildren(RepositoryConnection connection, NavNode ecNavNode, int pageSize, IExtendedParameters extendedParameters)
        {
            if (ecNavNode == null)
                return null;
            if (ecNavNode.IECInstance == null)
                return null;

            IECRelationshipClass relClass = m_Utils.GetRelationshipToChildClass(ecNavNode.IECInstance.ClassDefinition);
            if (relClass == null)
            {
                return null;
            }
            // The related class is the first class listed on the relationship's target constraint.
            // Children of any other target class are not asked for.
            ECInstanceList instanceList = m_dgn_utils.GetRelatedInstances(ecNavNode.IECInstance, relClass, relClass.Target.GetClasses()[0].Class, connection);
            // Unlike the root level, a missing result returns null here, not an empty container.
            if (instanceList == null)
                return null;
            List<NavNode> childNodeList = new List<NavNode>();
            // This flag is set once before the loop and only ever goes from true to false. Once
            // one child's class has no child classes, every later child in the same call is also
            // built as a leaf node with the long overload.
            bool hasChildren = true;
            for (int i = 0; i < instanceList.Count; i++)
            {
                IECInstance childInstance = instanceList[i];
                System.Collections.ArrayList childClasses = m_Utils.GetChildClasses(childInstance.ClassDefinition);
                if (childClasses.Count == 0)
                    hasChildren = false;
                NavNode childNode = null;
                if (!hasChildren)
                {
                    childNode = CreateNavNode(childInstance, "OpenPlant_3D.08.11", childInstance.ClassDefinition.Name, childInstance.InstanceId, childInstance.ClassDefinition.DisplayLabel + " Instance", Bentley.Plant.Utilities.SchemaUtilities.GetDisplayNameForECInstance(childInstance), "ECLiteralImage://" + m_Utils.GetIconForClass(childInstance.ClassDefinition), "ECLiteralImage://" + m_Utils.GetIconForClass(childInstance.ClassDefinition), hasChildren);
                }
                else
                {
                    childNode = CreateNavNode(childInstance, hasChildren);
                }


                childNodeList.Add(childNode);
            }
            // The item count is the number of children built, which is zero when the relationship
            // has no instances.
            return new PageableContainer<NavNode>(connection.Session, childNodeList.Count, -1, new ForwardCursorDataSupplier<NavNode>(childNodeList));
            
        }

        /// <summary>
        /// Nodes cannot be looked up by key here; this always returns null.
        /// </summary>
        public override NavNode GetNodeFromKey(RepositoryConnection connection, Bentley.ECSystem.ECTypedKey key, IExtendedParameters extendedParameters)
        {
            return null;
        }


        /// <summary>
        /// Monikers are not resolved to nodes; this always returns null.
        /// </summary>
        public override NavNode GetNodeByMoniker(RepositoryConnection connection, String moniker, IExtendedParameters extendedParameters)
        {
            return null;
        }

        /// <summary>
        /// No moniker is produced for a node; this always returns null.
        /// </summary>
        public override String GetMonikerByNode(RepositoryConnection connection, NavNode navNode, IExtendedParameters extendedParameters)
        {
            return null;
        }

        #endregion
        #region ECPlugin Members

        public override ECPluginIdentifier GetECPluginIdentifier(Bentley.ECSystem.Session.ECSession ecSession)
        {
            // This is the same object exposed through Info, not a fresh identifier like the one
            // the other providers create.
            return m_info;
        }

        #endregion
    }

    internal class PlantAreaTreeDefinition : Bentley.EC.Controls.TreeDefinition
    {
        private string m_treeName = "";
        public PlantAreaTreeDefinition(Bentley.ECSystem.Session.ECSession session, string treeName, bool hideRootNodes, RepositoryConnection repositoryConn, IExtendedParameters extendedParameters)
            : base(session, treeName, repositoryConn, true, true, extendedParameters)
        {
            m_treeName = treeName;
        }

        public override bool IsDefaultTreeDefinition
        {
            get
            {
                // This definition always reports itself as the default tree.
                return true;
            }
        }

        public override void EditConnection()
        {
        }

        public override IECInstance GetInstanceToSave(RepositoryConnection conn)
        {
            // Nothing is handed back to be saved, since this always returns null.
            return null;
        }

        public override void Activate(Bentley.ECSystem.Session.ECSession session)
        {
            // The tree is bound to the DGN connection only when it has no open connection. An open
            // connection is kept as it is.
            if (IsConnectionNullOrClosed)
            {
                PlantAreaUtilities ecUtils = new PlantAreaUtilities();
                Bentley.Plant.Utilities.DgnUtilities dgnUtils = Bentley.Plant.Utilities.DgnUtilities.GetInstance();
                Bentley.ECSystem.Repository.RepositoryConnection repconn = dgnUtils.GetDGNConnection();
                SetConnection(repconn);
                TreeName = m_treeName;
                TreeName = LocalizableStrings.utilitiesTreeName;
                // In read-only mode the read-only tree name replaces the normal one.
                if (!PlantAreaContentProvider.IsRunningInEditMode)
                    TreeName = LocalizableStrings.utilitiesTreeNameReadOnly;

            }
        }

        public override void AcceptOptions()
        {
        }

        public override Control GetOptionsControl(Control theControl)
        {
            return null;
        }
    }

   	/// <summary>
	/// This tree supplier provides trees to the PlantArea Tree Control
	/// </summary>
	// ----------------------------------------------------------------------------------------------------
	//
	// Class Name   : PlantAreaTypeSupplier
	//
	// Description  : This tree supplier provides trees to the PlantArea Tree Control
	// ----------------------------------------------------------------------------------------------------
    public class PlantAreaTypeSupplier : Bentley.EC.Controls.TreeSupplier
    {
        //---------------------------------------------------------------------------------------------------
        // This function is a function that return the name of Tree Supplier.
        //---------------------------------------------------------------------------------------------------  
        private const string TreeTypeSupplierName = "PlantAreaTypeSupplier";
        private Bentley.EC.Controls.TreeDefinition[] m_DefaultTreeDefs;

        public override string Name
        {
             get{return TreeTypeSupplierName;}
        }


        //---------------------------------------------------------------------------------------------------
        // This function returns the tree definition to create the Default tree on PlantArea Browser
        // ---------------------------------------------------------------------------------------------------
        public override Bentley.EC.Controls.TreeDefinition[] GetDefaultTrees(Bentley.ECSystem.Session.ECSession session)
        {
            // Each call builds a new definition and replaces the cached array. If building fails,
            // the array from an earlier call is returned, or null if no call has succeeded yet.
            CreateTreeDefinition(session);
            return m_DefaultTreeDefs;
        }
        public override Bentley.EC.Controls.TreeDefinition CreateTreeDefinition(Bentley.ECSystem.Session.ECSession session)
        {
            Bentley.EC.Controls.TreeDefinition treeDefinition = null;

            try
            {
                PlantAreaUtilities ecUtils = new PlantAreaUtilities();
                Bentley.Plant.Utilities.DgnUtilities dgnUtils = Bentley.Plant.Utilities.DgnUtilities.GetInstance();
                Bentley.ECSystem.Repository.RepositoryConnection repconn = dgnUtils.GetDGNConnection();
                IExtendedParameters extendedParameters = ExtendedParameters.Create();
                // The filter names this plugin and the DGN plugin, so the tree draws its content
                // from these two providers.
                ProviderFilter providerFilter = new ProviderFilter(true, new string[2] { PlantAreaPluginConstants.PROVIDER_ID, Bentley.DGNECPlugin.Constants.PluginID });
                NamedValueAccessor<ProviderFilter, ProviderFilter>.SetIn(extendedParameters, providerFilter);
                string name = LocalizableStrings.utilitiesTreeName;
                // The name is chosen from the edit-mode flag at the moment the definition is
                // created. Changing the flag later does not rename trees that already exist.
                if (!PlantAreaContentProvider.IsRunningInEditMode)
                    name = LocalizableStrings.utilitiesTreeNameReadOnly;
                treeDefinition = new PlantAreaTreeDefinition(repconn.Session, name, true, repconn, extendedParameters);

                m_DefaultTreeDefs = new Bentley.EC.Controls.TreeDefinition[1];
                m_DefaultTreeDefs[0] = treeDefinition; 
            }
            catch (Exception ex)
            {
                string m = ex.Message;
            }
            // The result is null when anything above throws. As the header says, a null return
            // here closes ALT-V.
            return treeDefinition;
        }

        //------------------------------------------------------------------------------------------------
        //
        // This function helps to load the tree during the ALT - V event on a DGN element
        // Null return value closes ALT-V
        //------------------------------------------------------------------------------------------------
        public override Bentley.EC.Controls.TreeDefinition LoadTreeDefinition(Bentley.ECSystem.Session.ECSession session, IECInstance instance)
        {
            // The instance is not used, so every ALT-V request builds the same default tree.
            return this.CreateTreeDefinition(session);
        }
    }


    /// <summary>
    /// Helper class to plcae a primitive element(text element) 
    /// </summary>
    class PrimitiveLocator : Bentley.Interop.MicroStationDGN.ILocateCommandEvents
    {
        /// <summary>
        /// This Member holds the referenece for the instance to be placed. This is the ECInstance for the modeler
        /// database that needs to be associated with a primitive element.
        /// </summary>
        /// 
        private IECInstance m_ECInstace;
        /// <summary>
        /// This is a reference to the parent instance. This is needed to build the relationship instance.
        /// </summary>
        /// 
        private IECInstance m_ECParentInstance;

        /// <summary>
        ///  reference to the repository connection
        /// </summary>
        RepositoryConnection m_RepositoryConnection;


        /// <summary>
        /// This application object is static, so all locator instances share it.
        /// </summary>
        static Bentley.Interop.MicroStationDGN.Application app = new Bentley.Interop.MicroStationDGN.ApplicationClass();
        /// <summary>
        /// This is a reference to the DGN utilities class
        /// </summary>
        Bentley.Plant.Utilities.DgnUtilities m_dgn_utils = Bentley.Plant.Utilities.DgnUtilities.GetInstance();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ecInstace"></param>
        /// <param name="ecParentInstance"></param>
        /// <param name="repConnection"></param>
        public PrimitiveLocator(IECInstance ecInstace, IECInstance ecParentInstance, RepositoryConnection repConnection)
        {
            m_ECInstace = ecInstace;
            m_ECParentInstance = ecParentInstance;
            m_RepositoryConnection = repConnection;
        }

        /// <summary>
        /// Cleans up the prompts and mouse locators
        /// </summary>
        public void Cleanup()
        {

        }
        /// <summary>
        /// To start locate driven event
        /// </summary>
        public void Start()
        {
            Bentley.Interop.MicroStationDGN.LocateCriteria x;
            x = app.CommandState.CreateLocateCriteria(false);
            app.CommandState.SetLocateCriteria(x);

            // Setup the prompt.
            app.ShowPrompt(LocalizableStrings.primitiveLocatorPromptMarkPlantArea);
            app.CommandState.EnableAccuSnap();
            app.CommandState.SetLocateCursor();
        }

        /// <summary>
        /// Callback when the locate fails
        /// </summary>
        public void LocateFailed()
        {
            // Returning to the default command ends this locate.
            app.CommandState.StartDefaultCommand();
        }

        /// <summary>
        /// Callback when loacte is reset
        /// </summary>
        public void LocateReset()
        {
            // A reset ends this locate the same way a failed locate does.
            app.CommandState.StartDefaultCommand();
        }

        /// <summary>
        /// Call back for the dynamics methods
        /// </summary>
        /// <param name="point"></param>
        /// <param name="view"></param>
        /// <param name="drawingMode"></param>
        public void Dynamics(ref Bentley.Interop.MicroStationDGN.Point3d point, Bentley.Interop.MicroStationDGN.View view,
                               Bentley.Interop.MicroStationDGN.MsdDrawingMode drawingMode)
        {
            return;
        }

        /// <summary>
        /// Callback to filter the elements by the locator
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <param name="status"></param>
        public void LocateFilter(Bentley.Interop.MicroStationDGN.Element element, ref Bentley.Interop.MicroStationDGN.Point3d point, ref bool status)
        {
            // With no element there is nothing to place a label on, so the locate is refused.
            if (element == null)
            {
                status = false;
                return;
            }
            //if the element is an application element does not fall for accu snap
            //For complex header elements don't snap to the complex header, otherwise one will never get a chance to snap to the component elements
            //This will not work on linear elements because the complex header for linear elements doesn't have a range (snap for component elements
            //Are difficult to work with.
            if (element.IsApplicationElement() || element.IsComplexElement() || element.IsComponentElement ||
                element.IsDimensionElement() || element.IsPointStringElement() || element.IsTextElement() ||
                element.IsLineElement() || element.IsCellElement())
            {
                status = false;
                return;
            }
            status = true;
            return;
        }
        /// <summary>
        /// Callback when the element to be accespted is chosen
        /// </summary>
        /// <param name="element"></param>
        /// <param name="point"></param>
        /// <param name="view"></param>
        public void Accept(Bentley.Interop.MicroStationDGN.Element element, ref Bentley.Interop.MicroStationDGN.Point3d point, Bentley.Interop.MicroStationDGN.View view)
        {
            try
            {
                // The default command is started first, so the locate ends whether or not the
                // placement below succeeds.
                app.CommandState.StartDefaultCommand();
                Bentley.Plant.Utilities.DgnUtilities dgnutils = Bentley.Plant.Utilities.DgnUtilities.GetInstance();
                PlantAreaUtilities utils = new PlantAreaUtilities();
                Bentley.Interop.MicroStationDGN.ModelReference refModel = app.ActiveModelReference;
                // The model pointer is taken from the active model before the cell is added. It is
                // later passed as an IntPtr when the instance is associated.
                long modelP = refModel.MdlModelRefP();

                Bentley.Interop.MicroStationDGN.Point3d basePoint = new Bentley.Interop.MicroStationDGN.Point3d();
                // The base point is the centre of the located element's range. For example, Low.X
                // = 0 and High.X = 10 give X = 5, and Y and Z follow the same rule.
                basePoint.X = (element.Range.High.X + element.Range.Low.X) / 2;
                basePoint.Y = (element.Range.High.Y + element.Range.Low.Y) / 2;
                basePoint.Z = (element.Range.High.Z + element.Range.Low.Z) / 2;
                Bentley.Interop.MicroStationDGN.Matrix3d rotMatrix = new Bentley.Interop.MicroStationDGN.Matrix3d();
                // This is the identity matrix, so the label text is placed without rotation.
                rotMatrix.RowX.Y = rotMatrix.RowX.Z = 0; rotMatrix.RowX.X = 1;
                rotMatrix.RowY.X = rotMatrix.RowY.Z = 0; rotMatrix.RowY.Y = 1;
                rotMatrix.RowZ.X = rotMatrix.RowZ.Y = 0; rotMatrix.RowZ.Z = 1;

                Bentley.Interop.MicroStationDGN.TextElement  te = app.CreateTextElement1(null, Bentley.Plant.Utilities.SchemaUtilities.GetDisplayNameForECInstance(m_ECInstace), ref basePoint, ref rotMatrix);
                Bentley.Interop.MicroStationDGN.TextStyle currentStyle = null;
                // The style is looked up by name and reused when found. On first use it is created
                // with centre-centre justification, bold text and colour 4, and any later
                // placement picks up that saved style.
                currentStyle = app.ActiveDesignFile.UserTextStyles.Find("AreaManagerStyle", currentStyle);
                if (currentStyle != null)
                    te.TextStyle = app.ActiveDesignFile.UserTextStyles["AreaManagerStyle"];
                else
                {
                    Bentley.Interop.MicroStationDGN.TextStyle style = null;
                    style = app.ActiveDesignFile.UserTextStyles.Add(null, "AreaManagerStyle");
                    System.Drawing.Font font = new System.Drawing.Font("Arial", 32);
                    style.Justification = Bentley.Interop.MicroStationDGN.MsdTextJustification.msdTextJustificationCenterCenter;
                    style.IsBold = true;
                    style.Color = 0x4;
                    te.TextStyle = style;
                }
                // The cell groups the located element with the new label text, and both are placed
                // at the same base point.
                Bentley.Interop.MicroStationDGN.Element[] Elements = new Bentley.Interop.MicroStationDGN.Element[2];
                Elements[0] = element;
                Elements[1] = te;

                Bentley.Interop.MicroStationDGN.CellElement ce = app.CreateCellElement1(m_ECInstace.ClassDefinition.Name, ref Elements, ref basePoint, false);

                //Place the newly created element
                app.ActiveModelReference.AddElement(ce);

                // The cell's ID is read below, after the cell has been added and rewritten.
                ce.Rewrite();

                // The modeler connection is preferred, and the connection given to the constructor
                // is used only when it returns null.
                Bentley.ECSystem.Repository.RepositoryConnection repConnection = m_dgn_utils.GetModelerDgnConnection();
                if (repConnection == null)
                    repConnection = m_RepositoryConnection;

                dgnutils.AssosiateECInstanceToElement(m_ECInstace, (System.IntPtr)modelP, (ulong)ce.ID, repConnection);
                ce.Redraw(Bentley.Interop.MicroStationDGN.MsdDrawingMode.msdDrawingModeNormal);
                // A relationship to the parent is written only when a parent instance was given.
                if (m_ECParentInstance != null)
                {
                    ECRelationshipInstance relInstance = utils.CreateRelationshipInstance(m_ECParentInstance, m_ECInstace);
                    //Write to the DGN file
                    dgnutils.WriteECInstanceToDgn(relInstance, repConnection);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
