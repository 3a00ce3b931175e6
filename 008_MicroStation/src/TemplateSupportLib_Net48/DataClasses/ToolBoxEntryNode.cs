/*
 * Wraps a toolbox data object in a WinForms tree node and derives the node's label, icon key, font
 * and read-only state from it. The wrapped object may be a plain string, a DgnFileEntry or an
 * ECXDataTreeNode. Only the last carries an EC instance, and that instance's UIType property
 * selects the node kind, which NodeType resolves lazily and caches. The constructor and
 * SetImageKey handle reference kinds by looking up a path in the task, main-task or toolbox data
 * tree and borrowing the target's name and flags. LoadImagesForChildTools fills in child icons in
 * one batch on first expansion, using the keyed base list built by CreateAndInitializeImageList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Bentley.MicroStation;
using Bentley.MicroStation.WinForms;
using Bentley.ECObjects.Instance;

namespace Bentley.MicroStation.Templates.Support
{
    public class ToolBoxEntryNode : TreeNode
    {
        /// <summary>
        /// Either a string, a DgnFileEntry or an ECXDataTreeNode. The constructor matches exact
        /// runtime types, so a subclass gets no label there, although the `as` casts in the other
        /// members still accept it.
        /// </summary>
        private Object m_toolBoxData;
        /// <summary>
        /// Cache for NodeType. Unknown means not yet resolved, so the getter repeats its lookup on
        /// every read until it finds a recognized UIType. Only the constructor sets DgnLib here.
        /// </summary>
        private ToolBoxEntryNodeType m_nodeType;
        private bool m_IsReadOnly;
        private bool m_IsRscMod;
        /// <summary>
        /// Starts true. LoadImagesForChildTools clears it after its first run over existing
        /// children, so child images are loaded only once.
        /// </summary>
        private bool m_LoadChildrenOnExpand;

        public ToolBoxEntryNode(Object @object)
        {
            m_toolBoxData = @object;
            m_nodeType = ToolBoxEntryNodeType.Unknown;

            //Fix TR#813153 for slow tree generation.
            m_LoadChildrenOnExpand = true;

            //ECX Data Tree Node
            ForeColor = System.Drawing.SystemColors.WindowText;
            BackColor = System.Drawing.SystemColors.Window;

            // String data: the string becomes the label and the node is read-only. The kind stays
            // Unknown, so NodeType and DataTreeNode treat the node as having no EC data, and
            // GetToolIcon returns null.
            if (typeof(string) == @object.GetType())
            {
                Text = (@object as string);

                //set readonly by default for the Help - Browse Tool
                m_IsReadOnly = true;
            }
            else if (typeof(DgnFileEntry) == @object.GetType())
            {
                DgnFileEntry dgnFile = @object as DgnFileEntry;
                // DgnLib is stored directly in the cache, so NodeType returns it without looking
                // at any EC instance.
                m_nodeType = ToolBoxEntryNodeType.DgnLib;
                m_IsReadOnly = dgnFile.IsReadOnly;
                Text = dgnFile.RootNodeName;
            }
            else if (typeof(ECXDataTreeNode) == @object.GetType())
            {
                ECXDataTreeNode dataTreeNode = @object as ECXDataTreeNode;
                // Reading NodeType below resolves the kind from this instance's UIType on first
                // access and caches it, so the later else-if tests are cheap.
                IECInstance toolInstance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                m_IsReadOnly = dataTreeNode.IsReadOnly;

                if (ToolBoxEntryNodeType.ApplicationToolRef == NodeType)
                {
                    // The application-supplied label is used only when an instance exists and
                    // DgnFilePtr is non-zero. Otherwise the node's own name is shown.
                    if (null != toolInstance && IntPtr.Zero != dataTreeNode.DgnFilePtr)
                    {
                        Text = TemplateExtensionManager.GetLabelFromApplication(toolInstance, dataTreeNode.Name);
                    }
                    else
                    {
                        Text = dataTreeNode.Name;
                    }
                }
                else if (ToolBoxEntryNodeType.ToolSeparator == NodeType)
                {
                    // Separators get a localized label. SetImageKey falls through to its final
                    // branch for this kind and sets Blank, because ToolSeparator is not one of the
                    // icon-bearing kinds.
                    Text = TemplateExtensionManager.GetLocalizedString("LABEL_SeparatorItem");
                    SetImageKey(null, toolInstance);
                }
                else if (ToolBoxEntryNodeType.TaskRef == NodeType)
                {
                    if (null == toolInstance)
                    {
                        Text = dataTreeNode.Name;
                        ImageKey = "Task";
                        SelectedImageKey = "Task";
                    }
                    else
                    {
                        // Label and icon come from the referenced task, found by looking up
                        // TaskPath in TaskDataTree. If the path is null or not found, the node
                        // keeps an empty label and no image key.
                        IECPropertyValue propValue = toolInstance.GetPropertyValue("TaskRef.TaskPath");
                        if (null != propValue && !propValue.IsNull)
                        {
                            ECXDataTreeNode foundNode = TemplateExtensionManager.TaskDataTree.FindNodeByPath(propValue.StringValue, null);

                            if (foundNode != null)
                            {
                                Text = foundNode.Name;
                                // SetImageKey still branches on this node's TaskRef kind, so it
                                // reads TaskRef.TaskPath from the target's instance. When that
                                // value is null, it checks the target's own
                                // ToolContainer.VerboseTask flag to choose between
                                // WorkflowReference and TaskReference.
                                SetImageKey(null, foundNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName));
                            }
                        }
                    }
                }
                else if (ToolBoxEntryNodeType.MainTaskRef == NodeType)
                {
                    if (null == toolInstance)
                    {
                        Text = dataTreeNode.Name;
                        ImageKey = "Task";
                        SelectedImageKey = "Task";
                    }
                    else
                    {
                        // Same as the TaskRef case, but resolved through MainTaskPath in
                        // MainTaskDataTree.
                        IECPropertyValue propValue = toolInstance.GetPropertyValue("MainTaskRef.MainTaskPath");
                        if (null != propValue && !propValue.IsNull)
                        {
                            ECXDataTreeNode foundNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPath(propValue.StringValue, null);
                            if (foundNode != null)
                            {
                                Text = foundNode.Name;
                                SetImageKey(null, foundNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName));
                            }
                        }
                    }
                }
                else if (ToolBoxEntryNodeType.ToolContainer == NodeType)
                {
                    // SetImageKey chooses Toolbox, Workflow or Task, depending on which tree owns
                    // the node and on its VerboseTask flag.
                    SetImageKey(null, toolInstance);
                    Text = dataTreeNode.Name;
                }
                else if (ToolBoxEntryNodeType.NamedToolRef == NodeType)
                {
                    if (null == toolInstance)
                    {
                        Text = dataTreeNode.Name;
                    }
                    else
                    {
                        // Only the label is taken from the referenced tool in ToolBoxDataTree, and
                        // RefreshToolLabel repeats the same lookup later. An unresolved path
                        // leaves the label empty.
                        IECPropertyValue propValue = toolInstance.GetPropertyValue("NamedToolRef.ToolPath");
                        if (null != propValue && !propValue.IsNull)
                        {
                            ECXDataTreeNode foundNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(propValue.StringValue, null);

                            if (foundNode != null)
                            {
                                Text = foundNode.Name;
                            }
                        }
                    }
                }
                else if (ToolBoxEntryNodeType.NamedTool == NodeType)
                {
                    IECInstance instance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);

                    if (null != instance)
                    {
                        String propertyValue = ECInstanceHelper.GetInstanceStringValue(instance, "NamedTool.Icon.NamedToolType", null);
                        // A NamedTool whose NamedTool.Icon.NamedToolType is exactly ModRscIcon
                        // (ordinal, case-sensitive comparison) is flagged IsRscMod and drawn in
                        // blue instead of the window text color set above.
                        if (!string.IsNullOrEmpty(propertyValue) && String.Equals(propertyValue, "ModRscIcon"))
                        {
                            IsRscMod = true;
                            this.ForeColor = System.Drawing.Color.Blue;
                        }
                    }

                    Text = dataTreeNode.Name;
                }
            }
        }

        /// <summary>
        /// Resolves the kind by an exact, case-sensitive match on the base instance's UIType
        /// string. It returns Unknown without caching when there is no ECXDataTreeNode, no base
        /// instance or a null UIType. An unrecognized UIType also leaves the cache at Unknown, so
        /// every later read repeats the lookup. Example: UIType "TaskRef" caches TaskRef, and later
        /// reads return at the first check.
        /// </summary>
        public ToolBoxEntryNodeType NodeType
        {
            get
            {
                if (ToolBoxEntryNodeType.Unknown != m_nodeType)
                    return m_nodeType;

                ECXDataTreeNode dataTreeNode = m_toolBoxData as ECXDataTreeNode;
                if (null == dataTreeNode)
                    return ToolBoxEntryNodeType.Unknown;

                IECInstance toolInstance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                if (null == toolInstance)
                    return ToolBoxEntryNodeType.Unknown;

                if (ToolBoxEntryNodeType.Unknown == m_nodeType)
                {
                    IECPropertyValue v = toolInstance.GetPropertyValue("UIType");

                    if (null != v && !v.IsNull)
                    {
                        if (v.StringValue.Equals("ToolContainer"))
                            m_nodeType = ToolBoxEntryNodeType.ToolContainer;
                        else if (v.StringValue.Equals("NamedTool"))
                            m_nodeType = ToolBoxEntryNodeType.NamedTool;
                        else if (v.StringValue.Equals("NamedToolRef"))
                            m_nodeType = ToolBoxEntryNodeType.NamedToolRef;
                        else if (v.StringValue.Equals("ApplicationToolRef"))
                            m_nodeType = ToolBoxEntryNodeType.ApplicationToolRef;
                        else if (v.StringValue.Equals("ToolSeparator"))
                            m_nodeType = ToolBoxEntryNodeType.ToolSeparator;
                        else if (v.StringValue.Equals("TaskRef"))
                            m_nodeType = ToolBoxEntryNodeType.TaskRef;
                        else if (v.StringValue.Equals("MainTaskRef"))
                            m_nodeType = ToolBoxEntryNodeType.MainTaskRef;
                    }
                    else
                        return ToolBoxEntryNodeType.Unknown;
                }

                return m_nodeType;
            }
        }

        /// <summary>
        /// Builds a 32-bit image list of the given size holding the base icons, keyed by name, that
        /// SetImageKey and LoadImagesForChildTools refer to. An icon is added only if IconUtils
        /// finds it, so positions are not fixed and callers must use keys rather than indexes.
        /// LoadImagesForChildTools later appends tool icons after these.
        /// </summary>
        public static ImageList CreateAndInitializeImageList(System.Drawing.Size size)
        {
            ImageList imageList = new ImageList();

            imageList.ImageSize = size;
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            System.Drawing.Image image;

            //set initial image keys

            image = IconUtils.GetImageByNameAndSize("Help", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Help";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("Blank", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Blank";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("V8File", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "V8File";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("V8reference", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "V8reference";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("Task", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Task";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("Workflow", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Workflow";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("Toolbox", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Toolbox";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("Blank", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "Blank";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("TaskReference", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "TaskReference";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("WorkflowReference", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "WorkflowReference";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("ApplicationTools", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "ApplicationTools";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("ApplicationTasks", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "ApplicationTasks";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("UserTools", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "UserTools";
                imageList.Images.Add(iconName, image);
            }

            image = IconUtils.GetImageByNameAndSize("UserTasks", size, IconStyle.Menu);
            if (null != image)
            {
                String iconName = "UserTasks";
                imageList.Images.Add(iconName, image);
            }

            return imageList;
        }

        /// <summary>
        /// Looks up the tool from the data instance and assigns an image/imageKey to this TreeNode.
        /// </summary>
        /// <param name="imageList"></param>
        /// <param name="toolInstance"></param>
        public void SetImageKey(ImageList imageList, IECInstance toolInstance)
        {
            // When toolInstance is null, the instance is fetched from the wrapped ECXDataTreeNode,
            // and nothing changes if either is missing. When an instance is passed in,
            // dataTreeNode stays null here and only the ToolContainer branch fetches it.
            IECInstance instance = toolInstance;
            ECXDataTreeNode dataTreeNode = null;

            if (null == toolInstance)
            {
                dataTreeNode = m_toolBoxData as ECXDataTreeNode;
                if (null == dataTreeNode)
                    return;

                instance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                if (null == instance)
                    return;
            }

            // Branches on this node's own NodeType even when toolInstance comes from another node.
            // Tool references always get Blank.
            if (ToolBoxEntryNodeType.NamedToolRef == NodeType)
            {
                ImageKey = "Blank";
                SelectedImageKey = "Blank";
            }
            else if (ToolBoxEntryNodeType.TaskRef == NodeType)
            {
                IECInstance refInstance = null;
                // Three outcomes. A path that is found uses the target task's instance and takes
                // its name as the label. A path that is not found leaves refInstance null and
                // gives TaskReference. A null path uses this instance itself. A true VerboseTask
                // flag on the chosen instance selects WorkflowReference.
                IECPropertyValue propValue = instance.GetPropertyValue("TaskRef.TaskPath");
                if (null != propValue && !propValue.IsNull)
                {
                    ECXDataTreeNode foundNode = TemplateExtensionManager.TaskDataTree.FindNodeByPath(propValue.StringValue, null);

                    if (foundNode != null)
                    {
                        Text = foundNode.Name;
                        refInstance = foundNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    }
                }
                else
                {
                    // internal rule task data
                    refInstance = instance;
                }

                if (null != refInstance && ECInstanceHelper.GetInstanceBoolValue(refInstance, "ToolContainer.VerboseTask", false))
                {
                    ImageKey = "WorkflowReference";
                    SelectedImageKey = "WorkflowReference";
                }
                else
                {
                    ImageKey = "TaskReference";
                    SelectedImageKey = "TaskReference";
                }
            }
            else if (ToolBoxEntryNodeType.MainTaskRef == NodeType)
            {
                IECInstance refInstance = null;
                // Mirrors the TaskRef branch, using MainTaskPath and MainTaskDataTree.
                IECPropertyValue propValue = instance.GetPropertyValue("MainTaskRef.MainTaskPath");
                if (null != propValue && !propValue.IsNull)
                {
                    ECXDataTreeNode foundNode = TemplateExtensionManager.MainTaskDataTree.FindNodeByPath(propValue.StringValue, null);
                    if (foundNode != null)
                    {
                        Text = foundNode.Name;
                        refInstance = foundNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    }
                }
                else
                {
                    // internal rule task data
                    refInstance = instance;
                }

                if (null != refInstance && ECInstanceHelper.GetInstanceBoolValue(refInstance, "ToolContainer.VerboseTask", false))
                {
                    ImageKey = "WorkflowReference";
                    SelectedImageKey = "WorkflowReference";
                }
                else
                {
                    ImageKey = "TaskReference";
                    SelectedImageKey = "TaskReference";
                }
            }
            else if (ToolBoxEntryNodeType.ToolContainer == NodeType)
            {
                if (null == dataTreeNode)
                    dataTreeNode = m_toolBoxData as ECXDataTreeNode;

                // Containers that belong to the toolbox tree always show Toolbox, whatever their
                // VerboseTask flag. Containers in other trees show Workflow when VerboseTask is
                // true and Task otherwise.
                if (dataTreeNode.ParentTree == TemplateExtensionManager.ToolBoxDataTree)
                {
                    ImageKey = "Toolbox";
                    SelectedImageKey = "Toolbox";
                    return;
                }

                if (ECInstanceHelper.GetInstanceBoolValue(instance, "ToolContainer.VerboseTask", false))
                {
                    ImageKey = "Workflow";
                    SelectedImageKey = "Workflow";
                }
                else
                {
                    ImageKey = "Task";
                    SelectedImageKey = "Task";
                }
            }
            else
            {
                // Other kinds that reach here, such as ToolSeparator, get Blank and stop.
                if (ToolBoxEntryNodeType.NamedTool != NodeType && ToolBoxEntryNodeType.NamedToolRef != NodeType
                    && ToolBoxEntryNodeType.ApplicationToolRef != NodeType)
                {
                    ImageKey = "Blank";
                    SelectedImageKey = "Blank";
                    return;
                }

                String imageKey = "Blank";
                // IconUtils resolves the tool's icon into imageList, with "Blank" passed as the
                // key argument. The key it returns is used for both the normal and the selected
                // state.
                String iconImageKey = IconUtils.LoadIconImageForTool(dataTreeNode, imageList, imageKey);

                ImageKey = iconImageKey;
                SelectedImageKey = iconImageKey;
            }
        }

        /// <summary>
        /// Looks up the tool label based on xtool id.
        /// </summary>
        public void RefreshToolLabel()
        {
            // Only NamedToolRef nodes with a base instance are relabelled. The label becomes the
            // name of the node found at NamedToolRef.ToolPath in ToolBoxDataTree, and stays
            // unchanged when the path is null or not found.
            ECXDataTreeNode dataTreeNode = m_toolBoxData as ECXDataTreeNode;
            if (null != dataTreeNode)
            {
                IECInstance toolInstance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                if ((null != toolInstance) && (ToolBoxEntryNodeType.NamedToolRef == NodeType))
                {
                    IECPropertyValue propValue = toolInstance.GetPropertyValue("NamedToolRef.ToolPath");
                    if (null != propValue && !propValue.IsNull)
                    {
                        ECXDataTreeNode foundNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(propValue.StringValue, null);

                        if (foundNode != null)
                        {
                            Text = foundNode.Name;
                        }
                    }
                }
            }
        }

        public System.Drawing.Image GetToolIcon()
        {
            // Returns a 24x24 icon for any resolved kind except ToolContainer. Containers and
            // Unknown nodes, including string-data nodes, get null.
            if (ToolBoxEntryNodeType.ToolContainer != NodeType && ToolBoxEntryNodeType.Unknown != NodeType)
            {
                ECXDataTreeNode commandData = m_toolBoxData as ECXDataTreeNode;

                System.Drawing.Size size = new System.Drawing.Size(24, 24);
                return IconUtils.GetToolIcon(commandData, null, size);
            }

            return null;
        }

        /// <summary>
        /// Loads the images of the child tool nodes the first time this node is expanded.
        /// </summary>
        /// <param name="treeView"></param>
        public void LoadImagesForChildTools(TreeView treeView)
        {
            // Skipped once an earlier run has cleared LoadChildrenOnExpand. It is also skipped,
            // without clearing the flag, when there are no direct children, so a later call made
            // after children exist still loads them. treeView.ImageList must be set, because it is
            // read and extended below.
            if (!LoadChildrenOnExpand || 0 == GetNodeCount(false))
                return;

            treeView.Cursor = Cursors.WaitCursor;

            // One italic font derived from the tree's font is shared by every reference child.
            System.Drawing.Font referenceFont = new System.Drawing.Font(treeView.Font, System.Drawing.FontStyle.Italic);
            ImageListAssignments assignments = new ImageListAssignments(treeView.ImageList);

            // First pass. Every child must be a ToolBoxEntryNode, or the foreach cast throws. A
            // child is handled only if it has no image index and its key is empty or the Help
            // placeholder. Each handled child must add exactly one entry to KeysToAssign, because
            // the second pass reads those entries by position.
            foreach (ToolBoxEntryNode childNode in Nodes)
            {
                if (-1 != childNode.ImageIndex)
                    continue;

                if (!string.IsNullOrEmpty(childNode.ImageKey) && !childNode.ImageKey.Equals("Help"))
                    continue;

                if (ToolBoxEntryNodeType.ApplicationToolRef == childNode.NodeType || ToolBoxEntryNodeType.TaskRef == childNode.NodeType
                    || ToolBoxEntryNodeType.MainTaskRef == childNode.NodeType)
                {
                    childNode.NodeFont = referenceFont;
                }

                childNode.CollectImageAssignments(assignments);
            }

            // New images are appended after the existing ones in a single AddRange, then named in
            // order from KeysToAdd starting at the old count. Example: with 14 existing images and
            // 3 new ones, the new images take indexes 14, 15 and 16 and receive the three keys in
            // that order.
            int imageIndex = treeView.ImageList.Images.Count;
            if (assignments.ImagesToAdd.Count > 0)
            {
                treeView.ImageList.Images.AddRange(assignments.ImagesToAdd.ToArray());
                foreach (String key in assignments.KeysToAdd)
                {
                    treeView.ImageList.Images.SetKeyName(imageIndex, key);
                    imageIndex++;
                }
            }

            int assignIndex = 0;
            // Second pass. Its filter must stay identical to the first pass's, so that assignIndex
            // walks KeysToAssign in step with the same children.
            foreach (ToolBoxEntryNode childNode in Nodes)
            {
                if (-1 != childNode.ImageIndex)
                    continue;

                if (!string.IsNullOrEmpty(childNode.ImageKey) && !childNode.ImageKey.Equals("Help"))
                    continue;

                String key = assignments.KeysToAssign[assignIndex];
                assignIndex++;

                // An empty key is the placeholder for a child with no icon of its own, and that
                // child keeps its current key, such as Help.
                if (0 != key.Length)
                {
                    childNode.ImageKey = key;
                    childNode.SelectedImageKey = key;
                }
            }

            treeView.Cursor = Cursors.Default;
            // Cleared so that later expansions return at the first check.
            LoadChildrenOnExpand = false;
        }

        /// <summary>
        /// Kinds other than NamedToolRef, NamedTool, ApplicationToolRef and ToolSeparator, and
        /// nodes without ECXDataTreeNode data, add an empty-key placeholder so positions stay
        /// aligned. The rest are handed to IconUtils with "Help" as the key argument.
        /// </summary>
        private void CollectImageAssignments(ImageListAssignments assignments)
        {
            if (ToolBoxEntryNodeType.NamedToolRef != NodeType && ToolBoxEntryNodeType.NamedTool != NodeType
                && ToolBoxEntryNodeType.ApplicationToolRef != NodeType && ToolBoxEntryNodeType.ToolSeparator != NodeType)
            {
                assignments.KeysToAssign.Add(String.Empty);
                return;
            }

            ECXDataTreeNode dataTreeNode = m_toolBoxData as ECXDataTreeNode;
            if (null == dataTreeNode)
            {
                assignments.KeysToAssign.Add(String.Empty);
                return;
            }

            IconUtils.AssignImageForTool(dataTreeNode, assignments, "Help");
        }

        public bool LoadChildrenOnExpand
        {
            get { return m_LoadChildrenOnExpand; }
            set { m_LoadChildrenOnExpand = value; }
        }

        public ImageList ImageList
        {
            // Reads the owning tree's list, so this throws NullReferenceException while the node
            // is not attached to a TreeView.
            get { return TreeView.ImageList; }
        }

        public Object ToolBoxData
        {
            get
            {
                return m_toolBoxData;
            }
        }

        public ECXDataTreeNode DataTreeNode
        {
            get
            {
                // Null for string and DgnFileEntry data.
                return m_toolBoxData as ECXDataTreeNode;
            }
        }

        public bool IsRscMod
        {
            // Set by the constructor for NamedTool nodes whose icon type is ModRscIcon, and
            // callers can also write it.
            get { return m_IsRscMod; }
            set { m_IsRscMod = value; }
        }

        public bool IsReadOnly
        {
            // True for string data, copied from the DgnFileEntry or ECXDataTreeNode otherwise, and
            // false for any other data type.
            get { return m_IsReadOnly; }
        }
    }
}
