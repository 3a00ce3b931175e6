using System;
using System.Windows.Forms;

using Bentley.ECObjects.Instance;
using Bentley.MicroStation.WinForms;

namespace Bentley.MicroStation.Templates.Support
    {
    #region MenuTreeNode

    /// <summary>
    /// TreeNode that displays a menu or a menu item and has data that have some knowledge about the menu entry being modeled. If ECXDataTreeNode, for now the
    /// intent is to keep it to minimal information that is need to display the node. If more information is needed it can be progressively added without
    /// affecting the overall design.
    /// The background and text colors are set here.
    /// </summary>
    public class MenuEntryNode : TreeNode
        {
        MenuEntryNodeType    m_nodeType      = MenuEntryNodeType.Unknown;
        object               m_menuData      = null;
        bool                 m_IsReadOnly    = false;

        /// <summary>
        /// Function to create the icon image from application menu item icon data
        /// </summary>
        /// <param name="menuItemInstance">AppMenuItem instance</param>
        /// <param name="imageList">ImageList to contain the icon</param>
        /// <param name="defaultImageKey">Icon to return if a new icon could not be created</param>
        /// <returns>key in the imagelist representing the icon(default image if no new icon was created)</returns>
        private string CreateImageFromAppMenuItemData(IECInstance menuItemInstance, ImageList imageList, string defaultImageKey)
            {
            int iconId      = ECInstanceHelper.GetInstanceIntValue(menuItemInstance, "AppMenuItem.IconID", 0);
            int iconType    = ECInstanceHelper.GetInstanceIntValue(menuItemInstance, "AppMenuItem.IconType", 0);
            string taskId   = ECInstanceHelper.GetInstanceStringValue(menuItemInstance, "AppMenuItem.IconTaskId", string.Empty);

            System.Drawing.Image image = null;
            // The key joins task id and icon id, e.g. taskId "T1" and iconId 5 give "T1_5". With
            // no task id it is "_5". The same pair reuses the cached image instead of creating a
            // new one.
            string imageKey = string.Format("{0}_{1}", taskId, iconId);

            if (-1 == imageList.Images.IndexOfKey(imageKey))
                {
                System.Drawing.Size size = imageList.ImageSize;
                Bentley.MicroStation.WinForms.Icon icon = new Bentley.MicroStation.WinForms.Icon((Bentley.MicroStation.WinForms.IconType)iconType, iconId, taskId, IconStyle.Regular, ref size);
                if (null != icon)
                    {
                    // The image is taken before the Icon is disposed. The Icon is only needed to
                    // produce it.
                    image = IconUtils.GetIconImage(icon);
                    ((IDisposable)icon).Dispose();
                    }

                // When no image could be made, nothing is added to the list and the caller's
                // default key is used.
                if (null == image)
                    return defaultImageKey;

                imageList.Images.Add(imageKey, image);
                }

            return imageKey;
            }

        /// <summary>
        /// Determines the node type based on what instance data is in the node
        /// </summary>
        /// <param name="dataNode">dataNode</param>
        /// <returns>MenuEntryNodeType type</returns>
        static public MenuEntryNodeType GetNodeTypeUsingNodeData(ECXDataTreeNode dataNode)
            {
            IECPropertyValue propVal = null;
            // The type is read from the UIType property of the BaseUIExtender.BaseClassName
            // instance. A missing instance, a null property or an unmatched string all give
            // Unknown.
            IECInstance menuInstance = dataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null != menuInstance)
                propVal = menuInstance.GetPropertyValue("UIType");

            if (null != propVal)
                {
                if (false == propVal.IsNull)
                    {
                    // The comparisons are ordinal and case-sensitive, so "usermenu" is Unknown.
                    if (propVal.StringValue.Equals("UserMenu") ||
                        propVal.StringValue.Equals("ContextMenu"))
                        {
                        // Menus and items split into SystemDgnLib and DgnLib kinds by whether the
                        // parent file is application data. A null ParentDgnFile counts as DgnLib.
                        if (null != dataNode.ParentDgnFile && true == dataNode.ParentDgnFile.IsApplicationData)
                            return MenuEntryNodeType.SystemDgnLibMenu;
                        else
                            return MenuEntryNodeType.DgnLibMenu;
                        }

                    if (propVal.StringValue.Equals("UserMenuItem") ||
                        propVal.StringValue.Equals("ContextMenuItem"))
                        {
                        if (null != dataNode.ParentDgnFile && true == dataNode.ParentDgnFile.IsApplicationData)
                            return MenuEntryNodeType.SystemDgnLibMenuItem;
                        else
                            return MenuEntryNodeType.DgnLibMenuItem;
                        }

                    if (propVal.StringValue.Equals("AppMenu"))
                        return MenuEntryNodeType.AppMenu;

                    if (propVal.StringValue.Equals("AppMenuItem"))
                        return MenuEntryNodeType.AppMenuItem;

                    if (propVal.StringValue.Equals("RscMenu"))
                        return MenuEntryNodeType.RscModMenu;

                    if (propVal.StringValue.Equals("RscMenuItem"))
                        return MenuEntryNodeType.RscModMenuItem;

                    if (propVal.StringValue.Equals("UserDeleteMenuEntry"))
                        return MenuEntryNodeType.DeleteMenuItem;

                    if (propVal.StringValue.Equals("ContextContainer"))
                        return MenuEntryNodeType.ContextContainer;
                    }
                }

            return MenuEntryNodeType.Unknown;
            }

        /// <summary>
        /// Function that creates an image list with the correct image that can be added to the tree view
        /// </summary>
        /// <param name="size">height & width of the image and the display - default is 16x16</param>
        /// <returns>a new image list</returns>
        public static ImageList CreateAndInitializeImageList(System.Drawing.Size size)
            {
            ImageList imageList = new ImageList();

            imageList.ImageSize  = size;
            // 32-bit depth keeps the icons' alpha channel.
            imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;

            System.Drawing.Image image;
            String imageKey;
  
            // this is the help image type, used when there is no exsiting image (not really used right now)
            image = IconUtils.GetImageByNameAndSize("Help", size, IconStyle.Regular);
            // Each key is added only when its image is found. A key whose lookup returns null is
            // absent from the list, even though nodes may still ask for it.
            if (null != image)
                {
                imageKey = "Help";
                imageList.Images.Add(imageKey, image);
                }

            image = IconUtils.GetImageByNameAndSize("Blank", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "Blank";
                imageList.Images.Add(imageKey, image);
                }

            // image used when the Tree View root node represents any of the SystemDgnLibs or the custom dgnlib
            image = IconUtils.GetImageByNameAndSize("V8File", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "V8File";
                imageList.Images.Add(imageKey, image);
                }

            // image used when the root node of the DgnLib or SystemDgnLib being populated is indeed a reference
            image = IconUtils.GetImageByNameAndSize("V8reference", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "V8reference";
                imageList.Images.Add(imageKey, image);
                }
                
            //image for user menus or sel. rscmenus
            image = IconUtils.GetImageByNameAndSize("Menu", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "Menu";
                imageList.Images.Add(imageKey, image);
                }

            //image is used by context contaniers that do not have a ShowHideCriteria in which case
            //they show the containee's all the time.
            image = IconUtils.GetImageByNameAndSize("FolderClosed", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "FolderClosed";
                imageList.Images.Add(imageKey, image);
                }

            //image used by context containers that have a ShowHideCriteria thus the containee is defined to show or hide by the criteria
            //expresion evaluation.
            image = IconUtils.GetImageByNameAndSize("ContextContainer", size, IconStyle.Regular);
            if (null != image)
                {
                imageKey = "ContextContainer";
                imageList.Images.Add(imageKey, image);
                }
            return imageList;
            }

        /// <summary>
        /// TreeNode Constructor
        /// </summary>
        /// <param name="object">Any of the data objects:
        /// DgnFileEntry - OK
        /// ECXDataTreeNode(UserMenu) - OK
        /// ECXDataTreeNode(UserMenuItem) - OK
        /// ECXDataTreeNode(AppMenu) - OK 
        /// ECXDataTreeNode(AppMenuItem) - OK
        /// ECXDataTreeNode(RscMenu) - OK
        /// ECXDataTreeNode(RscMenuItem) - OK
        /// ECXDataTreeNode(ContextMenu) - OK
        /// ECXDataTreeNode(ContextMenuItem)
        /// ECXDataTreeNode(UserDeleteMenuEntry) - OK
        ///  ECXDataTreeNode(ContextContainer) - OK
        ///  ECXDataTreeNode(contextLibContainer)
        /// etc</param>
        public MenuEntryNode(object @object, string imageKey, string selectedImageKey)
            {
            m_menuData          = @object;
            this.ImageKey       = imageKey;
            this.SelectedImageKey = selectedImageKey;
            
            this.ForeColor      = System.Drawing.SystemColors.WindowText;
            this.BackColor      = System.Drawing.SystemColors.Window;

            // @object must not be null, since GetType() throws on null. The checks compare exact
            // types, so subclasses of DgnFileEntry or ECXDataTreeNode fall through to Unknown.
            if (typeof(System.String) == @object.GetType())
                {
                Text                = @object as string;
                m_IsReadOnly        = true;
                }
            // This is a separate if, not else-if. A string therefore also reaches the final else
            // and ends up as Unknown, keeping the read-only flag set above.
            if (typeof(DgnFileEntry) == @object.GetType())
                {
                DgnFileEntry      fileEntry = @object as DgnFileEntry;
                
                m_nodeType         = MenuEntryNodeType.DgnFile;
                m_IsReadOnly       = fileEntry.IsReadOnly;
                Text                = fileEntry.RootNodeName;
                }
            else if (typeof(ECXDataTreeNode) == @object.GetType())
                {
                ECXDataTreeNode dataNode = @object as ECXDataTreeNode;
                ECXDataTreeNode actualDataNode;

                // When the node's Tag holds another ECXDataTreeNode, that inner node supplies the
                // read-only flag and the node type. The visible Text still comes from the outer
                // node's Name.
                if(null != dataNode.Tag && typeof(ECXDataTreeNode) == dataNode.Tag.GetType())
                    actualDataNode = (dataNode.Tag as ECXDataTreeNode);
                else
                    actualDataNode = dataNode;
                
                m_IsReadOnly    = actualDataNode.IsReadOnly;
                Text            = dataNode.Name;
                m_nodeType      = GetNodeTypeUsingNodeData(actualDataNode);
                }
            else
                m_nodeType = MenuEntryNodeType.Unknown;
            }

        /// <summary>
        /// function invoked by the tree view to set the size of the node and create an icon only when is valid to add an image
        /// to the tree node
        /// </summary>
        /// <param name="imageList"></param>
        public void SetImageKey(ImageList imageList)
            {
            string  instancePropName;
            ECXDataTreeNode dataTreeNode = m_menuData as ECXDataTreeNode;
            
            // Only nodes built from an ECXDataTreeNode get an image here. String and DgnFileEntry
            // nodes keep the keys given to the constructor. NodeType is whatever was set at
            // construction or through the setter.
            if (null != dataTreeNode)
                {
                //context containers don't always show their containees; a ShowHideCriteria expression determines their visibility.
                //the imagekey shows whether the container has such a criteria.
                if (MenuEntryNodeType.ContextContainer == NodeType)
                    {
                    ImageKey = GetMenuContainerImageKey(dataTreeNode, imageList);
                    }
                //menu item nodes like UserMenuItem, RscMenuItem, AppMenuItem contain data whose UIType points to their items types like Command ot ContextContainer
                //can be used to display their images
                else if (MenuEntryNodeType.SystemDgnLibMenuItem == NodeType ||
                    MenuEntryNodeType.DgnLibMenuItem == NodeType ||
                    MenuEntryNodeType.AppMenuItem == NodeType ||
                    MenuEntryNodeType.RscModMenuItem == NodeType ||
                    MenuEntryNodeType.DeleteMenuItem == NodeType)
                    {
                    IECInstance tempInstance = dataTreeNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    if (null != tempInstance)
                        {
                        string value = ECInstanceHelper.GetInstanceStringValue(tempInstance, "UIType", string.Empty);
                        // An empty or missing UIType returns without touching ImageKey. Any other
                        // UIType that matches none of the cases below falls through to "Blank".
                        if (false == string.IsNullOrEmpty(value))
                            {
                            //if it is some sort of menu item
                            if (true == value.Equals("AppMenuItem") ||
                                true == value.Equals("RscMenuItem"))
                                {
                                int hasIcon = ECInstanceHelper.GetInstanceIntValue(tempInstance, "AppMenuItem.HasIcon", 0);
                                // A missing HasIcon reads as 0, so items without that property get
                                // "Blank" without building an icon.
                                if(0 == hasIcon)
                                    {
                                    ImageKey = "Blank";
                                    return;
                                    }
                                string defaultImageKey = "Blank";
                                ImageKey = CreateImageFromAppMenuItemData(tempInstance, imageList, defaultImageKey);
                                return;
                                }

                            if ((true == value.Equals("UserMenuItem") ||
                                true == value.Equals("ContextMenuItem")))
                                {
                                instancePropName = value + ".Type";
                                // -1 is the default for a missing property. In that case the
                                // method returns and leaves the current ImageKey as it was.
                                int commandType = ECInstanceHelper.GetInstanceIntValue(tempInstance, instancePropName, -1);
                                if (-1 == commandType)
                                    return;

                                switch (commandType)
                                    {
                                    // ImageKey is set to "Blank" before each lookup, so every
                                    // early return or break in this case leaves "Blank".
                                    case 2:
                                        {
                                        ImageKey = "Blank";
                                        instancePropName = value + ".ToolMenuItem.ToolPath";
                                        string toolPath = ECInstanceHelper.GetInstanceStringValue(tempInstance, instancePropName, null);
                                        if (string.IsNullOrEmpty(toolPath))
                                            return;
                                        //find the tool node
                                        ECXDataTreeNode toolNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(toolPath, null);
                                        if (null == toolNode)
                                            break;
                                        string defaultImageKey = "Blank";
                                        ImageKey = Support.IconUtils.LoadIconImageForTool(toolNode, imageList, defaultImageKey);
                                        return;
                                        }
                                    case 3:
                                        {
                                        ImageKey = "Blank";
                                        instancePropName = value + ".CmdMenuItem.Icon.NamedToolType";
                                        string iconType = ECInstanceHelper.GetInstanceStringValue(tempInstance, instancePropName, null);
                                        if (string.IsNullOrEmpty(iconType))
                                            return;

                                        // Only these named icon types are loaded. Any other value
                                        // breaks out of the switch and ends on "Blank".
                                        if (true == iconType.Equals("RscIcon") ||
                                            true == iconType.Equals("ModRscIcon"))
                                            {
                                            instancePropName = value + ".CmdMenuItem.Icon.RscIcon";
                                            IECValueContainer rscResourceData = tempInstance.GetPropertyValue(instancePropName) as IECValueContainer;
                                            string defaultImageKey = "Blank";
                                            ImageKey = IconUtils.LoadIconFromResourceData(rscResourceData, imageList, defaultImageKey);
                                            return;
                                            }
                                        else if (true == iconType.Equals("BitMapIcon"))
                                            {
                                            instancePropName = value + ".CmdMenuItem.Icon.BitMapIcon";

                                            IECValueContainer bitMapData = tempInstance.GetPropertyValue(instancePropName) as IECValueContainer;
                                            string defaultImageKey = "Blank";
                                            ImageKey = IconUtils.LoadIconFromBitMapData(bitMapData, imageList, defaultImageKey);
                                            return;
                                            }
                                        break;
                                        }
                                    case 4:
                                        {
                                        ImageKey = "Blank";
                                        instancePropName = value + ".ApplicationToolRef.RscIcon";
                                        IECValueContainer rscResourceData = tempInstance.GetPropertyValue(instancePropName) as IECValueContainer;
                                        string defaultImageKey = "Blank";
                                        ImageKey = IconUtils.LoadIconFromResourceData(rscResourceData, imageList, defaultImageKey);
                                        return;
                                        }
                                    }
                                }
                            ImageKey = "Blank";
                            }
                        }
                    }
                }
            }

        /// <summary>
        /// Used to determine the appropriate container image.
        /// </summary>
        /// <param name="dataNode">the data treenode being inspected</param>
        /// <returns>string with the key of the embedded image</returns>
        static public string GetMenuContainerImageKey(ECXDataTreeNode dataNode, ImageList imageList)
            {
            // Any node without the base instance, without a UIType, or of another UIType gets
            // "Help".
            IECInstance dark = dataNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null == dark)
                return "Help";

            string type = ECInstanceHelper.GetInstanceStringValue(dark, "UIType", null);
            if (string.IsNullOrEmpty(type))
                return "Help";

            if (string.Equals(type, "ContextContainer"))
                {
                // A missing or empty ShowHideCriteria means the containees always show, so the
                // plain folder image is used.
                if (true == string.IsNullOrEmpty(ECInstanceHelper.GetInstanceStringValue(dark, "ContextContainer.ShowHideCriteria", null)))
                    return "FolderClosed";
                else
                    return "ContextContainer";
                }

            if (string.Equals(type, "ContextMenu"))
                return "Menu";

            return "Help";
            }

        /// <summary>
        /// Imagelist that this node points to.
        /// </summary>
        public ImageList ImageList
            {
            get
                {
                // This only works once the node is in a TreeView. Before that TreeView is null and
                // this throws NullReferenceException.
                return this.TreeView.ImageList;
                }
            }

        /// <summary>
        /// Gets the underlying data.
        /// </summary>
        public object MenuData
            {
            get
                {
                return m_menuData;
                }
            }

        /// <summary>
        /// Return DataTreeNode if that is the underlying data
        /// </summary>
        public ECXDataTreeNode DataTreeNode
            {
            get
                {
                // This is null when the data is a string or a DgnFileEntry.
                return m_menuData as ECXDataTreeNode;
                }
            }

        /// <summary>
        /// Gets or sets whether the data is read-only
        /// </summary>
        public bool IsReadOnly
            {
            get
                {
                return m_IsReadOnly;
                }
            set
                {
                m_IsReadOnly = value;
                }
            }

        /// <summary>
        /// NodeType this node is modelling
        /// </summary>
        public MenuEntryNodeType NodeType
            {
            get
                {
                return m_nodeType;
                }
            set
                {
                m_nodeType = value;
                }
            }
        }
    #endregion
    }
