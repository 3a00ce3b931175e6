using System;
using System.Runtime.InteropServices;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    // What the NamedTool thunks (Module1.mdlNamedTool_*, mdlNamedToolDataNode_*, mdlCustomize_loadTaskToolsTreeModel)
    // ask of the tool-box manager: the task tree model, list models of tool boxes and tasks, a tool box's suffix, and the
    // tool data handed to native code freed again.
    public partial class ToolBoxManager
    {
        // The task tree model native MicroStation shows in the Tasks dialog.
        private static guiTreeModel s_tasksTreeModel;

        /// <summary>Builds the task tree model from the merged tasks, keeping the task containers the dimension shows.</summary>
        public static unsafe void ConstructTasksTreeModel (bool load3dTasks)
        {
            ECXDataTreeNodeCollection tasks = TemplateExtensionManager.Instance.MergedTaskTreeNodeCollection;
            if (null == tasks)
                return;
            fixed (guiTreeModel* pTreeModel = &s_tasksTreeModel)
                AddChildToolContainers (null, pTreeModel, tasks, load3dTasks);
        }

        /// <summary>Adds a row (at column 0) for each tool box or task of the merged list that the file's dimension shows,
        /// by full path or by name, the custom tool box entry first when a label is given.</summary>
        public static unsafe void PopulateToolboxList (listModel* pListModel, SimpleDataTreeNodeCollection nodesList, bool addCustomEntry, string customEntryLabel, bool storeFullPath, bool is3D)
        {
            if (null == pListModel || null == nodesList)
                return;

            if (addCustomEntry && !string.IsNullOrEmpty (customEntryLabel))
                global::Module1.ListModelRows (pListModel).Add (new string[] { customEntryLabel });

            foreach (SimpleDataTreeNode item in nodesList)
            {
                ECXDataTreeNode node = item.Tag as ECXDataTreeNode;
                if (null != node)
                {
                    IECInstance toolInstance = node.GetECInstanceByClassName (BaseUIExtender.BaseClassName);
                    if (null != toolInstance && !IsToolContainerDimensionOK (toolInstance, is3D ? 3 : 2))
                        continue;
                    global::Module1.ListModelRows (pListModel).Add (new string[] { storeFullPath ? node.FullPath : node.Name });
                }
                if (item.Nodes.Count > 0)
                    PopulateToolboxList (pListModel, item.Nodes, false, null, storeFullPath, is3D);
            }
        }

        /// <summary>The suffix in parentheses that ends the tool box's name (as "Draw (2D)" ends in "2D"), or an empty string.</summary>
        public static unsafe int GetToolBoxSuffix (char* wSuffix, ECXDataTreeNode dataTreeNode)
        {
            if (null == wSuffix || null == dataTreeNode)
                return StatusError;

            string name = dataTreeNode.Name ?? string.Empty;
            string suffix = string.Empty;
            int open = name.LastIndexOf ('(');
            if (name.EndsWith (")") && open >= 0)
                suffix = name.Substring (open + 1, name.Length - open - 2);

            for (int i = 0; i < suffix.Length; i++)
                wSuffix[i] = suffix[i];
            wSuffix[suffix.Length] = '\0';
            return StatusSuccess;
        }

        /// <summary>Frees the tool data and the strings it holds (GetReturnStringPointer, mdlLinkage_addStrHolder).</summary>
        public static unsafe void FreeToolData (toolData** data)
        {
            toolData* tool = *data;
            if (null == tool)
                return;

            FreeString (tool->introStringP);
            FreeString (tool->tipStringP);
            FreeString (tool->taskIconData.iconNameP);
            FreeString (tool->taskIconData.iconTaskId);
            FreeString (tool->toolIdData.cmdTask);
            FreeString (tool->toolId);
            FreeString (tool->balloonStr);
            FreeString (tool->taskId);
            FreeString (tool->pIconName);
            FreeString (tool->unparsed);
            Marshal.FreeHGlobal ((IntPtr)tool);
            *data = null;
        }

        private static unsafe void FreeString (char* value)
        {
            if (null != value)
                Marshal.FreeHGlobal ((IntPtr)value);
        }
    }
}
