/*
 * Supplies the plant area browser's toolbar and right-click menu, and runs the commands they
 * raise. GetToolBars builds a two-button toolbar once and caches it. GetCommandItems picks a menu
 * for the clicked node, and FillContextMenu fills it with add and delete entries drawn from the
 * class hierarchy that PlantAreaUtilities reads from the plant schema. ExecuteCommand dispatches
 * on the command id string: add commands open an instance dialog and pass the new instance and its
 * parent to a PrimitiveLocator through a MicroStation locate, and delete gathers the selected
 * instance with all its descendants. Root adds and deletes then fire a TreeRefreshEvent so the
 * navigation tree reloads.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using Bentley.ECSystem.Session;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.Collections;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.XML;
using Bentley.EC.AbstractUI;
using Bentley.EC.Presentation.Navigation;

using Bentley.ECSystem.Extensibility;//For triggering events after committing EC data.
using Bentley.ECSystem.Repository;

using Bentley.Interop.MicroStationDGN;
using Bentley.Plant.Utilities;

using MSApp = Bentley.Interop.MicroStationDGN.Application;

namespace Bentley.Plant.PlantAreaBrowser
{
	/// <summary>
	/// One object serves as toolbar provider, menu builder and command executor, so the ids it puts
	/// on items are the same strings ExecuteCommand compares against.
	/// </summary>
	internal class ContextMenu : IAUICommandExecutorExtension, IAUICommandManagerExtension, IECToolBarProvider
	{
		private const string CMD_ADD_ROOT_OBJECT="ADD_ROOT_OBJECT";
		/// <summary>
		/// FillContextMenu appends ";" and a child class name to this id, and ExecuteCommand strips
		/// that prefix to recover the class to create.
		/// </summary>
		private const string CMD_ADD_CHILD_OBJECT="ADD_CHILD_OBJECT";
		private const string CMD_ADD_SIBLING_OBJECT="ADD_SIBLING_OBJECT";
		private const string CMD_DELETE_OBJECT="DELETE_OBJECT";
        /// <summary>
        /// Built on the first GetToolBars call and returned unchanged afterwards, so the images and
        /// extendedParameters of that first call are the ones kept.
        /// </summary>
        private AUICommandItemList[] m_instanceToolBar;

        public ContextMenu()
        {
        }

        /// <summary>
        /// This helper opens its own MicroStation application object when the menu is constructed.
        /// </summary>
        PlantAreaUtilities m_Utils = new PlantAreaUtilities();
        DgnUtilities m_dgn_utils = DgnUtilities.GetInstance();

        /// <summary>
        /// Looks for the file in an "icons" folder under the directory held in OPM_DIR_PROGRAM, so
        /// "AddVolume.png" resolves to &lt;that dir&gt;\icons\AddVolume.png. RetImage is left
        /// untouched and false is returned when the file is missing. If the variable is unset, the
        /// helper yields "" and the path becomes the relative "icons\AddVolume.png".
        /// </summary>
        private bool GetImage(string imageName, ref Bitmap RetImage)
        {
            bool retVal = false;
            string imageDir = m_Utils.GetMicroStationEnvVariable("OPM_DIR_PROGRAM");

            string fullImageFilename = System.IO.Path.Combine(imageDir, "icons", imageName);
            if (System.IO.File.Exists(fullImageFilename))
            {
                RetImage = new Bitmap(fullImageFilename);
                retVal = true;
            }
            return retVal;
        }

        public Bentley.EC.AbstractUI.AUICommandItemList[] GetToolBars(Bentley.ECSystem.Session.ECSession session, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            // Later calls reuse the cached toolbar and ignore the session and parameters passed
            // in.
            if (this.m_instanceToolBar != null)
            {
                return this.m_instanceToolBar;
            }

            m_instanceToolBar = new AUICommandItemList[1];
            AUICommandItemList pvtCommandInputList = new AUICommandItemList(PlantAreaPluginConstants.PROVIDER_ID, LocalizableStrings.utilitiesToolbarDisplay);
            
            Bitmap addVolumeImage = null;
            
            // Make the Tool icon image resource.
            if (GetImage("AddVolume.png", ref addVolumeImage))
                ((Bentley.Collections.IAddAndSetNamedValues<System.Object>)extendedParameters).Add("Add_Image", addVolumeImage);

            Bitmap deleteVolumeImage = null;

            // Make the Tool icon image resource.
            if (GetImage("DeleteVolume.png", ref deleteVolumeImage))
                ((Bentley.Collections.IAddAndSetNamedValues<System.Object>)extendedParameters).Add("Delete_Image", deleteVolumeImage);

            // Both text arguments are the same formatted string, with the literal "Volume" as the
            // class label. The edit-mode flag is read once, when the toolbar is first built.
            AUICommandItem addCommand = new AUICommandItem(CMD_ADD_ROOT_OBJECT, extendedParameters, string.Format(LocalizableStrings.contextMenuAddNewObject, "Volume"), string.Format(LocalizableStrings.contextMenuAddNewObject, "Volume"), "Add_Image", false, PlantAreaContentProvider.IsRunningInEditMode, true);
            pvtCommandInputList.Add(addCommand);

            AUICommandItem delCommand = new AUICommandItem(CMD_DELETE_OBJECT, extendedParameters, LocalizableStrings.contextMenuDeleteSelected, LocalizableStrings.contextMenuDeleteSelected, "Delete_Image", false, PlantAreaContentProvider.IsRunningInEditMode, true);
            pvtCommandInputList.Add(delCommand);

            this.m_instanceToolBar[0] = pvtCommandInputList;
            return this.m_instanceToolBar;
        }

        /// <summary>
        /// Returns no menu when the session or parameters are null. A display item that is not a
        /// NavNode gets the root menu. A node with no instance, or whose class is not a plant area
        /// class, gets null.
        /// </summary>
        public AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
		{
            AUICommandItemList cmdInputList = null;
            if (session == null || extendedParameters == null)
                return null;

            NavNode currSelectedNode = displayItem as NavNode;

            //In a navigation tree the menu will have different values
            //in case the node clicked is a leaf node or a root node.
            if (currSelectedNode == null)
            {
                cmdInputList = FillContextMenu(null, extendedParameters);
                return cmdInputList;
            }

            IECInstance ecInstance = currSelectedNode.IECInstance;
            if (ecInstance == null)
                return null;

            if (m_Utils.IsPlantArea(ecInstance.ClassDefinition))
            {
                // cmdInputList stays null when the class check fails, so non plant area nodes show
                // no entries from this provider.
                cmdInputList = FillContextMenu(ecInstance, extendedParameters);
            }
            return cmdInputList;
		}

        /// <summary>
        /// A null instance produces a single add-root entry labelled with AREA_CLASS. Otherwise the
        /// entries are ordered as: an add-sibling entry (or add-root when the class has no parent),
        /// the child entries, and delete. For a class X with parent P and CHILDREN [A, B], that
        /// gives "add X to P", "add A to X", "add B to X", then delete, with empty divider items
        /// between the groups.
        /// </summary>
        private AUICommandItemList FillContextMenu(IECInstance theECInstance, IExtendedParameters extendedParameters)
        {
            AUICommandItem newCmd = null;
            AUICommandItemList cmdItemList = new AUICommandItemList("PlantAreaBrowserOptions", "PlantArea Browser Options");

            if (theECInstance == null)
            {
                IECClass rootClass = m_Utils.GetVolumeClass();
                // Without AREA_CLASS in the schema there is nothing to add, and the caller gets a
                // null menu.
                if (rootClass == null)
                    return null;
                newCmd = new AUICommandItem(CMD_ADD_ROOT_OBJECT, string.Format(LocalizableStrings.contextMenuAddNewObject, rootClass.DisplayLabel), "");
                newCmd.CommandArgs = ExtendedParameters.Create();
                // Entries stay visible but are disabled while the plant area file is not open for
                // editing.
                newCmd.Enabled = PlantAreaContentProvider.IsRunningInEditMode;
                cmdItemList.Add(newCmd);
                return cmdItemList;
            }
 
            IECClass parentClass = m_Utils.GetParentClass(theECInstance.ClassDefinition);
            ArrayList childClasses = m_Utils.GetChildClasses(theECInstance.ClassDefinition);

            // A class that some other class lists in its CHILDREN gets a sibling entry, which
            // ExecuteCommand places under the selected node's parent. A top-level class gets a
            // root entry instead.
            if (parentClass != null)
            {
                newCmd = new AUICommandItem(CMD_ADD_SIBLING_OBJECT, string.Format(LocalizableStrings.contextMenuAddNewObjectTo, theECInstance.ClassDefinition.DisplayLabel, parentClass.DisplayLabel), "");
                newCmd.CommandArgs = ExtendedParameters.Create();
                newCmd.Enabled = PlantAreaContentProvider.IsRunningInEditMode;
                cmdItemList.Add(newCmd);
            }
            else
            {
                newCmd = new AUICommandItem(CMD_ADD_ROOT_OBJECT, string.Format(LocalizableStrings.contextMenuAddNewObject, theECInstance.ClassDefinition.DisplayLabel), "");
                newCmd.CommandArgs = ExtendedParameters.Create();
                newCmd.Enabled = PlantAreaContentProvider.IsRunningInEditMode;
                cmdItemList.Add(newCmd);
            }

            // The divider before the child group is added only when there are children, so two
            // dividers never sit together.
            if (childClasses.Count != 0)
            {
                cmdItemList.Add(new AUICommandItem("", "", "", "", true, true, true));
            }
            for (int i = 0; i < childClasses.Count; i++)
            {
                IECClass childClass = childClasses[i] as IECClass;
                // The child class name rides in the command id, for example "ADD_CHILD_OBJECT;X"
                // for child class X.
                newCmd = new AUICommandItem(CMD_ADD_CHILD_OBJECT + ";" + childClass.Name, string.Format(LocalizableStrings.contextMenuAddNewObjectTo, childClass.DisplayLabel, theECInstance.ClassDefinition.DisplayLabel), "");
                newCmd.CommandArgs = ExtendedParameters.Create();
                newCmd.Enabled = PlantAreaContentProvider.IsRunningInEditMode;
                cmdItemList.Add(newCmd);
            }

            cmdItemList.Add(new AUICommandItem("", "", "", "", true, true, true));
            // The label uses the instance's display name from SchemaUtilities, so the user sees
            // which object will be deleted.
            newCmd = new AUICommandItem(CMD_DELETE_OBJECT, string.Format(LocalizableStrings.contextMenuDeleteObject, SchemaUtilities.GetDisplayNameForECInstance(theECInstance)), "");
            newCmd.CommandArgs = ExtendedParameters.Create();
            newCmd.Enabled = PlantAreaContentProvider.IsRunningInEditMode;
            cmdItemList.Add(newCmd);

            return cmdItemList;
        }

		/// <summary>
		/// Get all the RelatedInstances of the current Selected  volume
		/// </summary>
		private void GetAllRelatedInstances(IECInstance currInstance, RepositoryConnection connection, ref ArrayList relatedInstances)
		{
			// Walks depth first. Each related instance is appended before its own children are
			// searched, so the list ends up in pre-order. Only the first target class of the
			// parent-to-child relationship is queried. A class with no such relationship ends that
			// branch.
			IECRelationshipClass theRelationShipClass = m_Utils.GetRelationshipToChildClass(currInstance.ClassDefinition) ;			
			if (theRelationShipClass == null)
				return ;
			ECInstanceList relatedInstList = m_dgn_utils.GetRelatedInstances(
				currInstance,theRelationShipClass,theRelationShipClass.Target.GetClasses()[0].Class, connection);
			for (int i = 0; i < relatedInstList.Count ;i++ )
			{
				IECInstance inst = relatedInstList[i];
				relatedInstances.Add(inst);
				GetAllRelatedInstances(inst, connection, ref relatedInstances);
			}
		}

		private void SelectArea(IECInstance ecChildInstance, IECInstance ecParentInstance, RepositoryConnection connection)
		{
			// The new instance, its parent (null for a root volume) and the connection go to the
			// locator, which MicroStation's locate command then drives as its event handler.
			PrimitiveLocator locator = new PrimitiveLocator(ecChildInstance, ecParentInstance, connection);
			MSApp app = new ApplicationClass();
			app.CommandState.StartLocate((ILocateCommandEvents)locator);
		}

		/// <summary>
		/// Execute the Command chosen in the ContextMenu.
		/// </summary>
		public bool ExecuteCommand(RepositoryConnection connection, string commandID, IExtendedParameters parameters)
		{
			// Unknown command ids fall through and return false. Any exception is shown in a
			// message box and also returns false.
			bool ret = false;
			try
			{
                IECInstance selectedInstance = null;

                // The target comes from the provider's static current node, not from the command
                // parameters.
                if (PlantAreaContentProvider.CurrentSelectedNode != null)
                    selectedInstance = PlantAreaContentProvider.CurrentSelectedNode.IECInstance;

                if (commandID == CMD_ADD_ROOT_OBJECT)
                {
                    IECClass classToAddTo = m_Utils.GetVolumeClass();

                    IECInstance newVolumeInstance = m_dgn_utils.ShowECInstanceToDgnDialog(classToAddTo.Name);
                    // A cancelled dialog still counts as handled, and no tree refresh is fired.
                    if (newVolumeInstance == null)
                        return true;
                    // select that area to define endpoints
                    SelectArea(newVolumeInstance, null, connection);
                    // The refresh fires right after the locate starts. It does not wait for the
                    // area to be picked.
                    RefreshTree(connection);
                    return true;
                }

                // a child volume of the selected one: its class follows the command id ("ADD_CHILD_OBJECT;UNIT")
                if (selectedInstance != null && commandID.StartsWith(CMD_ADD_CHILD_OBJECT + ";"))
                {
                    // CMD_ADD_CHILD_OBJECT has 16 characters, so Substring(17) turns
                    // "ADD_CHILD_OBJECT;X" into "X".
                    IECInstance newVolumeInstance = m_dgn_utils.ShowECInstanceToDgnDialog(commandID.Substring(CMD_ADD_CHILD_OBJECT.Length + 1));
                    if (newVolumeInstance != null)
                        SelectArea(newVolumeInstance, selectedInstance, connection);
                    return true;
                }

                // a volume of the selected one's class beside it, under the selected one's parent
                if (selectedInstance != null && commandID == CMD_ADD_SIBLING_OBJECT)
                {
                    // The parent is found by scanning every instance of the parent class in the
                    // file and its related children of the selected class. The last match by
                    // InstanceId wins. With no match it stays null and the new volume is located
                    // without a parent. This costs one related-instance query per parent instance.
                    IECInstance parentInstance = null;
                    IECClass parentClass = m_Utils.GetParentClass(selectedInstance.ClassDefinition);
                    foreach (IECInstance parent in m_dgn_utils.GetInstancesFromDgn(parentClass, connection))
                        foreach (IECInstance child in m_dgn_utils.GetRelatedInstances(parent, m_Utils.GetRelationshipToChildClass(parentClass), selectedInstance.ClassDefinition, connection))
                            if (child.InstanceId == selectedInstance.InstanceId)
                                parentInstance = parent;
                    IECInstance newVolumeInstance = m_dgn_utils.ShowECInstanceToDgnDialog(selectedInstance.ClassDefinition.Name);
                    if (newVolumeInstance != null)
                        SelectArea(newVolumeInstance, parentInstance, connection);
                    return true;
                }

                if (commandID == CMD_DELETE_OBJECT)
				{
                    // Answering No still returns true, because the command was handled.
                    if (MessageBox.Show(LocalizableStrings.contextMenuDeleteSelected, LocalizableStrings.contextMenuSubMsgDelete, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        ArrayList relatedInstances = new ArrayList();
                        // The selected instance goes first and its descendants follow, so the
                        // count shown afterwards includes the selected volume itself.
                        relatedInstances.Add(selectedInstance);
                        GetAllRelatedInstances(selectedInstance, connection, ref relatedInstances);
                        m_dgn_utils.DeleteECInstancesFromDgn(relatedInstances, connection);
                        System.Windows.Forms.MessageBox.Show(relatedInstances.Count.ToString() + LocalizableStrings.contextMenuMsgVolumesDeleted, LocalizableStrings.contextMenuAppTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        RefreshTree(connection);
                    }
                    ret = true;
				}
			}
			catch (Exception ex)
			{
                System.Windows.Forms.MessageBox.Show(ex.Message);
				ret = false;
			}
			
			return ret;
		}

        /// <summary>
        /// The event carries the connection so listeners can reload the tree from that repository.
        /// </summary>
        private void RefreshTree(RepositoryConnection repConn)
        {
            TreeRefreshEvent treeRefreshEvent = new TreeRefreshEvent(repConn);
            treeRefreshEvent.Trigger();
        }
    }
}
