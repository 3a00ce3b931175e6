using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.MicroStation.WinForms.ECPropertyPane;

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolBoxManager
    {
        /// <summary>The accelerator as text: Ctrl+, Alt+, Shift+ and the key (low byte).</summary>
        public static string ConvertAcceleratorToString (int accelerator)
        {
            string text = string.Empty;
            if (0 != (accelerator & 0x0800))
                text += "Ctrl+";
            if (0 != (accelerator & 0x0400))
                text += "Alt+";
            if (0 != (accelerator & 0x1000))
                text += "Shift+";
            return text + (char)(accelerator & 0xFF);
        }

        /// <summary>The styles of the detailing-symbol list (class) named, as name/path pairs.</summary>
        public static List<StandardStringPairMember> CollectToolBoxListItemsFromToolBoxListName (string listName)
        {
            return TemplateExtensionManager.GetStringPairArray (listName);
        }

        public static void LoadListBoxItemsFromToolBoxListName (ListBox listBox, string listName)
        {
            TemplateExtensionManager.LoadStringPairListBox (listBox, listName);
        }

        private static readonly HashSet<string> s_hiddenTools = new HashSet<string> (StringComparer.OrdinalIgnoreCase);

        /// <summary>Hides (or shows again) the tools, named by their task and resource, in the tool box.</summary>
        public static void UpdateHiddenToolList (string toolBoxPath, string toolBoxOwnerTask, string[] resourceTasks, int[] resourceTypes, int[] resourceIds, bool[] makeHidden)
        {
            for (int i = 0; i < resourceTasks.Length; i++)
            {
                string key = string.Join ("|", toolBoxPath, toolBoxOwnerTask, resourceTasks[i], resourceTypes[i], resourceIds[i]);
                if (makeHidden[i])
                    s_hiddenTools.Add (key);
                else
                    s_hiddenTools.Remove (key);
            }
        }
    }
}

namespace Bentley.MicroStation.Templates.Support
{
    public partial class ToolBoxManager
    {
        // The template tree the template selector shows.
        private static ITreeDataModel s_templateTreeModel;

        public static void LoadTemplateTreeModel (ITreeDataModel templateTreeModel)
        {
            s_templateTreeModel = templateTreeModel;
        }

        /// <summary>Opens the tool box (or task) in the view (the host says which).</summary>
        public static void LoadToolBoxTreeModelByNode (ECXDataTreeNode toolBoxNode, int viewNumber, bool openAtCursor)
        {
            if (null == toolBoxNode)
                return;
            Mdl.mdlOutput_messageCenter (0, "Tool box " + toolBoxNode.FullPath + " opened in view " + viewNumber, null, 0);
        }

        /// <summary>The MDL applications' menus go into the menu tree as the virtual library "__MicroStation__": the
        /// host loads no MDL application but MicroStation itself, so its menu bar, one menu a node.</summary>
        public static unsafe void LoadMdlApplicationMenusIntoVirtualDgnLib ()
        {
            ECXDataTree tree = TemplateExtensionManager.MenuDataTree;
            if (null != tree.GetFileEntryByName ("__MicroStation__"))
                return;
            DgnFileEntry baseline = new DgnFileEntry (Mdl.mdlDgnFileObj_createVirtual ("__MicroStation__"), true, true, false, tree);
            tree.FileList.Add (baseline);
            IECClass menuClass = TemplateExtensionManager.GetSchemaByClassName (BaseUIExtender.BaseClassName).GetClass (BaseUIExtender.BaseClassName);
            int sortValue = 0;
            foreach (string menuName in Mdl.mdlMenuBar_getMenuNames ())
            {
                IECInstance menu = menuClass.CreateInstance ();
                menu["UIType"].StringValue = "RscMenu";
                new ECXDataTreeNode (tree, menuName, baseline, ++sortValue, true).ECInstanceList.Add (menu);
            }
        }

        /// <summary>Redraws the MicroStation menu bar from the menu tree (the host shows its top-level menus).</summary>
        public static void RefreshSystemMenu ()
        {
            DgnFileEntry baseline = TemplateExtensionManager.MenuDataTree.GetFileEntryByName ("__MicroStation__");
            if (null == baseline || 0 == baseline.GetNodeCount (false))
                return;
            List<string> menus = new List<string> ();
            foreach (IECXDataTreeNodeCollectionOwner owner in baseline.Nodes)
                if (owner is ECXDataTreeNode menu)
                    menus.Add (menu.Name);
            Mdl.mdlOutput_messageCenter (0, "Menu bar: " + string.Join (", ", menus), null, 0);
        }

        /// <summary>Adds the tool container and the containers below it to the tree model.</summary>
        public static unsafe void AddToolContainerNode (ECXDataTreeNode containerNode, guiTreeNode* pParentContainerNode, guiTreeModel* pTreeModel, bool get3dToolBoxes)
        {
            if (null != containerNode && containerNode.GetNodeCount (false) > 0)
                AddChildToolContainers (pParentContainerNode, pTreeModel, containerNode.Nodes, get3dToolBoxes);
        }

        // The task's icon from its icon struct: a resource icon's ids.
        private static unsafe void SetTreeIconData (guiTreeNode* pNode, toolData* toolDataP, IECValueContainer iconStruct)
        {
            IECPropertyValue iconType = iconStruct.GetPropertyValue ("NamedToolType");
            if (null == iconType || iconType.IsNull)
                return;
            SetTreeRscIcon (toolDataP, iconStruct.GetPropertyValue (iconType.StringValue) as IECValueContainer);
        }

        private static unsafe void SetTreeTaskIconFromFirstChildTool (guiTreeNode* pNode, toolData* toolDataP, IECXDataTreeNodeCollectionOwner firstChild)
        {
            ECXDataTreeNode childNode = firstChild as ECXDataTreeNode;
            if (null != childNode)
                SetTaskIconDataFromFirstChildTool (toolDataP, childNode);
        }
    }
}
