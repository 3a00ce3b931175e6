using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

using Bentley.ComponentView;

namespace Bentley.ECUISupport
{
    public sealed partial class MicrostationCommands
    {
        /// <summary>
        /// Views are indexed from 0 to MAX_VIEWS - 1, so SetViews visits only these eight indices.
        /// </summary>
        private const int MAX_VIEWS = 8;

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// To check if the active model is a 3D model (transparency needs a 3D view).
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsView3D()
        {
            // Without a context, report false rather than querying the active model.
            if (IsCommandsExecutionAllowed())
                return (0 != Mdl.mdlModelRef_is3D(Mdl.mdlModelRef_getActive()));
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
                int selectedView = Mdl.mdlWindow_getSelectedViewIndex();
                for (int iView = 0; iView < MAX_VIEWS; iView++)
                {
                    // Inactive views are skipped and left as they were; they are not set off.
                    if (0 == Mdl.mdlView_isActive(iView))
                        continue;
                    // Example: selected view 2 and applyOnlyToSelectedView true give view 2 true
                    // and every other active view false. With the flag false, every active view
                    // gets true.
                    Mdl.componentView_setView(iView, !applyOnlyToSelectedView || iView == selectedView, (ComponentViewContext*)s_context.ToPointer());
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
            // GetManifestResourceStream returns null when no resource has that name, for example
            // an unknown imageId.
            if (null == stream)
                return null;
            // The Icon constructor reads the stream, so the stream is disposed as soon as the icon
            // is built.
            using (stream)
                return new Icon(stream);
        }
    }
}
