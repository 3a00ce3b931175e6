using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.InteropServices;

namespace Bentley.MicroStation.WinForms
{
    /// <summary>
    /// This is a collection of utility functions for using the Interop assembly.
    /// </summary>
    public class Utils
    {
        // Debug method for formatted strings.
        static int toolSubsystem_printf ([In] string Format)
        {
            // Everything the trace methods print goes through this one call. The caller must
            // supply the trailing newline.
            return Mdl.toolSubsystem_printf (Format);
        }

        // counter used for tracing
        private static int s_traceNumber;

        // MicroStation Application objects
        private static Bentley.Interop.MicroStationDGN.Application s_pApp;
        /// <summary>
        /// Filled lazily from ComApp on first use.
        /// </summary>
        private static MdlLibrary s_pMdlLib;

        /// <summary>
        /// Gets the MicroStation MDL Library
        /// </summary>
        public static MdlLibrary MdlLib
        {
            get
            {
                // This is fetched once and cached. If the fetch yields null, it is tried again on
                // the next read.
                if (null == s_pMdlLib)
                {
                    s_pMdlLib = ComApp.MdlLib;
                }
                return s_pMdlLib;
            }
        }

        /// <summary>Gets the Automation Library object for MicroStation.</summary>
        /// <returns>A <see cref="Bentley.Interop.MicroStationDGN.Application"/> object.</returns>
        public static Bentley.Interop.MicroStationDGN.Application ComApp
        {
            get
            {
                // This is cached after the first non-null result. MdlLib depends on this value
                // being available.
                if (null == s_pApp)
                {
                    s_pApp = Bentley.MicroStation.InteropServices.Utilities.ComApp;
                }
                return s_pApp;
            }
        }

