using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Bentley.ComponentView;

namespace Bentley.ECUISupport
{
    public sealed partial class MicrostationCommands
    {
        private const int MAX_VIEWS = 8;

        [DllImport("frame2d"), System.Security.SuppressUnmanagedCodeSecurity]
        private unsafe static extern void componentView_setView(int iView, [MarshalAs(UnmanagedType.U1)]bool selectView, ComponentViewContext* context);

        [DllImport("MDL Runtime"), System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int mdlModelRef_is3D(IntPtr modelRef);

        [DllImport("MDL Runtime"), System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int mdlWindow_getSelectedViewIndex();

        [DllImport("MDL Runtime"), System.Security.SuppressUnmanagedCodeSecurity]
        private static extern int mdlView_isActive(int viewIndex);

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// To check if the active model is a 3D model (transparency needs a 3D view).
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsView3D()
        {
            if (IsCommandsExecutionAllowed())
                return (0 != mdlModelRef_is3D(mdlModelRef_getActive()));
            return false;
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the views the component view acts on: the selected view only, or every active view.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void SetViews([MarshalAs(UnmanagedType.U1)]bool applyOnlyToSelectedView)
        {
            if (IsCommandsExecutionAllowed())
            {
                int selectedView = mdlWindow_getSelectedViewIndex();
                for (int iView = 0; iView < MAX_VIEWS; iView++)
                {
                    if (0 == mdlView_isActive(iView))
                        continue;
                    componentView_setView(iView, !applyOnlyToSelectedView || iView == selectedView, (ComponentViewContext*)s_context.ToPointer());
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the command icon of that id from the module's resources, or null.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        internal static Icon GetIcon(string imageId)
        {
            Stream stream = typeof(MicrostationCommands).Assembly.GetManifestResourceStream("Bentley.ECUISupport.Icons." + imageId + ".ico");
            if (null == stream)
                return null;
            using (stream)
                return new Icon(stream);
        }
    }
}
