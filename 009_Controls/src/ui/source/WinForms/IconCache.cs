///*--------------------------------------------------------------------------------------+
//|
//|     $Source: ui/source/WinForms/IconCache.cs $
//|
//+--------------------------------------------------------------------------------------*/
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
     /// <summary>
     /// IconCache Contains an arraylist of IconImageList, way to Add Remove and migrate them.
    /// </summary>
    public class IconCache
    {
        #region Class IconImageList

        /// <summary>
        /// IconImageList Contains ImageList, way to Add Remove and migrate Icons... Also it contains HashTable to hold icon names.
        /// </summary>
        public class IconImageList
        {
            /// <summary>
            /// get name.
            /// </summary
            public string     Name        { get { return m_name; } }

            /// <summary>
            /// get Image List.
            /// </summary
            public ImageList  ImageList   { get { return m_imageList; } }

            /// <summary>
            /// This is -1 until one of the SetDefault... methods succeeds. Lookups return it when
            /// no image could be loaded.
            /// </summary>
            private int     m_defaultImageIndex;
            private string  m_name;
            private ImageList m_imageList;
            /// <summary>
            /// Maps each lookup key to the image's index in m_imageList. Removing a key leaves the
            /// image in place, so the indices of other images never shift.
            /// </summary>
            private Hashtable m_imageNameHash;

            #region Constructor

            /// <summary>
            /// Constructor.
            ///</summary>
            public IconImageList (string name, int bitmapWidth, int bitmapHeight)
            {
                // Names are stored in lowercase invariant form because IconCache lowers the query
                // the same way before comparing, so lookups ignore case ("Tools" is stored as
                // "tools").
                m_name = name.ToLower (CultureInfo.InvariantCulture);
                m_imageList = new ImageList();
                m_imageNameHash = new Hashtable();
                m_defaultImageIndex = -1;
                m_imageList.ColorDepth = ColorDepth.Depth32Bit;

                // If width or height is not positive, the ImageList keeps its own ImageSize.
                if (bitmapWidth > 0 && bitmapHeight > 0)
                    m_imageList.ImageSize = new Size (bitmapWidth, bitmapHeight);
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Retrives image index from a given name, size and style, Name it contains form of id_type_owner (ex. 4_105_USTN ).
            /// </summary>
            public int GetImageIndexByNameAndSize (string name, Size size, IconStyle iconStyle)
            {
                string tempName;

                // Starting from the list default means any path that loads nothing returns the
                // default index instead of a new one.
                int defaultIndex = m_defaultImageIndex;

                tempName = name;

                // The suffix gives each styled variant its own cache entry, so "4_105_USTN" in
                // Disabled style is keyed "4_105_USTN_Disabled". Other styles use the bare name,
                // which they share with the two-argument overload. The unsuffixed name and the
                // style are what get passed to Icon.
                switch (iconStyle)
                {
                    case IconStyle.LightGrey:
                        tempName = name + "_LightGrey";
                        break;

                    case IconStyle.DarkGrey:
                        tempName = name + "_DarkGrey";
                        break;

                    case IconStyle.Disabled:
                        tempName = name + "_Disabled";
                        break;
                }

                // On a cache hit the stored index is returned without touching Icon. On a miss the
                // icon is loaded and appended.
                if (false == m_imageNameHash.Contains (tempName))
                {
                    Icon icon = new Icon (
                        name,
                        IconType.WindowsIcon,
                        iconStyle,
                        ColorIndex.None,
                        ref size);

                    if (icon != null)
                    {
                        System.Drawing.Icon msIcon = icon.GetIcon();

                        if (msIcon != null)
                        {
                            // Images.Add appends, so the new image's index equals the count before
                            // the add.
                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (size.Width, size.Height);

                            // The key is written only after Add succeeds. A failed add caches
                            // nothing, and the next call for the same name tries again.
                            try
                            {
                                m_imageList.Images.Add (msIcon.ToBitmap());
                                msIcon.Dispose();
                                m_imageNameHash[tempName] = defaultIndex;
                            }
                            catch
                            {
                                msIcon.Dispose();
                                icon.Dispose();
                                // On failure this returns 0, the first image's index, and not the
                                // default index.
                                return 0;
                            }
                        }

                        // This runs on every path except the catch, which disposes both objects
                        // itself.
                        icon.Dispose();
                    }
                }
                else
                    defaultIndex = (int)m_imageNameHash[tempName];

                return defaultIndex;
            }

            /// <summary>
            /// Retrives image index from a given name and size, Name it contains form of id_type_owner (ex. 4_105_USTN ).
            /// </summary>
            public int GetImageIndexByNameAndSize (string name, Size size)
            {
                int defaultIndex = m_defaultImageIndex;

                // The key is the bare name, the same one the styled overload uses for
                // IconStyle.Normal, so both overloads read and write the same entry.
                if (false == m_imageNameHash.Contains (name))
                {
                    Icon icon = new Icon (name, IconType.WindowsIcon, IconStyle.Normal, ColorIndex.None, ref size);

                    if (icon != null)
                    {
                        System.Drawing.Icon msIcon = icon.GetIcon ();

                        // An icon with zero width or height is not added and not cached. The
                        // default index is returned and the next call retries the load.
                        if ((null != msIcon) && (msIcon.Height != 0) && (msIcon.Width != 0))
                        {
                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (size.Width, size.Height);

                            try
                            {
                                m_imageList.Images.Add (msIcon.ToBitmap());
                                msIcon.Dispose();
                                m_imageNameHash[name] = defaultIndex;
                            }
                            catch
                            {
                                msIcon.Dispose();
                                icon.Dispose();
                                return 0;
                            }
                        }

                        icon.Dispose();
                    }
                }
                else
                    defaultIndex = (int)m_imageNameHash[name];

                return defaultIndex;
            }

            /// <summary>
            /// Retrives image index from a given name, Name it contains form of id_type_owner (ex. 4_105_USTN ).
            /// </summary>
            public int GetImageIndexByName (string name)
            {
                int defaultIndex = m_defaultImageIndex;

                // A Windows icon is tried first. The bitmap path below runs only when GetIcon
                // gives null.
                if (false == m_imageNameHash.Contains (name))
                {
                    Icon icon = new Icon (name, IconStyle.Normal, ColorIndex.None);

                    if (icon != null)
                    {
                        System.Drawing.Icon msIcon = icon.GetIcon ();

                        if (null != msIcon)
                        {
                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (msIcon.Width, msIcon.Height);

                            try
                            {
                                m_imageList.Images.Add (msIcon.ToBitmap());
                                msIcon.Dispose();
                                m_imageNameHash[name] = defaultIndex;
                                icon.Dispose();
                                // Returning here keeps a successfully added icon from also being
                                // added through the bitmap path.
                                return defaultIndex;
                            }
                            catch
                            {
                                msIcon.Dispose();
                                icon.Dispose();
                                return 0;
                            }
                        }

                        if (null != icon.GetBitmap())
                        {
                            // The bitmap is copied into a new Bitmap, and the copy is what goes
                            // into the ImageList.
                            Bitmap bitmap = new Bitmap (icon.GetBitmap());

                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (bitmap.Width, bitmap.Height);

                            m_imageNameHash[name] = defaultIndex;
                            // The top-left pixel's color becomes the transparent mask color for
                            // this image.
                            m_imageList.Images.Add (bitmap, bitmap.GetPixel (0, 0));
                        }

                        icon.Dispose();
                    }
                }
                else
                    defaultIndex = (int)m_imageNameHash[name];

                return defaultIndex;
            }

            /// <summary>
            /// Retrieves image index from a given id and owner with in the specified size.
            /// </summary>
            public int GetImageIndexByIdOwnerAndSize (int id, int iconType, string owner, Size size)
            {
                int defaultIndex = m_defaultImageIndex;
                string name;

                // With no owner the key is "USTN-<id>", otherwise "<owner>-<id>", e.g. id 12 with
                // owner "Foo" gives "Foo-12". Owner case is kept. Size is not part of the key, so
                // an entry cached at one size is returned for any later size. With an owner, the
                // key matches the one GetImageIndexByIdAndOwner builds, so both methods share that
                // entry.
                if (null == owner)
                    name = String.Format ("USTN-{0}", id.ToString().ToLower (CultureInfo.InvariantCulture));
                else
                    name = String.Format ("{0}-{1}", owner, id.ToString().ToLower (CultureInfo.InvariantCulture));

                if (false == m_imageNameHash.Contains (name))
                {
                    Icon icon = new Icon ((IconType)iconType, id, owner, IconStyle.Normal, ref size);

                    if (icon != null)
                    {
                        System.Drawing.Icon msIcon = icon.GetIcon ();

                        if (null != msIcon)
                        {
                            // A zero-sized icon is not cached and the default index is returned,
                            // so a later call retries.
                            if (msIcon.Height == 0 || msIcon.Width == 0)
                            {
                                msIcon.Dispose ();
                                icon.Dispose ();
                                return m_defaultImageIndex;
                            }

                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (size.Width, size.Height);

                            try
                            {
                                m_imageList.Images.Add (msIcon.ToBitmap());
                                msIcon.Dispose();
                                m_imageNameHash[name] = defaultIndex;
                                icon.Dispose();
                                return defaultIndex;
                            }
                            catch
                            {
                                msIcon.Dispose();
                                icon.Dispose();
                                // Unlike the name-based lookups, which return 0 when the add
                                // fails, this one returns the default index.
                                return m_defaultImageIndex;
                            }
                        }

                        if (null != icon.GetBitmap())
                        {
                            Bitmap bitmap = new Bitmap (icon.GetBitmap());

                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (size.Width, size.Height);

                            m_imageNameHash[name] = defaultIndex;
                            m_imageList.Images.Add (bitmap, bitmap.GetPixel (0, 0));
                        }

                        icon.Dispose();
                    }
                }
                else
                    defaultIndex = (int)m_imageNameHash[name];

                return defaultIndex;
            }

            /// <summary>
            /// Retrieves image index from a given id and owner.
            /// </summary>
            public int GetImageIndexByIdAndOwner (int id, int iconType, string owner)
            {
                int defaultIndex = m_defaultImageIndex;
                string name;

                // With no owner the key is "<id>-ustation" (id 7 gives "7-ustation"). This differs
                // from the "USTN-<id>" key in GetImageIndexByIdOwnerAndSize, so those two methods
                // never share a null-owner entry.
                if (null == owner)
                    name = String.Format ("{0}-ustation", id.ToString().ToLower (CultureInfo.InvariantCulture));
                else
                    name = String.Format ("{0}-{1}", owner, id.ToString().ToLower (CultureInfo.InvariantCulture));

                if (false == m_imageNameHash.Contains (name))
                {
                    Icon icon = new Icon ((IconType)iconType, id, owner, IconStyle.Normal);

                    if (icon != null)
                    {
                        // This lookup uses only the bitmap form. It never asks Icon for a Windows
                        // icon.
                        if (null != icon.GetBitmap())
                        {
                            Bitmap bitmap = new Bitmap (icon.GetBitmap());

                            defaultIndex = m_imageList.Images.Count;

                            // only for first time
                            if (defaultIndex == 0 && m_imageList.ImageSize.IsEmpty == true)
                                m_imageList.ImageSize = new Size (bitmap.Width, bitmap.Height);

                            m_imageNameHash[name] = defaultIndex;
                            m_imageList.Images.Add (bitmap, bitmap.GetPixel (0, 0));
                        }

                        icon.Dispose();
                    }
                }
                else
                    defaultIndex = (int)m_imageNameHash[name];

                return defaultIndex;
            }

            /// <summary>
            /// Sets default image index from a given name.
            /// </summary>
            public int SetDefaultImageIndexByName (string name)
            {
                // If the load fails, GetImageIndexByName returns the current default, so the
                // default stays as it was. If the add throws, it returns 0 and the default becomes
                // 0.
                m_defaultImageIndex = GetImageIndexByName (name);
                return m_defaultImageIndex;
            }

            /// <summary>
            /// Sets default image index from a given name and Size.
            /// </summary>
            public int SetDefaultImageIndexByNameAndSize (string name, Size size)
            {
                m_defaultImageIndex = GetImageIndexByNameAndSize (name, size);
                return m_defaultImageIndex;
            }

            /// <summary>
            /// Sets default image index from a given id and owner.
            /// </summary>
            public int SetDefaultImageIndexByIdAndOwner (int id, int iconType, string owner)
            {
                m_defaultImageIndex = GetImageIndexByIdAndOwner (id, iconType, owner);
                return m_defaultImageIndex;
            }

            /// <summary>
            /// Remove a given name
            ///</summary>
            public void RemoveImageByName (string iconName)
            {
                if (false == m_imageNameHash.Contains (iconName))
                    return;

                // Only the name mapping goes away. The image stays in the ImageList at its index,
                // and a later lookup of the same name appends a fresh copy at a new index.
                m_imageNameHash.Remove (iconName);
            }

            #endregion
        }

        #endregion

        #region Private variables

        /// <summary>
        /// Holds IconImageList entries. Duplicate names are allowed, and name lookups return the
        /// first match.
        /// </summary>
        private ArrayList m_IconImageListSet;

        #endregion

        #region Constructor

        ///<summary>
        /// Constructor
        ///</summary>
        public IconCache()
        {
            m_IconImageListSet = new ArrayList();
        }
        #endregion

        #region Public Methods

        ///<summary>
        /// Clears the cache.
        ///</summary>
        public void Clear()
        {
            // Only the wrappers are dropped. ImageLists already handed out keep their images but
            // no longer match any lookup by reference.
            if (null != m_IconImageListSet)
                m_IconImageListSet.Clear();
        }

        /// <summary>
        /// Adds  Icon Image List set to the Cache list
        /// </summary>
        /// <param name="listName">Icon Image List Name.</param>
        /// <param name="xSize">Icon Image List default size.</param>
        /// <param name="ySize">Icon Image List default size.</param>
        ///
        public void AddIconImageList (string listName, int xSize, int ySize)
        {
            // There is no check for an existing name. A second list with the same name can never
            // be found by name, only by its ImageList reference.
            m_IconImageListSet.Add (new IconImageList (listName, xSize, ySize));
        }

        /// <summary>
        /// Gets Image List from Cache list
        /// </summary>
        /// <param name="iconCacheName">Icon Cache Name.</param>
        /// <returns>Image list.</returns>
        ///
        public ImageList GetImageListByName(string iconCacheName)
        {
            if (iconCacheName == null || iconCacheName.Length <= 0)
                return null;

            IconImageList iconImageList;

            foreach (IconImageList iconImage in m_IconImageListSet)
            {
                iconImageList = iconImage;

                // The query is lowered the same way as the stored name, so "Tools" and "TOOLS"
                // both find "tools". Null or empty returns null.
                if (0 == string.CompareOrdinal (iconImageList.Name, iconCacheName.ToLower (CultureInfo.InvariantCulture)))
                    return iconImageList.ImageList;
            }

            return null;
        }

        /// <summary>
        /// Get Icon Image List from cache list based on Icon Name.
        /// </summary>
        /// <param name="iconCacheName">Icon Cache Name.</param>
        /// <returns>Auxiliary class for the Cache list.</returns>
        ///
        private IconImageList GetIconImageList(string iconCacheName)
        {
            if (iconCacheName == null || iconCacheName.Length <= 0)
                return null;

            IconImageList retImageList = null;

            foreach (IconImageList iconImage in m_IconImageListSet)
            {
                IconImageList iconImageList = iconImage;

                if (0 == string.CompareOrdinal (iconImageList.Name, iconCacheName.ToLower (CultureInfo.InvariantCulture)))
                {
                    retImageList = iconImageList;
                    break;
                }
            }

            return retImageList;
        }

        /// <summary>
        /// Get Icon Image List from cache list based on Image List.
        /// </summary>
        /// <param name="iconCacheName">Image List.</param>
        /// <returns>Auxiliary class for the Cache list.</returns>
        ///
        private IconImageList GetIconImageList(ImageList imageList)
        {
            if (imageList == null)
                return null;

            IconImageList retImageList = null;

            foreach (IconImageList iconImage in m_IconImageListSet)
            {
                IconImageList iconImageList = iconImage;

                // This is a reference comparison. Only the exact ImageList instance owned by an
                // entry matches, never a copy or another list with the same images.
                if (imageList == iconImageList.ImageList)
                {
                    retImageList = iconImageList;
                    break;
                }
            }

            return retImageList;
        }

        /// <summary>
        /// Remove IconImageList from the Cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="imageList">Image list</param>
        /// <returns>None</returns>
        ///
        public void RemoveImageByName (string iconName, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList (imageList);

            if (iconImageList == null)
                return;

            iconImageList.RemoveImageByName (iconName);
        }

        /// <summary>
        /// Remove IconImageList from the Cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="imageList">Image list name</param>
        /// <returns>None</returns>
        ///
        public void RemoveImageByName (string iconName, string listName)
        {
            IconImageList iconImageList = GetIconImageList (listName);

            if (iconImageList == null)
                return;

            iconImageList.RemoveImageByName (iconName);
        }

        /// <summary>
        /// Get Image Index from the name from the given cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="listName">String name.</param>
        /// <returns> Index of a given icon name.</returns>
        ///
        public int GetImageIndexByName(string iconName, string listName)
        {
            IconImageList iconImageList = GetIconImageList (listName);

            // Returns -1 when no list has that name, even if the list's own default index would be
            // something else.
            if (iconImageList == null )
                return -1;

            return iconImageList.GetImageIndexByName (iconName);
        }

        /// <summary>
        /// Get Image Index index by name from the given cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns> Index of a given icon name.</returns>
        ///
        public int GetImageIndexByName(string iconName, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList(imageList);

            if (iconImageList == null)
                return -1;

            return iconImageList.GetImageIndexByName(iconName);
        }

        /// <summary>
        /// Get Image index by name and size from the given cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="size">Size of the icon.</param>
        /// <param name="listName">Image List name.</param>
        /// <returns>Index of the given icon.</returns>
        ///
        public int GetImageIndexByNameAndSize(string iconName, Size size, string listName)
        {
            IconImageList iconImageList = GetIconImageList(listName);

            if (iconImageList == null )
                return -1;

            return iconImageList.GetImageIndexByNameAndSize (iconName, size);
        }

        /// <summary>
        /// Get Image index by name and size from the given cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="size">Size of the icon.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of the given icon.</returns>
        ///
        public int GetImageIndexByNameAndSize(string iconName, Size size, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList(imageList);

            if (iconImageList == null)
                return -1;

            return iconImageList.GetImageIndexByNameAndSize(iconName, size);
        }

        /// <summary>
        /// Get Image index by name and size from the given cache list.
        /// </summary>
        /// <param name="iconName">Icon Name.</param>
        /// <param name="size">Size of the icon.</param>
        /// <param name="iconStyle">Icon Style.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of the given icon.</returns>
        ///
        public int GetImageIndexByNameAndSize(string iconName, Size size, IconStyle iconStyle, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList(imageList);

            if (iconImageList == null)
                return -1;

            return iconImageList.GetImageIndexByNameAndSize(iconName, size, iconStyle);
        }

        /// <summary>
        /// Get Image Index index by id and owner from the given cache list.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="listName">String name.</param>
        /// <returns>Index of a given icon name.</returns>
        ///
        public int GetImageIndexByIdAndOwner(int id, int iconType, string owner, string listName)
        {
            IconImageList iconImageList;
            int retIndex = -1;

            iconImageList = GetIconImageList(listName);

            if (iconImageList != null)
                retIndex = iconImageList.GetImageIndexByIdAndOwner(id, iconType, owner);

            return retIndex;
        }

        /// <summary>
        /// Get Image Index index by id and owner and size from the given cache list.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of a given icon name.</returns>
        ///
        public int GetImageIndexByIdAndOwner(int id, int iconType, string owner, ImageList imageList)
        {
            IconImageList iconImageList;
            int retIndex = -1;

            iconImageList = GetIconImageList(imageList);

            if (null != iconImageList)
                retIndex = iconImageList.GetImageIndexByIdAndOwner(id, iconType, owner);

            return retIndex;
        }

        /// <summary>
        /// Get Image index by id and owner and size from the given cache list.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="size">Owner.</param>
        /// <param name="listName">String name.</param>
        /// <returns>Index of a given icon name.</returns>
        ///
        public int GetImageIndexByIdOwnerAndSize(int id, int iconType, string owner, Size size, string listName)
        {
            IconImageList iconImageList;
            int retIndex = -1;

            iconImageList = GetIconImageList(listName);

            if (null != iconImageList)
                retIndex = iconImageList.GetImageIndexByIdOwnerAndSize(id, iconType, owner, size);

            return retIndex;
        }

        /// <summary>
        /// Get Image index by id and owner and size from the given cache list.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="size">Owner.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of a given icon name.</returns>
        ///
        public int GetImageIndexByIdOwnerAndSize(int id, int iconType, string owner, Size size, ImageList imageList)
        {
            IconImageList iconImageList;
            int  retIndex = -1;

            iconImageList = GetIconImageList(imageList);

            if (null != iconImageList)
                retIndex = iconImageList.GetImageIndexByIdOwnerAndSize(id, iconType, owner, size);

            return retIndex;
        }

        /// <summary>
        /// Sets default index by name from the given cache list.
        /// </summary>
        /// <param name="iconName">icon name.</param>
        /// <param name="listName">Image List name.</param>
        /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByName(string iconName, string listName)
        {
            IconImageList iconImageList = GetIconImageList(listName);

            if (iconImageList == null)
                return -1;

            return iconImageList.SetDefaultImageIndexByName (iconName);
        }

        /// <summary>
        /// set Default Image Index by Name
        /// </summary>
        /// <param name="iconName">icon name.</param>
        /// <param name="imageList">Image List.</param>
            /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByName(string iconName, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList(imageList);

            if (iconImageList == null)
                return -1;

            return iconImageList.SetDefaultImageIndexByName (iconName);
        }

        ///<summary>
        /// Sets default by name and size.
        ///</summary>
        /// <param name="iconName">icon name.</param>
        /// <param name="size">Icon size.</param>
        /// <param name="listName">Image List name.</param>
        /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByNameAndSize(string iconName, Size size, string listName)
        {
            IconImageList iconImageList = GetIconImageList(listName);

            if (iconImageList == null )
                return -1;

            return iconImageList.SetDefaultImageIndexByNameAndSize (iconName, size);
        }

        ///<summary>
        /// Sets default by name and size.
        ///</summary>
        /// <param name="iconName">icon name.</param>
        /// <param name="size">Icon size.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByNameAndSize(string iconName, Size size, ImageList imageList)
        {
            IconImageList iconImageList = GetIconImageList(imageList);

            if (iconImageList == null)
                return -1;

            return iconImageList.SetDefaultImageIndexByNameAndSize(iconName, size);
        }

        /// <summary>
        /// SetDefaultImageIndexByIdAndOwner.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="listName">Image List name.</param>
        /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByIdAndOwner(int id, int iconType, string owner, string listName)
        {
            IconImageList iconImageList;
            int retIndex = -1;

            iconImageList = GetIconImageList(listName);

            if (iconImageList !=  null )
                retIndex = iconImageList.SetDefaultImageIndexByIdAndOwner(id, iconType, owner);

            return retIndex;
        }

        /// <summary>
        /// Set Default Image Index By Id And Owner.
        /// </summary>
        /// <param name="id">id.</param>
        /// <param name="iconType">IconType.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="imageList">Image List.</param>
        /// <returns>Index of the image list.</returns>
        ///
        public int SetDefaultImageIndexByIdAndOwner(int id, int iconType, string owner, ImageList imageList)
        {
            IconImageList iconImageList;
            int retIndex = -1;

            iconImageList = GetIconImageList(imageList);

            if (iconImageList != null)
                retIndex = iconImageList.SetDefaultImageIndexByIdAndOwner(id, iconType, owner);

            return retIndex;
        }

        #endregion
    }
}