        /// <summary>
        /// Pass any Control in the parent-child hierarchy, and this will 
        /// return its MS window Peer window ID.  This hwnd can be passed to MS API functions.
        /// </summary>
        public static IntPtr GetMicroStationPeerOfForm (Control control)
        {
            // A null control returns IntPtr.Zero at once.
            if (null != control)
            {
                Adapter adapter;
                do
                {
                    // An Adapter whose MSWindowPtr is zero is skipped, and the search carries on
                    // up the parent chain.
                    adapter = control as Adapter;
                    if (null != adapter && IntPtr.Zero != adapter.MSWindowPtr)
                    {
                        return adapter.MSWindowPtr;
                    }
                    // Reaching the top-level control without finding a match ends the loop, and
                    // IntPtr.Zero is returned.
                    control = control.Parent;
                }
                while (null != control);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Gets the current trace number.  Trace numbers are unique for
        /// the process and are used with the TraceString() method.
        /// </summary>
        /// <value>Integer trace number.</value>
        public static int TraceNumber
        {
            get
            {
                // This is the number the next trace will use, not the last one printed.
                return s_traceNumber;
            }
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="s2">The next string to output.</param>
        /// <param name="s3">The next string to output.</param>
        /// <param name="s4">The next string to output.</param>
        /// <param name="s5">The next string to output.</param>
        /// <param name="s6">The next string to output.</param>
        /// <param name="caller">This parameter is optional.  If it is not null, then the method 
        /// retrieves the get Peer form name for the caller object.</param>
        public static void TraceString(Object caller, string s1, string s2, string s3, string s4, string s5, string s6)
        {
            // The parts are joined with single spaces. Null parts become empty strings, so ("a",
            // null, "c") prints "a  c".
            TraceString(caller, String.Concat(s1," ", s2, " ", s3, " ", s4, " ", s5, " ", s6));
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="s2">The next string to output.</param>
        /// <param name="s3">The next string to output.</param>
        /// <param name="s4">The next string to output.</param>
        /// <param name="s5">The next string to output.</param>
        /// <param name="caller">An optional caller.  If specified, the method looks for any Control or subclass to inject
        /// the caller's name when building the string.</param>
        public static void TraceString(Object caller, string s1, string s2, string s3, string s4, string s5)
        {
            TraceString(caller, String.Concat(s1, " ", s2, " ", s3, " ", s4, " ", s5));
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="s2">The next string to output.</param>
        /// <param name="s3">The next string to output.</param>
        /// <param name="s4">The next string to output.</param>
        /// <param name="caller">An optional caller.  If specified, the method looks for any Control or subclass to inject
        /// the caller's name when building the string.</param>
        public static void TraceString(Object caller, string s1, string s2, string s3, string s4)
        {
            TraceString(caller, String.Concat(s1, " ", s2, " ", s3, " ", s4));
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="s2">The next string to output.</param>
        /// <param name="s3">The next string to output.</param>
        /// <param name="caller">An optional caller.  If specified, the method looks for any Control or subclass to inject
        /// the caller's name when building the string.</param>
        public static void TraceString(Object caller, string s1, string s2, string s3)
        {
            TraceString(caller, String.Concat(s1, " ", s2, " ", s3));
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="s2">The next string to output.</param>
        /// <param name="caller">An optional caller.  If specified, the method looks for any Control or subclass to inject
        /// the caller's name when building the string.</param>
        public static void TraceString(Object caller, string s1, string s2)
        {
            TraceString(caller, String.Concat(s1, " ", s2));
        }

        /// <summary>
        /// Call the TraceString() method to make simple debug output without having to 
        /// explicitly clean all the arguments and set reflective names.
        /// </summary>
        /// <param name="s1">The next string to output.</param>
        /// <param name="caller">An optional caller.  If specified, the method looks for any Control or subclass to inject
        /// the caller's name when building the string.</param>
        public static void TraceString(Object caller, string s1)
        {
            string traceString;
            // This is a post-increment, so the first trace is numbered 0 and the counter then
            // moves to 1.
            int i = s_traceNumber++;
            traceString = i.ToString();
            // A null caller adds nothing. A Control adds its Name, and any other object adds its
            // ToString(). For example, trace 3 from a control named "panel" prints "3 panel text".
            if (null != caller)
            {
                Control wfControl = caller as Control;
                if (null != wfControl)
                {
                    traceString = String.Concat(traceString, " ", wfControl.Name);
                }
                else
                {
                    traceString = String.Concat(traceString, " ", caller.ToString() );
                }
            }
            // The newline is appended here, so each trace ends up on its own line.
            traceString = String.Concat(traceString," ", s1, "\n");
            toolSubsystem_printf (traceString);
        }

        /// <summary>
        /// Simple method that outputs the results of a Boolean return value from a function call.
        /// This function fixes the spacing and prefix of the line, so that you can visually scan
        /// the output looking for any false return calls.
        /// </summary>
        /// <param name="val">The boolean value from the earlier function call.</param>
        public static void TraceResult (bool val)
        {
            // The fixed five-space prefix lines results up in the output, so false values are easy
            // to spot.
            toolSubsystem_printf("     result is " + val.ToString() + "\n");
        }

        public Utils() {}
    }



    /// <summary>
    /// Class containing helper methods for various image manipulation.
    /// </summary>
    public partial class IconHelper
    {
        /// <summary>
        /// Imports a derived bitmap image as a MicroStation DGN Icon which then can be used with AccuDrawShortcuts.
        /// </summary>
        /// <param name="name">The MicroStation DGN Icon name</param>
        /// <param name="image">The input image.</param>
        /// <param name="dgnFilePtr">The handle of the MicroStation DGN file.</param>
        /// <returns>
        /// The index of the imported MicroStation DGN Icon.  Returns 32768 when the import operation fails.
        /// </returns>
        /// <remarks>
        /// static method
        /// </remarks>
        public static int ImportImageAsDgnIcon(string name, System.Drawing.Image image, System.IntPtr dgnFilePtr)
        {
            // A null image is not an error here. It returns the failure index 32768 instead of
            // throwing.
            if (null == image)
            {
                return 32768; // 0x8000 = The ustation.dll database does not accept the Icon index 32768
            }

            // A single image is wrapped in a one-element list so that it takes the multi-image
            // import path.
            List<System.Drawing.Image> images = new List<System.Drawing.Image>(1);
            images.Add(image);
            return ImportImagesAsDgnIcon(name, images, dgnFilePtr);
        }

        #region Unsafe Methods

        /// <summary>
        /// Unsafe method. Acquires the image data of the bitmap.
        /// </summary>
        /// <param name="imageBuffer">The unsafe 'image buffer' where we can store the image data</param>
        /// <param name="iconBitMap">The bitmap.</param>
        private static unsafe void LoadRGBAIconImagerBuffer (byte* imageBuffer, System.Drawing.Bitmap iconBitMap)
        {
            // The buffer must hold at least Width * Height * 4 bytes, because nothing
            // bounds-checks it. A 32x32 bitmap needs 4096 bytes.
            int cnt = 0;
            for (int y = 0; y < iconBitMap.Height; ++y)
            {
                for (int x = 0; x < iconBitMap.Width; ++x)
                {
                    // Pixels are written row by row from the top, four bytes each, in R, G, B, A
                    // order.
                    Color pixelColor = iconBitMap.GetPixel(x, y);
                    imageBuffer[cnt++] = pixelColor.R;
                    imageBuffer[cnt++] = pixelColor.G;
                    imageBuffer[cnt++] = pixelColor.B;
                    imageBuffer[cnt++] = pixelColor.A;
                }
            }
        }
        #endregion

        /// <summary>
        /// Resizes the image so that it is compatible as a MicroStation DGN icon (supports only the following sizes: 32, 24, 16).
        /// </summary>
        /// <param name="image">The bitmap.</param>
        /// <returns>The newly resized bitmap if the original was not supported by the DGN icon format.</returns>
        private static System.Drawing.Bitmap CreateIconCompatibleBitmap(System.Drawing.Bitmap image)
        {
            // The size is chosen from the width only: 32 or more gives 32, 24 to 31 gives 24, and
            // 1 to 23 gives 16. A width of 0 keeps 32.
            int desiredSize = 32;

            // check width first
            if (image.Width >= 32)
                desiredSize = 32;
            else if (image.Width >= 24)
                desiredSize = 24;
            else if (image.Width > 0)
                desiredSize = 16;

            // Only a square image already at the chosen size is cloned. A 24x24 image is cloned,
            // while 48x20 is resized to 32x32.
            if (image.Width == desiredSize && image.Height == desiredSize)
            {
                Rectangle rect = new Rectangle(0, 0, desiredSize, desiredSize);
                // The clone converts to 32bpp ARGB. Both branches return a new bitmap owned by the
                // caller, never the input itself.
                return image.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            }

            return ResizeIconImage(image, desiredSize, desiredSize);
        }

        /// <summary>
        /// Resizes the icon image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="width">The desired width.</param>
        /// <param name="height">The desired height.</param>
        /// <returns>The newly sized image.</returns>
        private static Bitmap ResizeIconImage(Image image, int width, int height)
        {
            // original size
            int ow = image.Width;
            int oh = image.Height;

            // The target is exactly width x height, so the source's aspect ratio is not kept.
            Bitmap resizedbitmap = new Bitmap(width, height);                    // new empty bmp image
            Graphics g = Graphics.FromImage(resizedbitmap);                          // get a graphic from the image

            // make the resized version smoother and less over-scaled-bitmap':
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;        // make the resized version smoother
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;  // even smoother
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;       // more smooth

            Rectangle sg = new Rectangle(0, 0, width, height);             // the pixel size of the resized image
            // The whole source rectangle (0, 0, ow, oh) is scaled into the target rectangle.
            g.DrawImage(image, sg, 0, 0, ow, oh, GraphicsUnit.Pixel);    // draw it

            return resizedbitmap;
        }
    }

    /// <summary>
    /// This is a helper class for getting the proper Icon from the various input sources
    /// </summary>
    /// <remarks>This interface is IDisposable and the caller is responsible for implementing the recommended <c>dispose pattern</c>.
    /// <para>This class implements the recommended disposable pattern as described in the <see cref="System.IDisposable"/> Interface</para>
    /// </remarks>
    public partial class Icon : IDisposable
    {
        private System.Drawing.Bitmap m_pBitmap;
        private System.Drawing.Icon m_pIcon;
        private System.IntPtr m_hIcon;
        private bool m_disposed;

        private static unsafe void mdlWindow_destroyIcon (void* iconHandle)
        {
            Mdl.mdlWindow_destroyIcon (iconHandle);
        }

        private void ConstructWithTypeIdAndSize(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ColorIndex fgColorIndex, ColorIndex bgColorIndex, ref System.Drawing.Size size)
        {
            // The sized lookup counts as failed when it leaves m_pIcon null. Only then is the
            // unsized lookup tried.
            ConstructIconWithTypeIdAndSize(iconType, iconId, taskId, iconStyle, ref size);
            if (null == m_pIcon)
            {
                // size is ignored if the call falls back.
                ConstructWithTypeAndId(iconType, iconId, taskId, iconStyle, fgColorIndex, bgColorIndex);
            }
        }
        private void ConstructWithNameTypeAndSize(string iconName, IconType iconType, IconStyle iconStyle, ColorIndex bgColorIndex, ref System.Drawing.Size size)
        {
            string bitmapName;
            // Every type other than WindowsIcon is looked up as a bitmap under a name that carries
            // the size.
            if (IconType.WindowsIcon != iconType)
            {
                // 'Bitmap' and 'ResourceBitmap'. add the width/height designation string to the filename
                bitmapName = String.Format("{0}_{1}x{2}",iconName,size.Width,size.Height);
                ConstructBitmapWithName(bitmapName, iconStyle, bgColorIndex);
            }
            else // 'Windows.ico' icon
            {
                // size is ignored if the call falls back.
                ConstructIconWithName(iconName, iconStyle, bgColorIndex, ref size);
            }
        }
        /// <summary>
        /// The flag is true on the Dispose path. Only then are the managed Icon and Bitmap
        /// disposed, while the native handle is destroyed on both paths.
        /// </summary>
        private void FreeResources(bool fromDestructor)
        {
            // Once m_disposed is set, later calls do nothing, so repeated disposal never destroys
            // the handle twice.
            if (!this.m_disposed)
            {
                if (fromDestructor)
                {
                    System.Drawing.Icon icon = this.m_pIcon;
                    if (null != icon) { icon.Dispose(); }
                    System.Drawing.Bitmap bitmap = this.m_pBitmap;
                    if (null != bitmap) { bitmap.Dispose(); }
                }
                // A zero handle means no native icon was created, so there is nothing to destroy.
                if (0 != this.m_hIcon.ToInt64()) 
                { 
                    unsafe
                    {
                        mdlWindow_destroyIcon (m_hIcon.ToPointer());
                    }
                }
                this.m_disposed = true;
            }
        }
        private void ReleaseOnFinalize ()
        {
            this.FreeResources(false);
        }
        private void ReleaseOnDispose()
        {
            this.FreeResources(true);
        }
        /// <summary>
        /// Every constructor calls this first, so if construction stops early, FreeResources still
        /// sees null objects and a zero handle.
        /// </summary>
        private void Initialize()
        {
            this.m_pBitmap = null;
            this.m_pIcon = null;
            this.m_hIcon = IntPtr.Zero;
            this.m_disposed = false;
        }

        ///<summary>
        /// Gets the bitmap.
        ///</summary>
        ///<value>The System.Drawing.Bitmap object (or) <c>null</c>.</value>
        public System.Drawing.Bitmap GetBitmap()
        {
            // This may be null. The bitmap belongs to this Icon and is disposed along with it.
            return this.m_pBitmap;
        }

        ///<summary>
        /// Gets the icon object.
        ///</summary>
        ///<value>The icon (or) <c>null</c>. </value>
        public System.Drawing.Icon GetIcon()
        {
            // This may be null. The icon belongs to this Icon and is disposed along with it.
            return this.m_pIcon;
        }

        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconName">The icon filename.</param>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        /// <param name="size">The size of the bitmap.</param>
        public Icon(string iconName, IconType iconType, IconStyle iconStyle, ColorIndex bgColorIndex, ref System.Drawing.Size size)
        {
            // The build works on a copy, so this constructor never writes back to the caller's
            // size.
            System.Drawing.Size sizeCopy = size;
            this.Initialize();
            this.ConstructWithNameTypeAndSize(iconName, iconType, iconStyle, bgColorIndex, ref sizeCopy);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconName">The icon filename.</param>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        public Icon(string iconName, IconType iconType, IconStyle iconStyle, ColorIndex bgColorIndex)
        {
            this.Initialize();
            this.ConstructWithNameAndType(iconName, iconType, iconStyle, bgColorIndex);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconName">The icon filename.</param>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        public Icon(string iconName, IconType iconType, IconStyle iconStyle)
        {
            this.Initialize();
            this.ConstructWithNameAndType(iconName, iconType, iconStyle, ColorIndex.Default);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconName">The icon filename.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        public Icon(string iconName, IconStyle iconStyle, ColorIndex bgColorIndex)
        {
            this.Initialize();
            this.ConstructBitmapWithName(iconName, iconStyle, bgColorIndex);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconName">The icon filename.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        public Icon(string iconName, IconStyle iconStyle)
        {
            this.Initialize();
            this.ConstructBitmapWithName(iconName, iconStyle, ColorIndex.Default);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="fgColorIndex">The fg color index.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        public Icon(IconType iconType, IconId iconId, string taskId, IconStyle iconStyle, ColorIndex fgColorIndex, ColorIndex bgColorIndex)
        {
            this.Initialize();
            this.ConstructWithTypeAndId(iconType, (int)iconId, taskId, iconStyle, fgColorIndex, bgColorIndex);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        public Icon(IconType iconType, IconId iconId, string taskId, IconStyle iconStyle)
        {
            this.Initialize();
            this.ConstructWithTypeAndId(iconType, (int)iconId, taskId, iconStyle, ColorIndex.Default, ColorIndex.Default);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="fgColorIndex">The fg color index.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        /// <param name="size">The size.</param>
        public Icon(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ColorIndex fgColorIndex, ColorIndex bgColorIndex, ref System.Drawing.Size size)
        {
            // Unlike the name-based constructor, this passes the caller's size by ref directly, so
            // the build may update it.
            this.Initialize();
            this.ConstructWithTypeIdAndSize(iconType, iconId, taskId, iconStyle, fgColorIndex, bgColorIndex, ref size);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="fgColorIndex">The fg color index.</param>
        /// <param name="bgColorIndex">The bg color index.</param>
        public Icon(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ColorIndex fgColorIndex, ColorIndex bgColorIndex)
        {
            this.Initialize();
            this.ConstructWithTypeAndId(iconType, iconId, taskId, iconStyle, fgColorIndex, bgColorIndex);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        /// <param name="size">The size.</param>
        public Icon(IconType iconType, int iconId, string taskId, IconStyle iconStyle, ref System.Drawing.Size size)
        {
            this.Initialize();
            this.ConstructWithTypeIdAndSize(iconType, iconId, taskId, iconStyle, ColorIndex.Default, ColorIndex.Default, ref size);
        }
        /// <summary>
        /// Constructor that accepts a variety of input parameters to instantiate the icon.
        /// </summary>
        /// <param name="iconType">Type of the icon. For more information see <see cref="IconType"/>.</param>
        /// <param name="iconId">The icon id.</param>
        /// <param name="taskId">The Task Id.</param>
        /// <param name="iconStyle">The style to apply. For more information see <see cref="IconStyle"/>.</param>
        public Icon(IconType iconType, int iconId, string taskId, IconStyle iconStyle)
        {
            this.Initialize();
            this.ConstructWithTypeAndId(iconType, iconId, taskId, iconStyle, ColorIndex.Default, ColorIndex.Default);
        }

        /// <summary>
        /// Constructor that accepts a bitmap filename to load the bitmap from a file.
        /// </summary>
        /// <param name="bmpFile">The bitmap filename.</param>
        public Icon(string bmpFile)
        {
            this.Initialize();
            // Only a bitmap is held here. The native handle stays zero, so disposal has no native
            // icon to destroy.
            m_pBitmap = new System.Drawing.Bitmap(System.Drawing.Image.FromFile(bmpFile));
            m_disposed = false;
            m_hIcon = IntPtr.Zero;
        }

        ///<summary>
        /// Implements the Disposable pattern.
        ///</summary>
        ///<param name="disposing">Use <c>true</c> when called directly, user-code path. Use <c>false</c> when called from the <see cref="System.Object.Finalize"/> method i.e., when called by the garbage collection thread.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Explicit disposal also releases the managed objects. The finalizer path frees only
            // the native handle.
            if (disposing)
            {
                this.ReleaseOnDispose();
                return;
            }
            this.ReleaseOnFinalize();
        }

        ///<summary>
        /// Implements the Disposable pattern.
        ///</summary>
        public void Dispose()
        {
            this.Dispose(true);
            // This runs after the cleanup, so the finalizer does not repeat the work.
            System.GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Wrapper class for HTML help
    /// </summary>
    public class HHInterop
    {
        /// <summary>
        /// This is the HTML Help command code for an ALink keyword lookup.
        /// </summary>
        private const uint HH_ALINK_LOOKUP = 0x0013;

        /// <summary>
        /// Sequential layout with ANSI strings means Marshal.SizeOf reports the unmanaged size,
        /// which is stored in cbStruct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct HH_AKLINK
        {
            public int cbStruct;
            public int fReserved;
            public string pszKeywords;
            public string pszUrl;
            public string pszMsgText;
            public string pszMsgTitle;
            public string pszWindow;
            public int fIndexOnFail;
        }

        private static int HtmlHelp(int hwndCaller, string pszFile, uint uCommand, ref HH_AKLINK link)
        {
            return Mdl.HtmlHelp(hwndCaller, pszFile, uCommand, link.pszKeywords);
        }

        /// <summary>
        /// Opens the CHM file at the topic whose ALink names the help tag (the index when no topic has it).
        /// </summary>
        /// <returns>The help window's handle, or 0.</returns>
        public static int HtmlHelp_ALINK_Lookup(int hwndCaller, string chmFile, string helpTag)
        {
            HH_AKLINK link = new HH_AKLINK();
            // cbStruct must be the marshalled size of the struct, not a managed size.
            link.cbStruct = Marshal.SizeOf(typeof(HH_AKLINK));
            link.pszKeywords = helpTag;
            // A non-zero value asks for the index when no topic carries the keyword.
            link.fIndexOnFail = 1;
            return HtmlHelp(hwndCaller, chmFile, HH_ALINK_LOOKUP, ref link);
        }
    }
}
