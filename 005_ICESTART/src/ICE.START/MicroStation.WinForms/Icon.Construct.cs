using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bentley.MicroStation.WinForms
{
    public partial class Icon
    {
        // MicroStation's icon loaders: each returns an icon handle (HICON) that mdlWindow_destroyIcon frees, or null
        // when MicroStation has no such icon. A width/height of 0 asks for the icon's own size. They forward to the host.
        private static unsafe void* mdlWindow_iconCreateById (int iconType, int iconId, sbyte* taskId, int iconStyle, int fgColorIndex, int bgColorIndex, int width, int height)
        {
            return Mdl.mdlWindow_iconCreateById (iconType, iconId, taskId, iconStyle, fgColorIndex, bgColorIndex, width, height);
        }

        private static unsafe void* mdlWindow_iconCreateByName (sbyte* iconName, int iconType, int iconStyle, int bgColorIndex, int width, int height)
        {
            return Mdl.mdlWindow_iconCreateByName (iconName, iconType, iconStyle, bgColorIndex, width, height);
        }

        private static unsafe void* mdlWindow_iconCreateFromDgnFile (sbyte* fileName, sbyte* iconName, int iconIndex, int sourceType, int width, int height)
        {
            return Mdl.mdlWindow_iconCreateFromDgnFile (fileName, iconName, iconIndex, sourceType, width, height);
        }

        /// <summary>
        /// Constructor that loads a Windows .ico file in the icon size nearest the desired size.
        /// </summary>
        /// <param name="icoFile">The .ico filename.</param>
        /// <param name="size">The desired size; on return the size of the icon loaded.</param>
        public Icon(string icoFile, ref System.Drawing.Size size)
        {
            this.Initialize();
            m_pIcon = new System.Drawing.Icon(icoFile, size);
            size = m_pIcon.Size;
        }

        /// <summary>
        /// Constructor that loads a named icon stored in a DGN file or DGN library.
        /// </summary>
        /// <param name="dgnFileName">The DGN file or library that holds the icon.</param>
        /// <param name="iconName">The icon name.</param>
        /// <param name="size">The desired size.</param>
        /// <param name="sourceType">Where the icon comes from.</param>
        /// <param name="iconIndex">The index of the icon in the file.</param>
        public Icon(string dgnFileName, string iconName, ref System.Drawing.Size size, IcoSourceType sourceType, short iconIndex)
        {
            this.Initialize();
            this.ConstructWithDgnFile(dgnFileName, iconName, iconIndex, sourceType, ref size);
        }

        /// <summary>
        /// Constructor that loads a named icon stored in a DGN file or DGN library.
        /// </summary>
        /// <param name="dgnFileName">The DGN file or library that holds the icon.</param>
        /// <param name="iconName">The icon name.</param>
        /// <param name="size">The desired size.</param>
        /// <param name="sourceType">Where the icon comes from.</param>
        public Icon(string dgnFileName, string iconName, ref System.Drawing.Size size, IcoSourceType sourceType)
        {
            this.Initialize();
            this.ConstructWithDgnFile(dgnFileName, iconName, -1, sourceType, ref size);
        }

        // keeps the handle for FreeResources and wraps it as a System.Drawing.Icon
        private void SetIconHandle(IntPtr hIcon)
        {
            if (IntPtr.Zero == hIcon)
                return;
            m_hIcon = hIcon;
            m_pIcon = System.Drawing.Icon.FromHandle(hIcon);
        }

        // keeps the handle for FreeResources, wraps it as the icon and copies the icon's image as the bitmap
        private void SetBitmapHandle(IntPtr hIcon)
        {
            if (IntPtr.Zero == hIcon)
                return;
            m_hIcon = hIcon;
            m_pIcon = System.Drawing.Icon.FromHandle(hIcon);
            m_pBitmap = m_pIcon.ToBitmap();
        }

        private unsafe void ConstructWithTypeAndId(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ColorIndex fgColorIndex, ColorIndex bgColorIndex)
        {
            IntPtr task = Marshal.StringToHGlobalAnsi(taskId ?? "");
            try
            {
                SetBitmapHandle(new IntPtr(mdlWindow_iconCreateById((int)iconType, iconId, (sbyte*)task, (int)iconStyle, (int)fgColorIndex, (int)bgColorIndex, 0, 0)));
            }
            finally
            {
                Marshal.FreeHGlobal(task);
            }
        }

        private unsafe void ConstructIconWithTypeIdAndSize(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ref System.Drawing.Size size)
        {
            IntPtr task = Marshal.StringToHGlobalAnsi(taskId ?? "");
            try
            {
                SetIconHandle(new IntPtr(mdlWindow_iconCreateById((int)iconType, iconId, (sbyte*)task, (int)iconStyle, (int)ColorIndex.Default, (int)ColorIndex.Default, size.Width, size.Height)));
            }
            finally
            {
                Marshal.FreeHGlobal(task);
            }
        }

        private unsafe void ConstructBitmapWithName(string iconName, IconStyle iconStyle, ColorIndex bgColorIndex)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(iconName);
            try
            {
                SetBitmapHandle(new IntPtr(mdlWindow_iconCreateByName((sbyte*)name, (int)IconType.Bitmap, (int)iconStyle, (int)bgColorIndex, 0, 0)));
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        private unsafe void ConstructIconWithName(string iconName, IconStyle iconStyle, ColorIndex bgColorIndex, ref System.Drawing.Size size)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(iconName);
            try
            {
                SetIconHandle(new IntPtr(mdlWindow_iconCreateByName((sbyte*)name, (int)IconType.WindowsIcon, (int)iconStyle, (int)bgColorIndex, size.Width, size.Height)));
                if (null == m_pIcon)
                {
                    // falls back to the icon's own size
                    SetIconHandle(new IntPtr(mdlWindow_iconCreateByName((sbyte*)name, (int)IconType.WindowsIcon, (int)iconStyle, (int)bgColorIndex, 0, 0)));
                }
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }
        }

        private void ConstructWithNameAndType(string iconName, IconType iconType, IconStyle iconStyle, ColorIndex bgColorIndex)
        {
            if (IconType.WindowsIcon != iconType)
            {
                ConstructBitmapWithName(iconName, iconStyle, bgColorIndex);
            }
            else
            {
                System.Drawing.Size ownSize = System.Drawing.Size.Empty;
                ConstructIconWithName(iconName, iconStyle, bgColorIndex, ref ownSize);
            }
        }

        private unsafe void ConstructWithDgnFile(string dgnFileName, string iconName, int iconIndex, IcoSourceType sourceType, ref System.Drawing.Size size)
        {
            IntPtr file = Marshal.StringToHGlobalAnsi(dgnFileName);
            IntPtr name = Marshal.StringToHGlobalAnsi(iconName);
            try
            {
                SetIconHandle(new IntPtr(mdlWindow_iconCreateFromDgnFile((sbyte*)file, (sbyte*)name, iconIndex, (int)sourceType, size.Width, size.Height)));
            }
            finally
            {
                Marshal.FreeHGlobal(name);
                Marshal.FreeHGlobal(file);
            }
        }
    }

    public partial class IconHelper
    {
        // Stores RGBA images (each width x height x 4 bytes, one after the other) as one DGN icon of the file;
        // returns the icon's index, or 32768 when the import fails.
        private static unsafe int mdlWindow_iconImportToDgnFile (void* dgnFilePtr, sbyte* name, byte* rgbaImages, int* sizes, int imageCount)
        {
            return Mdl.mdlWindow_iconImportToDgnFile (dgnFilePtr, name, rgbaImages, sizes, imageCount);
        }

        /// <summary>
        /// Imports derived bitmap images (one per size) as one MicroStation DGN Icon.
        /// </summary>
        /// <param name="name">The MicroStation DGN Icon name</param>
        /// <param name="images">The input images.</param>
        /// <param name="dgnFilePtr">The handle of the MicroStation DGN file.</param>
        /// <returns>
        /// The index of the imported MicroStation DGN Icon.  Returns 32768 when the import operation fails.
        /// </returns>
        public static unsafe int ImportImagesAsDgnIcon(string name, List<System.Drawing.Image> images, System.IntPtr dgnFilePtr)
        {
            List<Bitmap> bitmaps = new List<Bitmap>(images.Count);
            int byteCount = 0;
            foreach (System.Drawing.Image image in images)
            {
                Bitmap bitmap = CreateIconCompatibleBitmap(new Bitmap(image));
                bitmaps.Add(bitmap);
                byteCount += bitmap.Width * bitmap.Height * 4;
            }

            byte[] rgba = new byte[byteCount];
            int[] sizes = new int[bitmaps.Count];
            IntPtr iconName = Marshal.StringToHGlobalAnsi(name);
            try
            {
                fixed (byte* buffer = rgba)
                fixed (int* sizeBuffer = sizes)
                {
                    int offset = 0;
                    for (int i = 0; i < bitmaps.Count; ++i)
                    {
                        LoadRGBAIconImagerBuffer(buffer + offset, bitmaps[i]);
                        sizes[i] = bitmaps[i].Width;
                        offset += bitmaps[i].Width * bitmaps[i].Height * 4;
                    }
                    return mdlWindow_iconImportToDgnFile(dgnFilePtr.ToPointer(), (sbyte*)iconName, buffer, sizeBuffer, bitmaps.Count);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(iconName);
                foreach (Bitmap bitmap in bitmaps)
                    bitmap.Dispose();
            }
        }
    }
}
