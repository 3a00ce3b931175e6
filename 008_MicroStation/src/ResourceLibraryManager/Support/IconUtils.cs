/*
 * Turns MicroStation icon descriptions into System.Drawing images and WinForms ImageList keys for
 * tool tree nodes. An icon description is either a named icon or a resource type, ID and owner
 * stored in EC instances. The Load methods add a new image to the ImageList at once and return the
 * key to use. The Assign methods only read the ImageList and append keys and images to an
 * ImageListAssignments object instead. Both families dispatch on a node's UIType, redirect
 * NamedToolRef entries through TemplateExtensionManager.ToolBoxDataTree and fall back to the
 * caller's default key when data is missing or no image is built. Named icons are keyed by their
 * name and resource icons by owner and ID, with GetIconImage as the shared converter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Bentley.MicroStation.WinForms;

using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.XML;

using Bentley.Interop.MicroStationDGN;
using System.IO;
using Bentley.MicroStation.Templates.Support;

using Icon = Bentley.MicroStation.WinForms.Icon;

namespace Bentley.MicroStation.Templates.Support  {
    /// <summary>
    /// Utilities to work with icons
    /// </summary>
    public partial class IconUtils {


        /// <summary>
        /// Converts a MicroStation Icon to an Image, preferring the System.Drawing.Icon from
        /// GetIcon and falling back to GetBitmap. Both branches produce a new Bitmap, so the caller
        /// can dispose toolIcon after this returns. Returns null for a null toolIcon or when
        /// neither form is available.
        /// </summary>
        public static Image GetIconImage(Icon toolIcon) {

            System.Drawing.Icon icon;
            Image retImage = null;

            if (null == toolIcon)
                return null;

            icon = toolIcon.GetIcon();
            if (null != icon) {
                retImage = icon.ToBitmap();
                // ToBitmap yields a separate bitmap, so the intermediate icon handle can be
                // released straight away.
                icon.Dispose();
            } else if (null != toolIcon.GetBitmap()) {
                // Copies into a new Bitmap rather than returning GetBitmap's result, so the
                // returned image does not share the bitmap held by toolIcon.
                retImage = new Bitmap(toolIcon.GetBitmap());
            }
            
            return retImage;
        }

        /// <summary>
        /// Loads the icon named iconName from the given dgnlib file at the requested size, converts
        /// it through GetIconImage and disposes the library Icon. Returns null when no image could
        /// be produced.
        /// </summary>
        public static Image GetIconImageFromDgnlib(string dgnlibFileName, string iconName, Size size) {

            Image retImageStrip = null;

            Icon customize3dIcon = new Icon(dgnlibFileName, iconName, ref size, IcoSourceType.FromLibrary);
            if (null != customize3dIcon) {
                retImageStrip = GetIconImage(customize3dIcon);
                customize3dIcon.Dispose();
            }

            return retImageStrip;

        }

        /// <summary>
        /// get a bitmap from the icon
        /// </summary>
        public static Bitmap GetIconBitmap(Icon toolIcon) {
            // Same conversion as GetIconImage, typed as Bitmap: icon form first, bitmap copy
            // second, and null when toolIcon is null or yields neither.
            System.Drawing.Icon icon;
            Bitmap retBitmap = null;

            if (null == toolIcon)
                return null;

            icon = toolIcon.GetIcon();
            if (null != icon) {
                retBitmap = icon.ToBitmap();
                icon.Dispose();
            } else if (null != toolIcon.GetBitmap()) {
                retBitmap = new Bitmap(toolIcon.GetBitmap());
            }
            
            return retBitmap;
        }

        /// <summary>
        /// Builds a named icon at iconSize and returns it as a Bitmap. Returns null for an empty
        /// name, while a null name throws at the Length check.
        /// </summary>
        public static Bitmap GetIconBitmapByName(string name, Size iconSize) {

            if (name.Length < 1)
                return null;

            Icon icon;
            Bitmap retBitmap = null;
            icon = new Icon(name, IconType.FromName, IconStyle.Color, 
                unchecked((ColorIndex) (-1)), ref iconSize) ;
            
            if (null != icon) {
                System.Drawing.Icon bmicon = icon.GetIcon();
                if (bmicon != null)
                    retBitmap = bmicon.ToBitmap();
                else
                    retBitmap = icon.GetBitmap();
                // The Icon is disposed whether or not a bitmap was obtained.
                icon.Dispose();
            }
            
            return retBitmap;
        }


        /// <summary>
        /// Builds an ImageList holding the four library-state images, each under its CustomizeIcons
        /// key (LOCAL, LIBRARYAVAILABLE, LIBRARYDIFFERENT, LIBRARYMATCH). An image that fails to
        /// load is skipped rather than replaced. The list can therefore hold fewer than four
        /// entries, and a lookup by one of these keys can return -1.
        /// </summary>
        public static ImageList CreateStylesImageList(Size size) {

            ImageList imageList = new ImageList();
            imageList.ImageSize = size;
            // 32-bit depth keeps the icons' alpha channel.
            imageList.ColorDepth = ColorDepth.Depth32Bit;

            Image libraryImage = IconUtils.GetImageByNameAndSize(CustomizeIcons.LOCAL, size, IconStyle.Color);
            if (null != libraryImage)
                imageList.Images.Add(CustomizeIcons.LOCAL, libraryImage);

            Image libraryAvailable = IconUtils.GetImageByNameAndSize(CustomizeIcons.LIBRARYAVAILABLE, size, IconStyle.Color);
            if (null != libraryAvailable)
                imageList.Images.Add(CustomizeIcons.LIBRARYAVAILABLE, libraryAvailable);

            Image libraryDifferent = IconUtils.GetImageByNameAndSize(CustomizeIcons.LIBRARYDIFFERENT, size, IconStyle.Color);
            if (null != libraryDifferent)
                imageList.Images.Add(CustomizeIcons.LIBRARYDIFFERENT, libraryDifferent);

            Image libraryMatch = IconUtils.GetImageByNameAndSize(CustomizeIcons.LIBRARYMATCH, size, IconStyle.Color);
            if (null != libraryMatch)
                imageList.Images.Add(CustomizeIcons.LIBRARYMATCH, libraryMatch);

            return imageList;
        }



        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports for the current
        /// platform with an underscore and keeps the length unchanged. For example, on Windows
        /// "a/b:c" becomes "a_b_c". An empty string comes back empty, and a null argument throws at
        /// ToCharArray.
        /// </summary>
        public static string BuildValidBaseFileName(string proposedBaseFileName) {
            List<char> invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            char[] baseFileName = proposedBaseFileName.ToCharArray();

            for (int i = 0; i < baseFileName.Length; ++i) {
                char c = baseFileName[i];
                if (invalidChars.Contains(c))
                    baseFileName[i] = '_';
            }

            return new string(baseFileName);
        }
        /// <summary>
        /// Resolves a resource-style icon description to an ImageList key, loading and caching the
        /// image on first use. Returns defaultImageKey when the struct is null, when neither IconID
        /// nor RscId gives an ID, or when the Icon yields no image. The default key itself is never
        /// added to the list here.
        /// </summary>
        public static string LoadIconFromResourceData(IECValueContainer rscIconStruct, ImageList imageList, string defaultImageKey) {
            if (null == rscIconStruct) {
                return defaultImageKey;
            }

            IECPropertyValue iconOwnerProp;

            string owner = string.Empty;
            Icon toolIcon;
            Image imageIcon;

            IECPropertyValue iconTypeProp = rscIconStruct.GetPropertyValue("IconType");
            IECPropertyValue iconIDProp = rscIconStruct.GetPropertyValue("IconID");

            IECPropertyValue ownerProp = rscIconStruct.GetPropertyValue("Owner");
            iconOwnerProp = rscIconStruct.GetPropertyValue("IconOwner");


            // IconOwner takes precedence over Owner, and a null, IsNull or empty value is skipped.
            // With neither present, owner stays empty.
            if (null != iconOwnerProp && !iconOwnerProp.IsNull && iconOwnerProp.StringValue.Length > 0) {
                owner = iconOwnerProp.StringValue;
            } else if (null != ownerProp && !ownerProp.IsNull && ownerProp.StringValue.Length > 0) {
                owner = ownerProp.StringValue;
            }

            IconType toolIconType;
            int toolIconID;

            // use new icon variable if it exists
            if (null != iconIDProp && !iconIDProp.IsNull && 0 != iconIDProp.IntValue &&
                null != iconTypeProp && !iconTypeProp.IsNull) {
                toolIconType = (IconType) (iconTypeProp.IntValue);
                toolIconID = iconIDProp.IntValue;
            } else {
                // Fallback to the RscId/RscType pair. An IconID of 0 counts as absent, so a struct
                // with IconID 0 and RscId 5 loads ID 5 using RscType.
                IECPropertyValue rscIDProp = rscIconStruct.GetPropertyValue("RscId");
                IECPropertyValue rscTypeProp = rscIconStruct.GetPropertyValue("RscType");
                if (null == rscIDProp || rscIDProp.IsNull) {
                    return defaultImageKey;
                }
                toolIconType = (IconType) (rscTypeProp.IntValue);
                toolIconID = rscIDProp.IntValue;
            }

            // The key joins owner and ID: owner "Tools" with ID 12 gives "Tools_12", and an empty
            // owner gives "_12". The icon type is not part of the key.
            string toolIconKey = string.Format("{0}_{1}", owner, toolIconID);

            // Only a key missing from the list triggers loading, and an existing entry is reused
            // as is. The Icon is built at the list's ImageSize so added images match it.
            if (-1 == imageList.Images.IndexOfKey(toolIconKey)) {
                imageIcon = null;
                Size size = imageList.ImageSize;
                toolIcon = new Icon(toolIconType, toolIconID, owner, IconStyle.Color, ref size);
                if (null != toolIcon) {
                    imageIcon = GetIconImage(toolIcon);
                    toolIcon.Dispose();
                }

                if (null == imageIcon) {
                    return defaultImageKey;
                } else {
                    imageList.Images.Add(toolIconKey, imageIcon);
                }
            }

            return toolIconKey;
        }

        /// <summary>
        /// Named-icon counterpart in which the icon name itself is the cache key. A null or empty
        /// name returns defaultImageKey, and a name already in imageList is returned without
        /// reloading. A name whose Icon yields no image returns defaultImageKey and leaves the list
        /// unchanged.
        /// </summary>
        public static string LoadIconImageByName(string name, ImageList imageList, string defaultImageKey) {

            if (string.IsNullOrEmpty(name))
                return defaultImageKey;

            if (-1 == imageList.Images.IndexOfKey(name)) {
                Icon toolIcon;
                Image imageIcon = null;

                Size size = imageList.ImageSize;
                toolIcon = new Icon(name, IconType.FromName, IconStyle.Color,
                    unchecked((ColorIndex) (-1)), ref size);
                if (null != toolIcon) {
                    imageIcon = GetIconImage(toolIcon);
                    toolIcon.Dispose();
                }

                if (null == imageIcon) {
                    return defaultImageKey;
                } else {
                    imageList.Images.Add(name, imageIcon);
                }
            }

            return name;
        }

        /// <summary>
        /// Reads BitMapName and BitMapType, defaulting to empty and 0, and loads the icon by name.
        /// For BMType.LargeOneBitBitmap the name gets a "_24x24" suffix, so "Move" is looked up as
        /// "Move_24x24". An empty BitMapName with any other type returns defaultImageKey through
        /// LoadIconImageByName.
        /// </summary>
        public static string LoadIconFromBitMapData(IECValueContainer bitmapIconStruct, ImageList imageList, string defaultImageKey) {

            if (null == bitmapIconStruct) {
                return defaultImageKey;
            }

            string iconName = ECInstanceHelper.GetInstanceStringValue(bitmapIconStruct, "BitMapName", string.Empty);

            int iconType = ECInstanceHelper.GetInstanceIntValue(bitmapIconStruct, "BitMapType", 0);

            if ((int) BMType.LargeOneBitBitmap == iconType)
                iconName = string.Format("{0}_24x24", iconName);

            return LoadIconImageByName(iconName, imageList, defaultImageKey);
        }

        /// <summary>
        /// Chooses how to load a tool node's icon from the UIType of its base UI instance and
        /// returns the resulting key. NamedToolRef nodes are first redirected to the node at their
        /// ToolPath and then handled like NamedTool. ToolSeparator and TaskRef/MainTaskRef use
        /// fixed CustomizeIcons names, and ApplicationToolRef reads its RscIcon struct. Any other
        /// UIType, or a failed lookup at any step, returns defaultImageKey.
        /// </summary>
        public static string LoadIconImageForTool(ECXDataTreeNode node, ImageList imageList, string defaultImageKey) {
            if (null == node) {
                return defaultImageKey;
            }

            string uiToolType;
            IECInstance instance = node.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null == instance) {
                return defaultImageKey;
            }

            uiToolType = ECInstanceHelper.GetInstanceStringValue(instance, "UIType", string.Empty);
            if (string.IsNullOrEmpty(uiToolType))
                return defaultImageKey;

            if (uiToolType.Equals("NamedTool") || uiToolType.Equals("NamedToolRef")) {

                if (uiToolType.Equals("NamedToolRef")) {
                    string tmpToolType = ECInstanceHelper.GetInstanceStringValue(instance, "NamedToolRef.ToolPath", null);
                    if (string.IsNullOrEmpty(tmpToolType))
                        return defaultImageKey;

                    // ToolPath is resolved in the shared toolbox tree. A missing node, or a
                    // missing base instance on it, falls back to defaultImageKey.
                    ECXDataTreeNode refNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(tmpToolType, null);
                    if (null == refNode)
                        return defaultImageKey;

                    instance = refNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    if (null == instance)
                        return defaultImageKey;
                }

                string namedToolIconType = ECInstanceHelper.GetInstanceStringValue(instance,
                    "NamedTool.Icon.NamedToolType", null);
                if (string.IsNullOrEmpty(namedToolIconType))
                    return defaultImageKey;

                // RscIcon and ModRscIcon both read the resource struct, and every other non-empty
                // NamedToolType is treated as bitmap data.
                if (namedToolIconType.Equals("RscIcon") || namedToolIconType.Equals("ModRscIcon")) {
                    return LoadIconFromResourceData(instance.GetPropertyValue("NamedTool.Icon.RscIcon") 
                        as IECValueContainer, imageList, defaultImageKey);
                } else {
                    return LoadIconFromBitMapData(instance.GetPropertyValue("NamedTool.Icon.BitMapIcon")
                        as IECValueContainer, imageList, defaultImageKey);
                }
            
            } else if (uiToolType.Equals("ToolSeparator")) {
                // TOOLSEPARATOR names the "Blank" icon, so separators get an empty image.
                return LoadIconImageByName(CustomizeIcons.TOOLSEPARATOR, imageList, defaultImageKey);
            
            } else if (uiToolType.Equals("TaskRef") || uiToolType.Equals("MainTaskRef")) {
                return LoadIconImageByName(CustomizeIcons.TASKREF, imageList, defaultImageKey);
            
            } else if (uiToolType.Equals("ApplicationToolRef")) {
                return LoadIconFromResourceData(instance.GetPropertyValue("ApplicationToolRef.RscIcon") 
                    as IECValueContainer, imageList, defaultImageKey);
            }

            return defaultImageKey;
        }

        #region ImageListAssignments
        /// <summary>
        /// Deferred form of LoadIconImageByName that appends to assignments instead of changing the
        /// ImageList. Each call appends one entry to KeysToAssign. After a successful load it also
        /// appends the image to ImagesToAdd and its key to KeysToAdd.
        /// </summary>
        private static void AssignImageByName(string name, ImageListAssignments assignments, string defaultImageKey) {
            if (string.IsNullOrEmpty(name)) {
                assignments.KeysToAssign.Add(defaultImageKey);
            } else if (-1 != assignments.ImageList.Images.IndexOfKey(name)) {
                assignments.KeysToAssign.Add(name);
            } else {
                Icon toolIcon;
                Image imageIcon = null;

                Size size = assignments.ImageList.ImageSize;
                toolIcon = new Icon(name, IconType.FromName, IconStyle.Color,
                    unchecked((ColorIndex) (-1)), ref size);
                if (null != toolIcon) {
                    imageIcon = GetIconImage(toolIcon);
                    toolIcon.Dispose();
                }

                if (null == imageIcon) {
                    assignments.KeysToAssign.Add(name);
                } else {
                    // ImagesToAdd and KeysToAdd are appended together so that entries at the same
                    // index belong to each other.
                    assignments.ImagesToAdd.Add(imageIcon);
                    assignments.KeysToAdd.Add(name);
                    assignments.KeysToAssign.Add(name);
                }
            }
        }

        /// <summary>
        /// Bitmap-data counterpart of LoadIconFromBitMapData. It applies the same "_24x24" suffix
        /// rule for LargeOneBitBitmap and then hands the name to AssignImageByName. A null struct
        /// assigns defaultImageKey.
        /// </summary>
        private static void AssignImageFromBitMapData(IECValueContainer bitmapIconStruct, 
            ImageListAssignments assignments, string defaultImageKey) {

            if (null == bitmapIconStruct) {
                assignments.KeysToAssign.Add(defaultImageKey);
            } else {

                string iconName = ECInstanceHelper.GetInstanceStringValue(bitmapIconStruct, "BitMapName", string.Empty);

                int iconType = ECInstanceHelper.GetInstanceIntValue(bitmapIconStruct, "BitMapType", 0);

                if ((int) BMType.LargeOneBitBitmap == iconType)
                    iconName = string.Format("{0}_24x24", iconName);

                AssignImageByName(iconName, assignments, defaultImageKey);

            }
        }

        /// <summary>
        /// Deferred counterpart of LoadIconFromResourceData, with the same owner precedence, the
        /// same IconID-then-RscId choice and the same owner_ID key. Each exit appends one key to
        /// KeysToAssign. That key is defaultImageKey when the struct or ID is missing or no image
        /// is produced, and the owner_ID key otherwise. A new image is queued only when the key is
        /// not yet in the ImageList.
        /// </summary>
        private static void AssignImageFromResourceData(IECValueContainer rscIconStructProperty, 
            ImageListAssignments assignments, string defaultImageKey) {

            if (null == rscIconStructProperty) {
                assignments.KeysToAssign.Add(defaultImageKey);
                return;
            }

            string toolIconKey;

            IECPropertyValue iconOwnerProp;

            string owner = string.Empty;
            Icon toolIcon;
            Image imageIcon;

            IECPropertyValue iconTypeProp = rscIconStructProperty.GetPropertyValue("IconType");
            IECPropertyValue iconIDProp = rscIconStructProperty.GetPropertyValue("IconID");

            IECPropertyValue ownerProp = rscIconStructProperty.GetPropertyValue("Owner");
            iconOwnerProp = rscIconStructProperty.GetPropertyValue("IconOwner");


            if (null != iconOwnerProp && !iconOwnerProp.IsNull && iconOwnerProp.StringValue.Length > 0) {
                owner = iconOwnerProp.StringValue;
            } else if (null != ownerProp && !ownerProp.IsNull && ownerProp.StringValue.Length > 0) {
                owner = ownerProp.StringValue;
            }

            IconType toolIconType;
            int toolIconID;

            // use new icon variable if it exists
            if (null != iconIDProp && !iconIDProp.IsNull && 0 != iconIDProp.IntValue &&
                null != iconTypeProp && !iconTypeProp.IsNull) {
                toolIconType = (IconType) (iconTypeProp.IntValue);
                toolIconID = iconIDProp.IntValue;
            } else {
                IECPropertyValue rscIDProp = rscIconStructProperty.GetPropertyValue("RscId");
                IECPropertyValue rscTypeProp = rscIconStructProperty.GetPropertyValue("RscType");
                if (null == rscIDProp || rscIDProp.IsNull) {
                    assignments.KeysToAssign.Add(defaultImageKey);
                    return;
                }
                toolIconType = (IconType) (rscTypeProp.IntValue);
                toolIconID = rscIDProp.IntValue;
            }

            toolIconKey = string.Format("{0}_{1}", owner, toolIconID);

            if (-1 != assignments.ImageList.Images.IndexOfKey(toolIconKey)) {
                assignments.KeysToAssign.Add(toolIconKey);
            } else {
                imageIcon = null;
                Size size = assignments.ImageList.ImageSize;
                toolIcon = new Icon(toolIconType, toolIconID, owner, IconStyle.Color, ref size);
                if (null != toolIcon) {
                    imageIcon = GetIconImage(toolIcon);
                    toolIcon.Dispose();
                }

                if (null == imageIcon) {
                    assignments.KeysToAssign.Add(defaultImageKey);
                } else {
                    assignments.ImagesToAdd.Add(imageIcon);
                    assignments.KeysToAdd.Add(toolIconKey);
                    assignments.KeysToAssign.Add(toolIconKey);
                }
            }
        }
        /// <summary>
        /// Assign the default image Key or, for data from Resource, the requested image Key
        /// </summary>
        public static void AssignImageForTool(ECXDataTreeNode node, ImageListAssignments assignments, 
            string defaultImageKey) {


            // Uses the same UIType dispatch as LoadIconImageForTool but records results in
            // assignments. Each early failure appends defaultImageKey and returns.
            if (null == node) {
                assignments.KeysToAssign.Add(defaultImageKey);
                return;
            }

            string uiToolType;
            IECInstance instance = node.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
            if (null == instance) {
                assignments.KeysToAssign.Add(defaultImageKey);
                return;
            }

            uiToolType = ECInstanceHelper.GetInstanceStringValue(instance, "UIType", string.Empty);
            if (string.IsNullOrEmpty(uiToolType)) {
                assignments.KeysToAssign.Add(defaultImageKey);
                return;
            }
            if (uiToolType.Equals("NamedTool") || uiToolType.Equals("NamedToolRef")) {
                
                if (uiToolType.Equals("NamedToolRef")) {
                    string tmpToolType = ECInstanceHelper.GetInstanceStringValue(instance, "NamedToolRef.ToolPath", null);
                    if (string.IsNullOrEmpty(tmpToolType)) {
                        assignments.KeysToAssign.Add(defaultImageKey);
                        return;
                    }

                    // The referenced node's instance replaces the current one, so a NamedToolRef
                    // shows the icon of the tool it points to.
                    ECXDataTreeNode refNode = TemplateExtensionManager.ToolBoxDataTree.FindNodeByPath(tmpToolType, null);
                    if (null == refNode) {
                        assignments.KeysToAssign.Add(defaultImageKey);
                        return;
                    }

                    instance = refNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                    if (null == instance) {
                        assignments.KeysToAssign.Add(defaultImageKey);
                        return;
                    }
                }

                string namedToolIconType = ECInstanceHelper.GetInstanceStringValue(instance,
                    "NamedTool.Icon.NamedToolType", null);
                if (string.IsNullOrEmpty(namedToolIconType)) {
                    assignments.KeysToAssign.Add(defaultImageKey);
                    return;
                }

                if (namedToolIconType.Equals("RscIcon") || namedToolIconType.Equals("ModRscIcon")) {
                    AssignImageFromResourceData(instance.GetPropertyValue("NamedTool.Icon.RscIcon") as IECValueContainer,
                        assignments, defaultImageKey);
                } else {
                    AssignImageFromBitMapData(instance.GetPropertyValue("NamedTool.Icon.BitMapIcon") as IECValueContainer,
                        assignments, defaultImageKey);
                }
            
            } else if (uiToolType.Equals("ToolSeparator")) {
                AssignImageByName(CustomizeIcons.TOOLSEPARATOR, assignments, defaultImageKey);
            
            } else if (uiToolType.Equals("TaskRef") || uiToolType.Equals("MainTaskRef")) {
                AssignImageByName(CustomizeIcons.TASKREF, assignments, defaultImageKey);
            
            } else if (uiToolType.Equals("ApplicationToolRef")) {
                AssignImageFromResourceData(instance.GetPropertyValue("ApplicationToolRef.RscIcon") as IECValueContainer,
                    assignments, defaultImageKey);
            }
        }
        #endregion

        #region ToolIcon and Images
        /// <summary>
        /// Public alias for GetIconImage that does not dispose toolIcon, so the caller keeps
        /// ownership of it.
        /// </summary>
        public static Image GetImageFromIcon(Icon toolIcon) {
            return GetIconImage(toolIcon);
        }

        /// <summary>
        /// Returns the tool's icon as an Image at the given size, or null. A non-null inInstance is
        /// used instead of the node's base UI instance, but node must still be non-null. It builds
        /// an Icon through CreateIconFromResourceData or CreateIconFromName by UIType and converts
        /// it at the end.
        /// </summary>
        public static Image GetToolIcon(ECXDataTreeNode node, IECInstance inInstance, Size size) {
            if (null == node) {
                return null;
            }

            IECInstance instance = inInstance;
            if (null == inInstance) {
                instance = node.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                if (null == instance) {
                    return null;
                }
            }

            string uiToolType;
            Icon toolIcon;
            uiToolType = ECInstanceHelper.GetInstanceStringValue(instance, "UIType", string.Empty);
            if (string.IsNullOrEmpty(uiToolType)) {
                return null;
            } else {
                // Unlike the Load and Assign paths, a NamedToolRef whose ToolPath is null or not
                // found keeps the original instance and reads that instance's icon fields.
                if (uiToolType.Equals("NamedToolRef")) {
                    IECPropertyValue toolPathProp = instance.GetPropertyValue("NamedToolRef.ToolPath");
                    if (null != toolPathProp && !toolPathProp.IsNull) {
                        ECXDataTreeNode refNode = TemplateExtensionManager.ToolBoxDataTree.
                            FindNodeByPath(toolPathProp.StringValue, null);
                        if (null != refNode) {
                            instance = refNode.GetECInstanceByClassName(BaseUIExtender.BaseClassName);
                            if (null == instance) {
                                return null;
                            }
                        }
                    }
                }

                toolIcon = null;
                if (uiToolType.Equals("NamedTool") || 
                    uiToolType.Equals("NamedToolRef")) {

                    // A missing NamedToolType leaves toolIcon null, which leads to a null result
                    // below.
                    IECPropertyValue namedToolIconTypeProp = instance.GetPropertyValue("NamedTool.Icon.NamedToolType");
                    if (null != namedToolIconTypeProp && !namedToolIconTypeProp.IsNull) {
                        if (namedToolIconTypeProp.StringValue.Equals("RscIcon") || 
                            namedToolIconTypeProp.StringValue.Equals("ModRscIcon")) {
                            IECValueContainer rscIconStruct = instance.GetPropertyValue("NamedTool.Icon.RscIcon") as
                                IECValueContainer;
                            if (null != rscIconStruct) {
                                toolIcon = CreateIconFromResourceData(rscIconStruct, size);
                            } else {
                                return null;
                            }
                        } else {
                            IECPropertyValue bitMapTypeProp =
                                instance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapType");
                            if (null != bitMapTypeProp && !namedToolIconTypeProp.IsNull) {
                                string imageName = string.Empty;
                                int bitMapType = bitMapTypeProp.IntValue;
                                // SmallOneBitBitmap and IconType.FromName use the name as is, and
                                // LargeOneBitBitmap appends "_24x24". Any other BitMapType leaves
                                // imageName empty, so the method returns null.
                                switch (bitMapType) {
                                    case ((int) BMType.SmallOneBitBitmap):
                                    case ((int) IconType.FromName): {
                                            IECPropertyValue bitMapName = instance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapName");
                                            if( null != bitMapName && !bitMapName.IsNull) {
                                                imageName = bitMapName.StringValue;
                                            } else {
                                                imageName = "";
                                            }
                                            break;
                                        }
                                    case ((int) BMType.LargeOneBitBitmap): {
                                            IECPropertyValue bitMapName = instance.GetPropertyValue("NamedTool.Icon.BitMapIcon.BitMapName");
                                            if( null != bitMapName && !bitMapName.IsNull) {
                                                imageName = string.Format("{0}_24x24", bitMapName.StringValue);
                                            } else {
                                                imageName = string.Empty;
                                            }
                                            break;
                                        }
                                }
                                if (string.Empty == imageName) {
                                    return null;
                                }
                                toolIcon = CreateIconFromName(imageName, size);
                            } else {
                                return null;
                            }
                        }
                    }

                } else if (uiToolType.Equals("ToolSeparator")) {
                    toolIcon = CreateIconFromName(CustomizeIcons.TOOLSEPARATOR, size);
                
                } else if (uiToolType.Equals("TaskRef") || 
                    uiToolType.Equals("MainTaskRef")) {
                    toolIcon = CreateIconFromName(CustomizeIcons.TASKREF, size);
                
                } else if (uiToolType.Equals("ApplicationToolRef")) {
                    IECValueContainer rscIconStruct = instance.GetPropertyValue("ApplicationToolRef.RscIcon") as
                                IECValueContainer;
                    if (null != rscIconStruct) {
                        toolIcon = CreateIconFromResourceData(rscIconStruct, size);
                    } else {
                        return null;
                    }
                }
            }

            // An unrecognised UIType also arrives here with toolIcon null. Otherwise the Icon is
            // disposed after conversion, since GetIconImage returns a separate image.
            if (null == toolIcon) {
                return null;
            } else {
                Image image = GetIconImage(toolIcon);
                toolIcon.Dispose();

                return image;
            }
        }

        /// <summary>
        /// Builds an Icon from a resource struct using the same owner and ID rules as
        /// LoadIconFromResourceData. Returns null when neither IconID nor RscId gives an ID, and a
        /// null rscIconStruct throws at the first GetPropertyValue call. The returned Icon is not
        /// disposed here, so the caller owns it.
        /// </summary>
        public static Icon CreateIconFromResourceData(IECValueContainer rscIconStruct, Size toolIconSize) {

            IECPropertyValue iconOwnerProp;

            string owner = string.Empty;

            IECPropertyValue iconTypeProp = rscIconStruct.GetPropertyValue("IconType");
            IECPropertyValue iconIDProp = rscIconStruct.GetPropertyValue("IconID");

            IECPropertyValue ownerProp = rscIconStruct.GetPropertyValue("Owner");
            iconOwnerProp = rscIconStruct.GetPropertyValue("IconOwner");


            if (null != iconOwnerProp && !iconOwnerProp.IsNull && iconOwnerProp.StringValue.Length > 0) {
                owner = iconOwnerProp.StringValue;
            } else if (null != ownerProp && !ownerProp.IsNull && ownerProp.StringValue.Length > 0) {
                owner = ownerProp.StringValue;
            }

            IconType toolIconType;
            int toolIconID;

            // use new icon variable if it exists
            if (null != iconIDProp && !iconIDProp.IsNull && 0 != iconIDProp.IntValue &&
                null != iconTypeProp && !iconTypeProp.IsNull) {
                toolIconType = (IconType) (iconTypeProp.IntValue);
                toolIconID = iconIDProp.IntValue;
            } else {
                IECPropertyValue rscIDProp = rscIconStruct.GetPropertyValue("RscId");
                IECPropertyValue rscTypeProp = rscIconStruct.GetPropertyValue("RscType");
                if (null == rscIDProp || rscIDProp.IsNull) {
                    return null;
                }
                toolIconType = (IconType) (rscTypeProp.IntValue);
                toolIconID = rscIDProp.IntValue;
            }

            return new Icon(toolIconType, toolIconID, owner, IconStyle.Color, ref toolIconSize);
        }

        /// <summary>
        /// Builds a named Icon at the given size. The Icon is returned undisposed, for the caller
        /// to own.
        /// </summary>
        public static Icon CreateIconFromName(string name, Size toolIconSize) {
            return new Icon(name, IconType.FromName,
                    IconStyle.Color, unchecked((ColorIndex) (-1)),
                    ref toolIconSize);
        }

        /// <summary>
        /// Named-icon version of GetIconImage in which the caller chooses the icon style. It
        /// disposes both the MicroStation Icon and the intermediate System.Drawing.Icon before
        /// returning, and returns null when neither form exists.
        /// </summary>
        public static Image GetImageByNameAndSize(string name, Size size, IconStyle iconStyle) {

            Icon icon = new Icon(name, IconType.FromName, iconStyle,
                unchecked((ColorIndex) (-1)), ref size);

            System.Drawing.Icon mdlIcon;
            Image bmImage = null;
            if (null != icon) {
                mdlIcon = icon.GetIcon();
                if (null != mdlIcon) {
                    bmImage = mdlIcon.ToBitmap();
                    mdlIcon.Dispose();
                } else if (null != icon.GetBitmap()) {
                    bmImage = new Bitmap(icon.GetBitmap());
                }
                icon.Dispose();
            }
            return bmImage;
        }
        #endregion

        /// <summary>
        /// Indexes below 40, negative ones included, are passed to GetInputManagerKeyStroke.
        /// Indexes of 40 and above return null.
        /// </summary>
        public static Nullable<char> GetCustomMnemonics(int index) {

            if (index < 40) {
                return GetInputManagerKeyStroke(index);
            }

            return null;
        }
    }
}
