/*
 * Drives the native component view through one static context pointer, s_context, which every
 * method shares. CreateContext loads the add-in whose id and name are both frame2d when it is not
 * yet loaded, then creates the context; ReleaseContext frees it and resets the pointer to zero.
 * Each method that uses the context first calls IsCommandsExecutionAllowed and does nothing when
 * no context exists. As a result, commands issued before CreateContext or after ReleaseContext are
 * silently ignored. Most private members are thin wrappers forwarding to Mdl, while deselect,
 * releaseContext and the logging call are imported straight from native libraries.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

using Bentley.ECSystem;
using Bentley.EC.Presentation.View;
using Bentley.EC.Plugin;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.EC.Controls;
using Bentley.EC.Presentation.Navigation;
using Bentley.Collections;
using Bentley.ECSystem.Repository;
using Bentley.EC.Presentation.Content;
using Bentley.ECSystem.Session;
using Bentley.MicroStation;
using Bentley.Ustn;
using Bentley.ECObjects.Units;
using Bentley.MicroStation.InteropServices;
using Bentley.DesignExplorer;
using Bentley.EC.AbstractUI;
using Bentley.ComponentView;

namespace Bentley.ECUISupport
{
    /// ----------------------------------------------------------------------------------------
    /// <summary>
    /// Wraps the native component view commands used to display elements.
    /// </summary>
    /// ----------------------------------------------------------------------------------------
    public sealed partial class MicrostationCommands
    {
        #region private fields

        /// <summary>
        /// Unlike the other wrappers, this one takes the context as an IntPtr rather than a typed
        /// pointer; SuspendViewUpdates converts s_context for it.
        /// </summary>
        private static void componentView_suspendViewUpdates([MarshalAs(UnmanagedType.U1)]bool suspendUpdates, IntPtr context) => Mdl.componentView_suspendViewUpdates(suspendUpdates, context);

        private unsafe static void componentView_clearFeatured(ComponentViewContext* context) => Mdl.componentView_clearFeatured(context);

        private unsafe static void componentView_activateContext(ComponentViewContext* context) => Mdl.componentView_activateContext(context);

        /// <summary>
        /// Imported directly from frame2d instead of going through Mdl; ClearSelectState calls it
        /// when clearAll is false.
        /// </summary>
        [DllImport("frame2d"), System.Security.SuppressUnmanagedCodeSecurity]
        private unsafe static extern void componentView_deselect(ComponentViewContext* context);

        private unsafe static void componentView_undoSelect(ComponentViewContext* context) => Mdl.componentView_undoSelect(context);

        private unsafe static void componentView_setSelectOff(ComponentViewContext* context) => Mdl.componentView_setSelectOff(context);

        private unsafe static void componentView_setSelectOn(ComponentViewContext* context) => Mdl.componentView_setSelectOn(context);

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe static bool componentView_isSelectOn(ComponentViewContext* context) => Mdl.componentView_isSelectOn(context);

        private unsafe static void componentView_setModelTransparencyOff(ComponentViewContext* context) => Mdl.componentView_setModelTransparencyOff(context);

        private unsafe static void componentView_setModelTransparencyOn(ComponentViewContext* context) => Mdl.componentView_setModelTransparencyOn(context);

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe static bool componentView_isModelTransparencyOn(ComponentViewContext* context) => Mdl.componentView_isModelTransparencyOn(context);

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe static bool componentView_isZoomOn(ComponentViewContext* context) => Mdl.componentView_isZoomOn(context);

        private unsafe static void componentView_setZoomOff(ComponentViewContext* context) => Mdl.componentView_setZoomOff(context);

        private unsafe static void componentView_setZoomOn(ComponentViewContext* context) => Mdl.componentView_setZoomOn(context);

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe static bool componentView_isIsolateOn(ComponentViewContext* context) => Mdl.componentView_isIsolateOn(context);


        private unsafe static void componentView_setIsolateOff(ComponentViewContext* context) => Mdl.componentView_setIsolateOff(context);


        private unsafe static void componentView_setIsolateOn(ComponentViewContext* context) => Mdl.componentView_setIsolateOn(context);


        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe static bool componentView_isHiliteOn(ComponentViewContext* context) => Mdl.componentView_isHiliteOn(context);

        private unsafe static void componentView_setHiliteOff(ComponentViewContext* context) => Mdl.componentView_setHiliteOff(context);


        private unsafe static void componentView_setHiliteOn(ComponentViewContext* context) => Mdl.componentView_setHiliteOn(context);

        private unsafe static void componentView_setFeaturedPath(MdlDisplayPath* path, int levelFeatureIndex, int levelEmphasisIndex, ComponentViewContext* context) => Mdl.componentView_setFeaturedPath(path, levelFeatureIndex, levelEmphasisIndex, context);


        /// <summary>
        /// Builds a display path for one element in one model; AddElementToFeatured passes the
        /// result straight to componentView_setFeaturedPath without keeping it.
        /// </summary>
        private unsafe static MdlDisplayPath* mdlDisplayPath_new(IElementRef* elementRef, DgnModelRef* modelRef) => Mdl.mdlDisplayPath_new(elementRef, modelRef);


        private unsafe static ComponentViewContext* componentView_createContext() => Mdl.componentView_createContext();


        /// <summary>
        /// Imported directly from frame2d; only ReleaseContext calls it, and only while s_context
        /// is non-zero.
        /// </summary>
        [DllImport("frame2d"), System.Security.SuppressUnmanagedCodeSecurity]
        private unsafe static extern void componentView_releaseContext(ComponentViewContext* context);


        private unsafe static void componentView_setZoomFactor(double zoomFactor, ComponentViewContext* context) => Mdl.componentView_setZoomFactor(zoomFactor, context);


        [DllImport("MA Utilities"), System.Security.SuppressUnmanagedCodeSecurity]
        private unsafe static extern void mdbAppLogging_debugLog(sbyte* logMessage);

        /// <summary>
        /// Returns the active model reference as an IntPtr so IsFileOpen can compare it with
        /// IntPtr.Zero.
        /// </summary>
        private unsafe static IntPtr mdlModelRef_getActive() => (IntPtr)Mdl.mdlModelRef_getActive();

        private unsafe static mdlDesc* mdlSystem_findMdlDesc(sbyte* sMdlId) => Mdl.mdlSystem_findMdlDesc(sMdlId);

        /// <summary>
        /// Marshal.StringToHGlobalAnsi copies frame2d into unmanaged ANSI memory once, when the
        /// class is initialized. The pointer goes to mdlSystem_findMdlDesc and is turned back into
        /// a string by new string(sbyte*) in LoadComponentViewAddIn.
        /// </summary>
        private unsafe static sbyte* COMPONENTVIEW_ID = (sbyte*)(Marshal.StringToHGlobalAnsi("frame2d"));  // this is the unique ID for the dependency library.

        /// <summary>
        /// A second unmanaged copy of the same text, used as the add-in name argument when loading.
        /// </summary>
        private unsafe static sbyte* COMPONENTVIEW_MA_NAME = (sbyte*)(Marshal.StringToHGlobalAnsi("frame2d"));  // this is the unique ID for the dependency library.

        /// <summary>
        /// IntPtr.Zero means no context. This one value decides whether any command runs, and
        /// ReleaseContext restores it.
        /// </summary>
        private static IntPtr s_context = IntPtr.Zero;

        #endregion

        #region private methods

        private MicrostationCommands()
        {
        }

        #endregion

        #region internal methods

        /// <summary>
        /// A context is created only when none exists, so a second call keeps the first one. If the
        /// add-in cannot be loaded, s_context stays zero and every later command does nothing.
        /// </summary>
        internal unsafe static void CreateContext()
        {
            if (!IsCommandsExecutionAllowed()) // check that the there's no context already
            {
                if (LoadComponentViewAddIn())
                    s_context = (IntPtr)componentView_createContext();
            }
        }

        /// <summary>
        /// Resetting s_context after the release makes later commands do nothing and lets
        /// CreateContext build a fresh context; calling this a second time has no effect.
        /// </summary>
        internal unsafe static void ReleaseContext()
        {
            if (IsCommandsExecutionAllowed())
            {
                componentView_releaseContext((ComponentViewContext*)s_context.ToPointer());
                s_context = IntPtr.Zero;
            }

        }

        /// <summary>
        /// The factor goes to the native context unchanged; this method applies no range check of
        /// its own.
        /// </summary>
        internal unsafe static void SetZoomFactor(double zoomFactor)
        {
            if (IsCommandsExecutionAllowed())
                componentView_setZoomFactor((double)zoomFactor, (ComponentViewContext*)s_context.ToPointer());
        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// Adds one element to the featured elements of the context.
        /// </summary>
        /// <param name="elemRef">The element to feature.</param>
        /// <param name="modelRef">The model the element belongs to.</param>
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void AddElementToFeatured(IElementRef* elemRef, DgnModelRef* modelRef)
        {
            // Each call builds a new display path for the element and its model and passes it with
            // -1 for both level index arguments. ClearFeaturedElements empties the featured
            // elements again.
            if (IsCommandsExecutionAllowed())
                componentView_setFeaturedPath(mdlDisplayPath_new(elemRef, modelRef), -1, -1, (ComponentViewContext*)s_context.ToPointer());
        }

        /// ----------------------------------------------------------------------------------------
        /// <summary>
        /// To set the states to set/to not to set (highlight, zoom, isolate or transparent)
        /// </summary>
        /// <param name="highlight">If true we will highlight else we will deactivate the highlighting</param>
        /// <param name="zoom">If true we will zoom else we will deactivate the zooming</param>
        /// <param name="isolate">If true we will isolate else we will deactivate the isolating</param>
        /// <param name="transparent">If true we will transparent else we will deactivate the transparent</param>
        /// <remarks>
        /// If highlight, zoom , isolate and transparent are all false we will reset to display all elements and reset the highlight, transparenct..
        /// </remarks>
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void SetComponentViewState([MarshalAs(UnmanagedType.U1)]bool highlight,
                                                          [MarshalAs(UnmanagedType.U1)]bool zoom,
                                                          [MarshalAs(UnmanagedType.U1)]bool isolate,
                                                          [MarshalAs(UnmanagedType.U1)]bool transparent)
        {
            // for all  transparenct && isolate && zoom highlight we must execute this method,....
            if (IsCommandsExecutionAllowed())
            {
                //Hilite
                bool isTurnedOn = componentView_isHiliteOn((ComponentViewContext*)s_context.ToPointer());

                // Each mode is read first and switched only when the requested state differs, so
                // repeating a call with the same flags issues no set calls. Example: with
                // highlight and zoom both on, calling (true, false, false, false) sends
                // setZoomOff. It also sends setIsolateOff or setModelTransparencyOff only if those
                // modes were on.
                if (highlight)
                {
                    if (!isTurnedOn)
                    {
                        componentView_setHiliteOn((ComponentViewContext*)s_context.ToPointer());
                    }
                }
                else
                {
                    //turn it off if it is on
                    if (isTurnedOn)
                    {
                        //turn off highlight
                        componentView_setHiliteOff((ComponentViewContext*)s_context.ToPointer());
                    }
                }

                //Zoom
                isTurnedOn = componentView_isZoomOn((ComponentViewContext*)s_context.ToPointer());
                // The modes are always handled in the same order: highlight, zoom, isolate,
                // transparency.
                if (zoom)
                {
                    if (!isTurnedOn)
                    {

                        componentView_setZoomOn((ComponentViewContext*)s_context.ToPointer());

                    }

                }
                else
                {
                    //turn it off if it is on
                    if (isTurnedOn)
                    {
                        //turn off zoom
                        componentView_setZoomOff((ComponentViewContext*)s_context.ToPointer());
                    }
                }
                //Isolate
                isTurnedOn = componentView_isIsolateOn((ComponentViewContext*)s_context.ToPointer());

                // Isolate uses the same read-then-switch rule; passing false clears it only if it
                // was on.
                if (isolate)
                {
                    if (!isTurnedOn)
                    {
                        componentView_setIsolateOn((ComponentViewContext*)s_context.ToPointer());
                    }

                }
                else
                {
                    //turn it off if it is on
                    if (isTurnedOn)
                    {
                        //turn off isolate
                        componentView_setIsolateOff((ComponentViewContext*)s_context.ToPointer());
                    }
                }

                //Transparent
                isTurnedOn = componentView_isModelTransparencyOn((ComponentViewContext*)s_context.ToPointer());

                // Transparency is the last mode handled. With all four flags false, every mode
                // that was on ends up off.
                if (transparent)
                {
                    if (!isTurnedOn)
                    {
                        componentView_setModelTransparencyOn((ComponentViewContext*)s_context.ToPointer());

                    }

                }
                else
                {
                    //turn it off if it is on
                    if (isTurnedOn)
                    {
                        //turn off transparent
                        componentView_setModelTransparencyOff((ComponentViewContext*)s_context.ToPointer());
                    }
                }
            }
        }

        /// <summary>
        /// Select state uses the same read-then-switch rule as SetComponentViewState, but in its
        /// own method, so selection changes without touching the four display modes.
        /// </summary>
        internal unsafe static void SetComponentSelectState([MarshalAs(UnmanagedType.U1)]bool select)
        {
            if (IsCommandsExecutionAllowed())
            {
                bool isTurnedOn = componentView_isSelectOn((ComponentViewContext*)s_context.ToPointer());

                if (select)
                {
                    if (!isTurnedOn)
                    {
                        componentView_setSelectOn((ComponentViewContext*)s_context.ToPointer());
                    }

                }
                else
                {
                    //turn it off if it is on
                    if (isTurnedOn)
                    {
                        //turn off select
                        componentView_setSelectOff((ComponentViewContext*)s_context.ToPointer());
                    }
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Undo the last selection done using the component view API
        /// </summary>        
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void ClearSelectState([MarshalAs(UnmanagedType.U1)]bool clearAll)
        {
            if (IsCommandsExecutionAllowed())
            {
                // clearAll picks the native call: true runs componentView_undoSelect through Mdl,
                // and false runs the directly imported componentView_deselect.
                if (clearAll)
                {
                    componentView_undoSelect((ComponentViewContext*)s_context.ToPointer());
                }
                else
                {
                    componentView_deselect((ComponentViewContext*)s_context.ToPointer());
                }
            }
        }

        /// <summary>
        /// Forwards to componentView_activateContext; like the other commands, it is ignored when
        /// no context exists.
        /// </summary>
        internal unsafe static void ActivateCommandsOnElements()
        {
            if (IsCommandsExecutionAllowed())
                componentView_activateContext((ComponentViewContext*)s_context.ToPointer());
        }

        /// <summary>
        /// Empties the context's featured elements through componentView_clearFeatured.
        /// </summary>
        internal unsafe static void ClearFeaturedElements()
        {
            if (IsCommandsExecutionAllowed())
                componentView_clearFeatured((ComponentViewContext*)s_context.ToPointer());
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Resets the component view for all views.
        /// </summary>        
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void ClearAllViews()
        {
            // Issues the same componentView_clearFeatured call on the one shared context as
            // ClearFeaturedElements.
            if (IsCommandsExecutionAllowed())
                componentView_clearFeatured((ComponentViewContext*)s_context.ToPointer());

        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Suspends or resumes the view updates.
        /// </summary>        
        /// ---------------------------------------------------------------------------------------
        internal unsafe static void SuspendViewUpdates([MarshalAs(UnmanagedType.U1)]bool suspendUpdates)
        {
            // The context pointer is converted to IntPtr because the suspend wrapper takes IntPtr;
            // true suspends updates and false resumes them.
            if (IsCommandsExecutionAllowed())
                componentView_suspendViewUpdates(suspendUpdates, (IntPtr)(ComponentViewContext*)s_context.ToPointer());
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Loads the component view add-in if it is not loaded yet.
        /// </summary>                
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool LoadComponentViewAddIn()
        {
            // Returns early when frame2d is already found, so a load is attempted only when it is
            // needed.
            if (IsComponentViewLoaded())
                return true;

            // Both string arguments are rebuilt from the unmanaged ANSI copies, so each reads
            // frame2d; the third argument is null.
            AddIn.LoadLibraryAddIn(new string(COMPONENTVIEW_MA_NAME), new string(COMPONENTVIEW_ID), null);

            // Success is judged by checking again, not by the load call, so the result is false
            // whenever the add-in did not end up found.
            return IsComponentViewLoaded();
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// To check if the file is open
        /// </summary>        
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsFileOpen()
        {
            // A null active model reference is taken to mean that no design file is open.
            return (IntPtr.Zero != mdlModelRef_getActive());
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// To check if a component view context exists
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsCommandsExecutionAllowed()
        {
            // True exactly when CreateContext has set a context that ReleaseContext has not yet
            // cleared.
            return (IntPtr.Zero != s_context);
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// To check if the component view is loaded or installed
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsComponentViewLoaded()
        {
            // A null descriptor for the frame2d id is treated as the add-in not being loaded.
            return (null != mdlSystem_findMdlDesc(COMPONENTVIEW_ID));
        }

        // ---------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the icon from MicroStation.
        /// </summary>
        /// ---------------------------------------------------------------------------------------
        internal static Image GetImage(string imageId)
        {
            // When GetIcon yields null, the method returns null instead of an image.
            Icon icon = GetIcon(imageId);

            if (null == icon)
                return null;

            // ToBitmap creates a separate Bitmap, so the icon can be disposed right after the copy
            // and the caller owns the returned image.
            Bitmap result = icon.ToBitmap();
            icon.Dispose();

            return result;
        }

        #endregion
    }
}
