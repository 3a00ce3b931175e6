using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Bentley.Interop.MicroStationDGN;
using Bentley.MicroStation.Diagnostics;
using Bentley.ResourceManagement;

namespace Bentley.MicroStation.WinForms
    {
    /// <summary>
    /// TraceForm with added ability to attach to Microstation
    /// </summary>
    public partial class Adapter : TraceForm
        {
        /// <summary>
        /// Constructor.
        /// Set text to MicroStation Form.
        /// </summary>
        public unsafe Adapter ()
            {
            // completed is set only after the last step. If anything before it throws, the finally
            // disposes the half-built form before the exception leaves.
            bool completed = false;
            try
                {
                // weak reference used to detect collection
                this.SetWeakReference();

                // hook to get dialog messages
                this.m_hookProc = new DialogHookProc (this.SecondaryDialogHook);

                // ADAPTER_FORM_TEXT also marks "no name given". The short AttachAsTopLevelForm
                // overload skips a Name or Text equal to it.
                this.Text = Adapter.ADAPTER_FORM_TEXT;
                m_addInLifetime = null;
                this.m_bModal = false;
                this.m_bAbsolutePosition = false;
                this.m_bAllowTransparency = true;
                this.m_bForwardFunctionKeys = true;
                this.m_bWindowIconFromIconName = true;
                this.m_bUseHostSize = true;

                // turn off task bar auto population
                this.ShowInTaskbar = false;

                completed = true;
                }
            finally
                {
                // base.Dispose is called directly, so doDisposeManaged and the detach logic never
                // run on a partly initialised adapter.
                if (!completed)
                    base.Dispose (true);
                }
            }

       /// <summary>
        /// Overload to set caption/title of attached form.
        /// </summary>
        /// <param name="addIn">Object with a Finalizer that removes dialog box.</param>
        /// <param name="useMicroStationPositioning">True to use MicroStation position.</param>
        /// <param name="name">Used for tool frame name and help lookup.</param>
        public virtual void AttachAsTopLevelForm (IMatchLifetime addIn, bool useMicroStationPositioning, String name)
            {
            // tie the lifetime of this form to the add-in
            AttachLifetimeToAddIn (addIn);

            // m_attaching is set only for the duration of DoAttach.
            this.m_attaching = true;
            this.DoAttach (useMicroStationPositioning, AttachmentType.Peer, name);
            this.m_attaching = false;
            }

        /// <summary>
        /// Default attach method.
        /// </summary>
        /// <param name="addIn">Object with a Finalizer that removes dialog box.</param>
        /// <param name="useMicroStationPositioning">True to use MicroStation position.</param>
        /// <remarks>
        /// The shorter overload does not require a "name" - so it tries to come up with
        /// a "name" from the help tag, the form name or the form text.
        /// </remarks>
        public virtual void AttachAsTopLevelForm (IMatchLifetime addIn, bool useMicroStationPositioning)
            {
            // Name priority is a non-empty help tag first, then Name, then Text. Name and Text are
            // used only when they differ from the default text; otherwise the empty name is passed
            // on. Example: no help tag, Name "Form1" and the default Text give "Form1".
            String name = "";
            if (this.m_helpTag != null && this.m_helpTag.Length > 0)
                name = this.m_helpTag;
            else if (this.Name != Adapter.ADAPTER_FORM_TEXT)
                name = this.Name;
            else if (this.Text != Adapter.ADAPTER_FORM_TEXT)
                name = this.Text;

            this.AttachAsTopLevelForm ( addIn, useMicroStationPositioning, name);
            }

        /// <summary>
        /// Detach from all embeddings in MicroStation
        /// </summary>
        public virtual void DetachFromMicroStation ()
            {
            // some nasty side effects of disconnecting toolSettings
            this.m_detaching++;
            // m_detaching is a counter, not a flag, so nested detaches such as
            // DetachTopLevelForm's own increment unwind correctly. OnHandleDestroyed skips its
            // cleanup while it is above zero.
            try
                {
                this.DetachFromToolSettings();
                // DetachTopLevelForm and DetachFromPopupWindow each act only when the attachment
                // type is their own, so calling all three is harmless.
                this.DetachTopLevelForm ();
                this.DetachFromPopupWindow ();
                }
            finally
                {
                // restore
                this.m_detaching--;
                }
            }

        /// <summary>
        /// Equivalent of form's minimize button.
        /// </summary>
        public virtual unsafe void Minimize ()
            {
            // Guarded on MSWindowPtr but acts on GuiWindowPtr. When not attached, nothing happens.
            if (this.MSWindowPtr != IntPtr.Zero)
                NativeWindowInterop.mdlNativeWindow_minimize (this.GuiWindowPtr);
            }

        /// <summary>
        /// Maximize window.
        /// </summary>
        public virtual unsafe void Maximize ()
            {
            if (this.MSWindowPtr != IntPtr.Zero)
                NativeWindowInterop.mdlNativeWindow_maximize (this.GuiWindowPtr);
            }

        /// <summary>
        /// Restore from maximized state.
        /// </summary>
        public virtual unsafe void Restore ()
            {
            if (this.MSWindowPtr != IntPtr.Zero)
                NativeWindowInterop.mdlNativeWindow_restore (this.GuiWindowPtr);
            }

        /// <summary>
        /// Returns information about how or whether we are attached to MicroStation.
        /// </summary>
        public AttachmentType AttachmentType
            {
            get
                {
                return this.m_attachmentType;
                }
            }

        /// <summary>
        /// Composes a long name from the type name and the form name.
        /// </summary>
        public String GetLongName ()
            {
            String res;
            res = this.GetType ().ToString ();
            String name = this.Name;
            if (name != null && name.Length > 0)
                res += "." + name;

            return res;
            }

        /// <summary>
        /// Attach as modal. Callback comes through MdlDialog modal idle.
        /// </summary>
        public virtual bool Modal
            {
            get
                {
                return this.m_bModal;
                }
            set
                {
                this.m_bModal = value;
                }
            }

        /// <summary>
        /// Get or set the absolutePosition dialog attribute.
        /// </summary>
        public virtual bool AbsolutePosition
            {
            get
                {
                return this.m_bAbsolutePosition;
                }
            set
                {
                this.m_bAbsolutePosition = value;
                }
            }

        /// <summary>
        /// Get or set the AutoOpen dialog attribute.
        /// Continuously asks MicroStation what it thinks this is.
        /// Not the natural use of autoOpen in MDL Dialog callbacks.
        /// </summary>
        public virtual unsafe bool AutoOpen
            {
            get
                {
                // While attached, the getter refreshes the cached value from MicroStation. While
                // detached, it returns the last value set.
                if (this.m_msWindowPtr != IntPtr.Zero)
                    this.m_bAutoOpen = DialogInterop.mdlDialog_isAutoOpen ((guidialog*)this.MSWindowPtr.ToPointer ()) == 0 ? false : true;

                return this.m_bAutoOpen;
                }
            set
                {
                this.m_bAutoOpen = value;
                // Setting while detached only caches the value and fails a debug assertion.
                // Release builds carry on without the native call.
                if (this.m_msWindowPtr != IntPtr.Zero)
                    DialogInterop.mdlDialog_setAutoOpen ((guidialog*)this.MSWindowPtr.ToPointer (), value ? 1 : 0);
                else
                    System.Diagnostics.Debug.Assert (false, "AutoOpen::set - null m_msWindowPtr");
                }
            }

        /// <summary>
        /// Set whether the window can be docked.
        /// </summary>
        public virtual unsafe bool NETDockable
            {
            set
                {
                // Setting while detached is ignored, and no value is cached for a later attach.
                if (this.m_msWindowPtr != IntPtr.Zero)
                    WindowInterop.mdlWindow_setNETDockable (this.GuiWindowPtr, value ? 1 : 0);
                }
            }

        /// <summary>
        /// Set whether the dialog is docked.
        /// </summary>
        public virtual unsafe bool NETDocked
            {
            set
                {
                if (this.m_msWindowPtr != IntPtr.Zero)
                    DialogInterop.mdlDialog_setNETDocked ((guidialog*)this.MSWindowPtr.ToPointer (), value ? 1 : 0);
                }
            }

        /// <summary>
        /// Get or set whether the window allows transparency.
        /// Asks MicroStation when attached.
        /// </summary>
        public virtual unsafe bool AllowTransparency
            {
            get
                {
                // Same caching as AutoOpen: refreshed from MicroStation while attached, last set
                // value otherwise.
                if (this.m_msWindowPtr != IntPtr.Zero)
                    this.m_bAllowTransparency = WindowInterop.mdlWindow_getAllowTransparency (this.GuiWindowPtr) == 0 ? false : true;

                return this.m_bAllowTransparency;
                }
            set
                {
                this.m_bAllowTransparency = value;
                if (this.m_msWindowPtr != IntPtr.Zero)
                    WindowInterop.mdlWindow_setAllowTransparency (this.GuiWindowPtr, value ? 1 : 0);
                }
            }

        /// <summary>
        /// Holds the hook delegate so the garbage collector cannot collect it while native code may
        /// still call it.
        /// </summary>
        private DialogHookProc m_hookProc;
        private IMatchLifetime m_addInLifetime;
        private static uint s_nextResourceID;
        private GCHandle m_handle;
        private WeakReference m_weakReference;
        int m_inMicroStationProcess;
        Control m_lastFocus;
        AttachmentType m_attachmentType;
        FormWindowState m_previousState;
        bool m_inWindowsList;
        bool m_attachOnCreate;
        bool m_attaching;
        int m_detaching;
        bool m_saveMaximizeBox;
        bool m_saveMinimizeBox;
        FormBorderStyle m_saveFormBorderStyle;
        bool m_saveShowInTaskbar;
        SizeGripStyle m_saveSizeGripStyle;
        IntPtr m_msWindowPtr;
        bool m_bModal;
        bool m_bAbsolutePosition;
        bool m_bAutoOpen;
        bool m_bAllowTransparency;
        bool m_bForwardFunctionKeys;
        bool m_bWindowIconFromIconName;
        bool m_bStopUndock;
        bool m_bStopGradientBackground;
        bool m_bForceDockTop;
        bool m_bUseHostSize;
        String m_chmFile;
        String m_helpTag;
        String m_iconName;
        bool m_useMicroStationPositioning;
        Size m_hostClientSize;

        /// <summary>
        /// Full access to C# APIs on MicroStation legacy MDLDialog (API V1) dialog box.
        /// This is the Microstation database object, not the Windows.Forms object easily
        /// obtained via "this".
        /// </summary>
        public static Bentley.Interop.MicroStationDGN.Application Mstn
            {
            get
                {
                return Utils.ComApp;
                }
            }
        /// <remarks>
        /// Call-back for secondary dialog hook.
        /// </remarks>
        private unsafe delegate void DialogHookProc (void* pMessage);

        [DllImport ("nativewindow.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static unsafe extern int mdlNativeWindow_setSecondaryDialogHook (Int32 pMSWindow, DialogHookProc lpfn, void* pInterests);

        [DllImport ("nativewindow.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 mdlNativeWindow_initialize (String appID);

        /// <remarks>
        /// True if neither the control nor any of its children allows dropping.
        /// </remarks>
        bool AllowDefaultDropAction (Control e)
            {
            // One control anywhere in the tree with AllowDrop set makes the result false. Example:
            // a panel whose nested text box allows drop gives false.
            if (e.AllowDrop)
                return false;

            foreach (Control c in e.Controls)
                {
                if (!this.AllowDefaultDropAction (c))
                    return false;
                }

            return true;
            }

        /// <summary>
        /// Asks MicroStation whether the named dialog is loaded for the first time.
        /// </summary>
        public static unsafe bool IsFirstLoad (String name)
            {
            unsafe
                {
                String toolFrameName;
                // A temporary Adapter is built only to compute the long name (type name plus Name)
                // and is disposed at once.
                using (Adapter ad = new Adapter ())
                    {
                    toolFrameName = ad.GetLongName ();
                    if (name != null && name.Length > 0)
                        toolFrameName += "." + name;

                    IntPtr strRef = Marshal.StringToHGlobalAnsi (toolFrameName);
                    // MicroStation identifies the dialog by the hash of the full name together
                    // with its ANSI text. A nonzero answer maps to true.
                    return 0 == DialogInterop.mdlDialog_isFirstLoadByAlias (toolFrameName.GetHashCode (), (sbyte*)strRef.ToPointer ()) ? false : true;
                    }
              }
            }

        /// <summary>
        /// This method saves the position of a dialog in its native
        /// dialog item structure, for later re-initialization.
        /// </summary>
        public unsafe void SaveCurrentPosition ()
            {
            // The position is saved only when MicroStation positioning was requested and a
            // MicroStation window exists.
            if (this.m_useMicroStationPositioning)
                {
                IntPtr msWindow = this.MSWindowPtr;
                if (IntPtr.Zero != msWindow)
                    NativeWindowInterop.mdlNativeWindow_savePosition (this.GuiWindowPtr);
                }
            }   // method

        /// <summary>
        /// Set location, compensating for any offset applied by the host.
        /// </summary>
        public void SetLocation (System.Drawing.Point value)
            {
            this.Location = value;
            Point p = this.Location;
            // The host may shift the location, so the shift is read back and applied in reverse.
            // Example: asking for (100, 100) and reading (108, 130) gives dx -8 and dy -30, so the
            // second request is (92, 70).
            int dy = value.Y - p.Y;
            int dx = value.X - p.X;
            value = new Point (value.X + dx, value.Y + dy);
            this.Location = value;
            }

        /// <summary>
        /// Returns pointer to Microstation mswindow.
        /// </summary>
        public IntPtr MSWindowPtr
            {
            get
                {
                return this.m_msWindowPtr;
                }
            }

        /// <summary>
        /// Set call-back for when windows are destroyed.
        /// </summary>
        public event EventHandler OnHostDestroyedEvent;
        protected void raise_OnHostDestroyedEvent (object o, EventArgs e)
            {
            if (OnHostDestroyedEvent != null)
                OnHostDestroyedEvent (o, e);
            }

        /// <summary>
        /// Set call-back for when the window is detached from the host.
        /// </summary>
        public event EventHandler DetachFromHostEvent;
        protected void raise_DetachFromHostEvent (object o, EventArgs e)
            {
            if (DetachFromHostEvent != null)
                DetachFromHostEvent (o, e);
            }

        /// <summary>
        /// Get or set whether function keys are forwarded to MicroStation.
        /// </summary>
        public virtual bool ForwardFunctionKeys
            {
            get
                {
                return this.m_bForwardFunctionKeys;
                }
            set
                {
                this.m_bForwardFunctionKeys = value;
                }
            }

        /// <summary>
        /// Load an icon based on IconName. 
        /// </summary>
        public virtual bool WindowIconFromIconName
            {
            get
                {
                return this.m_bWindowIconFromIconName;
                }
            set
                {
                this.m_bWindowIconFromIconName = value;
                }
            }

        /// <summary>
        /// Gets current host client size.
        /// </summary>
        public virtual Size HostClientSize
            {
            get
                {
                return this.m_hostClientSize;
                }
            }

        /// <summary>
        /// Current icon Name - readonly for now.
        /// </summary>
        public virtual String IconName
            {
            get
                {
                return this.m_iconName;
                }
            }

        /// <summary>
        /// Do not use MicroStation's dialog undocking feature.
        /// </summary>
        public virtual bool StopUndock
            {
            get
                {
                return this.m_bStopUndock;
                }
            set
                {
                this.m_bStopUndock = value;
                }
            }

        /// <summary>
        /// Do not use a global background gradient.
        /// </summary>
        public virtual bool StopGradientBackground
            {
            get { return this.m_bStopGradientBackground; }
            set { this.m_bStopGradientBackground = value; }
            }

        /// <summary>
        /// ForceDockTop is a native guiControl attribute.
        /// </summary>
        public virtual bool ForceDockTop
            {
            get
                {
                return this.m_bForceDockTop;
                }
            set
                {
                this.m_bForceDockTop = value;
                }
            }

        /// <summary>
        /// Use MicroStation Guidockable size geometry on dockable using hostClientSize.
        /// </summary>
        public virtual bool UseHostSize
            {
            get
                {
                return this.m_bUseHostSize;
                }
            set
                {
                this.m_bUseHostSize = value;
                }
            }   // member

        /// <summary>
        /// Set native help info for the attached window.
        /// </summary>
        public unsafe void SetHelpInfo (int helpInfo)
            {
            if (this.MSWindowPtr != IntPtr.Zero)
                NativeWindowInterop.mdlNativeWindow_setHelpInfo (this.GuiWindowPtr, (UInt32)helpInfo);
            }

        /// <summary>
        /// Used to set the CHM file name and HelpTag for help.
        /// </summary>
        /// <param name="chmFile">Name of the CHM file.  <strong>Case Sensitive</strong></param>
        /// <param name="helpTag">The Help Tag subject name within the CHM file.  <strong>Case Sensitive</strong></param>
        public void SetHelpInfo (String chmFile, String helpTag)
            {
            this.m_chmFile = chmFile;
            // m_helpTag also becomes the attach name in the short AttachAsTopLevelForm overload.
            this.m_helpTag = helpTag;
            this.HelpRequested += new HelpEventHandler (this.ShowHelp_Click);
            }

        /// <summary>
        /// Dispose managed resources and/or dispose native resources.
        /// Call Dispose (true) from client code, call Dispose (false) from a
        /// Finalizer.
        /// </summary>
        /// <param name="disposing">True to dispose managed resources and/or native resources.</param>
        protected override void Dispose (bool disposing)
            {
            // true is the explicit Dispose path and marks m_disposing before freeing; false is the
            // finalizer path. The base Dispose runs in a finally on both paths.
            if (disposing)
                {
                try
                    {
                    this.doDisposeManaged ();
                    }
                finally
                    {
                    base.Dispose (true);
                    }
                }
            else
                {
                try
                    {
                    this.doFinalize ();
                    }
                finally
                    {
                    base.Dispose (false);
                    }
                }
            }   // method

        /// <summary>
        /// TRUE if in the process of being finalized.
        /// </summary>
        public bool Finalizing
            {
            get
                {
                // True only inside FreeNativeResources on the finalizer path, because only
                // doDisposeManaged sets m_disposing.
                return this.m_inDisposeMethod && !this.m_disposing ? true : false;
                }
            }

        /// <summary>
        /// Monitors recursion into FreeNativeResources.
        /// </summary>
        private bool m_inDisposeMethod;
        private bool m_disposing;

        private void doDisposeManaged ()
            {
            this.m_disposing = true;
            this.FreeNativeResources ();
            }   // method

        private void doFinalize ()
            {
            this.FreeNativeResources ();
            }

        /// <summary>
        /// True if running inside a MicroStation process.
        /// </summary>
        protected bool InMicroStationProcess
            {
            get
                {
                // Tri-state cache: 0 means not yet asked, 1 means inside MicroStation, -1 means
                // not. ProcessInformation is queried only once.
                if (this.m_inMicroStationProcess == 0)
                    this.m_inMicroStationProcess = ProcessInformation.IsMicroStation ? 1 : -1;

                return this.m_inMicroStationProcess > 0;
                }
            }

        protected virtual void DetachTopLevelForm ()
            {
            if (this.m_attachmentType == AttachmentType.Peer)
                {
                // On the finalizer path, other managed objects may already be finalized, so the
                // add-in is left untouched.
                if (!this.Finalizing)
                    {
                    this.DetachLifetimeFromAddIn ();
                    }
                // Kept above zero during DoDetach, so OnHandleDestroyed does not repeat the
                // window-list removal and position save that DoDetach performs itself.
                this.m_detaching++;
                try
                    {
                    this.DoDetach ();
                    }
                finally
                    {
                    this.m_detaching--;
                    }
                }
            }   // method

        protected virtual unsafe void DetachFromPopupWindow ()
            {
            if (this.m_attachmentType == AttachmentType.Popup)
                {
                if (!this.Finalizing)
                    {
                    this.DetachLifetimeFromAddIn ();
                    }

                // The form is hidden and gets its border back before its content is detached from
                // the MicroStation window.
                this.Hide ();
                this.RestoreBorder ();
                NativeWindowInterop.mdlNativeWindow_detachContent (this.GuiWindowPtr);

                this.Parent = null;

                this.m_attachmentType = AttachmentType.None;
                // A zero pointer turns later Minimize, focus and help calls into no-ops.
                this.SetMSWindowPtr (IntPtr.Zero);

                // Frees the handle taken by KeepAlive, if any, so the form can be collected.
                this.LetDie ();
                }
            }

        protected virtual void DetachGuiDockable ()
            {
            unsafe
                {
                if (this.m_attachmentType == AttachmentType.GuiDockable)
                    {
                    if (!this.Finalizing)
                        {
                        this.DetachLifetimeFromAddIn ();
                        }

                    this.Hide ();
                    this.RestoreBorder ();
                    mswindow* guiWin = this.GuiWindowPtr;
                    NativeWindowInterop.mdlNativeWindow_detachContent (guiWin);
                    WindowInterop.mdlWindow_close (guiWin, 2, 0);
                    WindowInterop.mdlWindow_organizeApplicationArea ();

                    this.Parent = null;

                    this.m_attachmentType = AttachmentType.None;
                    this.SetMSWindowPtr (IntPtr.Zero);

                    this.LetDie ();
                    }
                }   // unsafe
            }

        protected virtual void ForceFocus ()
            {
            this.Focus ();
            }   // method

        protected virtual void SetActivated ()
            {
            unsafe
                {
                if (this.MSWindowPtr != IntPtr.Zero)
                    NativeWindowInterop.mdlNativeWindow_onMouseActivate (this.GuiWindowPtr, (uint)0, (uint)0);
                }
            }

        /// <summary>
        /// Focuses the last focused control, or else the first selectable control.
        /// </summary>
        protected virtual void FocusControl ()
            {
            if (this.m_lastFocus != null)
                this.m_lastFocus.Focus ();
            else
                {
                // Takes the first control in Controls order that CanSelect. When none can, nothing
                // receives focus.
                int c = 0;
                if (0 < this.Controls.Count)
                    {
                    do
                        {
                        Control ctl = this.Controls[c];
                        if (ctl.CanSelect)
                            {
                            ctl.Focus ();
                            break;
                            }
                        ++c;
                        } while (c < this.Controls.Count);
                    }
                }
            }   // method

        /// <summary>
        /// Checks if the form has a sizable border.
        /// </summary>
        /// <returns>boolean</returns>
        protected virtual bool IsResizeable ()
            {
            // Only Sizable and SizableToolWindow count; fixed and borderless styles do not.
            return (FormBorderStyle == FormBorderStyle.Sizable) || (FormBorderStyle == FormBorderStyle.SizableToolWindow) != false;
            }

        /// <summary>
        /// Checks if the form should be treated as modal
        /// </summary>
        /// <returns>boolean</returns>
        protected virtual bool IsModal ()
            {
            // A form counts as modal when it has an accept or cancel button, whatever way it was
            // shown.
            return (this.AcceptButton != null) || (this.CancelButton != null) != false;
            }

        /// <returns>Point</returns>
        protected virtual Point ComputeInitialPopupLocationOverride (Point proposedLocation)
            {
            return Point.Empty;
            }

        /// <param name="v">EventArgs</param>
        protected override void OnActivated (EventArgs v)
            {
            base.OnActivated (v);
            this.SetActivated ();
            }    // method

        /// <param name="v">EventArgs</param>
        protected override void OnGotFocus (EventArgs v)
            {
            base.OnGotFocus (v);
            unsafe
                {
                if (IntPtr.Zero != this.MSWindowPtr)
                    NativeWindowInterop.mdlNativeWindow_onSetFocus (this.GuiWindowPtr, 0);
                }
            }

        /// <param name="args">EventArgs</param>
        protected override void OnHandleCreated (EventArgs args)
            {
            unsafe
                {
                // For a peer attachment, every new HWND is handed to MicroStation. m_inWindowsList
                // stops a second add to the window list when the handle is recreated.
                if (this.m_attachmentType == AttachmentType.Peer && this.MSWindowPtr != IntPtr.Zero)
                    {
                    if (!this.m_inWindowsList)
                        {
                        NativeWindowInterop.mdlNativeWindow_addToWindowList (this.GuiWindowPtr);
                        this.m_inWindowsList = true;
                        }
                    IntPtr hwnd = this.Handle;
                    WindowInterop.mdlWindow_nativeWindowHandleSet (this.GuiWindowPtr, 0, (void*)hwnd);
                    }
                }
            base.OnHandleCreated (args);
            }

        protected override void OnHandleDestroyed (EventArgs args)
            {
            unsafe
                {
                // Skipped while detaching, because DoDetach does the same removal and position
                // save.
                if (this.m_detaching == 0 && this.m_attachmentType == AttachmentType.Peer)
                    {
                    this.m_inWindowsList = false;
                    NativeWindowInterop.mdlNativeWindow_removeFromWindowList (this.GuiWindowPtr);

                    this.SaveCurrentPosition ();
                    WindowInterop.mdlWindow_nativeWindowHandleSet (this.GuiWindowPtr, 0, (void*)0);
                    }
                }

            base.OnHandleDestroyed (args);
            }   // method

        protected override void OnVisibleChanged (EventArgs e)
            {
            base.OnVisibleChanged (e);
            }

        protected override void OnSizeChanged (EventArgs e)
            {
            unsafe
                {
                // Only tool settings push the form's size to the host window. Dockable attachments
                // take their size from the host in OnHostResize.
                if (this.m_attachmentType == AttachmentType.ToolSettings)
                    WindowInterop.mdlWindow_extentSet (this.GuiWindowPtr, this.Width, this.Height);

                base.OnSizeChanged (e);
                }
            }

        /// <param name="e">EventArgs</param>
        protected override void OnClosed (EventArgs e)
            {
            // Closing always detaches from every MicroStation embedding before the base OnClosed
            // runs.
            this.DetachFromMicroStation ();
            base.OnClosed (e);
            }   // method

        /// <param name="e">CancelEventArgs</param>
        protected override void OnClosing (CancelEventArgs e)
            {
            base.OnClosing (e);
            }   // method

        protected void RemoveBorder ()
            {
            // RestoreBorder puts back exactly these five saved values.
            this.m_saveMaximizeBox = this.MaximizeBox;
            this.m_saveMinimizeBox = this.MinimizeBox;
            this.m_saveFormBorderStyle = this.FormBorderStyle;
            this.m_saveShowInTaskbar = this.ShowInTaskbar;
            this.m_saveSizeGripStyle = this.SizeGripStyle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            }   // method

        protected void RestoreBorder ()
            {
            MaximizeBox = this.m_saveMaximizeBox;
            MinimizeBox = this.m_saveMinimizeBox;
            FormBorderStyle = this.m_saveFormBorderStyle;
            ShowInTaskbar = this.m_saveShowInTaskbar;
            SizeGripStyle = this.m_saveSizeGripStyle;
            }   // method

        protected virtual void OnHostUpdate ()
            {
            Refresh ();
            }   // method

        /// <remarks>
        /// Derived classes can implement this and call the base.OnHostResize() at the end
        /// of their call if desired.
        /// </remarks>
        protected virtual void OnHostResize ()
            {
            AttachmentType attachmentType = this.m_attachmentType;

            // Only GuiDockable and ToolSettings attachments follow the host's client size, and
            // only while UseHostSize is set, which the constructor turns on.
            if ((Bentley.MicroStation.WinForms.AttachmentType.GuiDockable == attachmentType) ||
                (Bentley.MicroStation.WinForms.AttachmentType.ToolSettings == attachmentType) != false)
                {
                if (this.UseHostSize)
                    {
                    this.ClientSize = this.HostClientSize;
                    }
                }
            }   // method

        /// <summary>
        /// Derived classes can implement this and call the base.OnHostMoving() at the end
        /// of their call if desired.
        /// </summary>
        protected virtual void OnHostMoving ()
            {
            OnLocationChanged (new System.EventArgs());
            }   // method

        /// <summary>
        /// Can be derived to obtain this message for non-peer attachments only.
        /// </summary>
        protected virtual void OnHostDestroyed ()
            {
            // The event is raised before detaching, so handlers still see the attached state.
            raise_OnHostDestroyedEvent (this, new System.EventArgs ());
            DetachFromMicroStation ();
            }   // method

        /// <summary>
        /// Overridable function to replaces animation code for mdlDialog C API.
        /// Return true if the window gets attached.
        /// </summary>
        protected virtual bool OnAttachToHost (ref Point attachPoint, ref Point cornerBuffer)
            {
            // The base class never attaches and returns false.
            return false;
            }   // method

        /// <summary>
        /// Overridable function to notify the client that their window/user-interface
        /// is being detached from MicroStation.
        /// </summary>
        protected virtual void OnDetachFromHost ()
            {
            raise_DetachFromHostEvent (this, new System.EventArgs ());
            }

        /// <summary>
        /// Can be used by derived classes.
        /// </summary>
        internal IMatchLifetime OwnerAddIn
            {
            get
                {
                return m_addInLifetime;
                }
            }

        /// <summary>
        /// Default Text of every Adapter, also used as the "no name set" marker.
        /// </summary>
        static string ADAPTER_FORM_TEXT = "MicroStation Form";

        private void FreeNativeResources ()
            {
            // Brackets the detach so Finalizing can tell it is inside disposal. The flag is reset
            // in the finally even if the detach throws.
            this.m_inDisposeMethod = true;
            try
                {
                if (AttachmentType.None != this.m_attachmentType)
                    this.DetachFromMicroStation ();
                }
            finally
                {
                this.m_inDisposeMethod = false;
                }
            }

        private void AttachLifetimeToAddIn (IMatchLifetime addIn)
            {
            // A null addIn leaves the form with no owning add-in.
            if (null != (object)addIn)
                {
                this.m_addInLifetime = addIn;

                addIn.Disposables.AddWeak (this);
                }
            }   // method

        private void DetachLifetimeFromAddIn ()
            {
            IMatchLifetime addIn = this.m_addInLifetime;
            if (null != (object)addIn)
                {
                // Removes the registration made in AttachLifetimeToAddIn and clears the owner.
                addIn.Disposables.RemoveWeak (this);
                this.m_addInLifetime = null;
                }
            }   // method

        /// <summary>
        /// Alloc a GC handle if not already has one.
        /// </summary>
        private void KeepAlive ()
            {
            // A normal handle keeps the form reachable without any other reference until LetDie
            // frees it. At most one handle is held.
            if (!this.m_handle.IsAllocated)
                this.m_handle = GCHandle.Alloc (this, GCHandleType.Normal);
            }

        /// <summary>
        /// Free the GC handle. 
        /// </summary>
        void LetDie ()
            {
            if (this.m_handle.IsAllocated)
                this.m_handle.Free ();
            }

        void SetWeakReference ()
            {
            // Lets Collected tell whether the form has been collected without keeping it alive.
            if (null == this.m_weakReference)
                this.m_weakReference = new WeakReference (this);
            }

        bool Collected ()
            {
            // True only when a weak reference exists and its target is gone.
            return this.m_weakReference != null && !this.m_weakReference.IsAlive ? true : false;
            }

        /// <summary>
        /// True for attachments hosted inside a MicroStation window.
        /// </summary>
        private bool HostedAttachment ()
            {
            switch (this.m_attachmentType)
                {
                case AttachmentType.ToolSettings:
                case AttachmentType.Popup:
                case AttachmentType.GuiDockable:
                    return true;
                default:
                    return false;
                }
            }

        /// <summary>
        /// Called when the host gets focus. Focuses the form and returns true.
        /// </summary>
        protected virtual bool OnHostFocusIn ()
            {
            this.Focus ();
            return true;
            }   // method

        unsafe void DoDetach ()
            {
            if (this.m_attachmentType == AttachmentType.Peer)
                {
                if (IntPtr.Zero != this.MSWindowPtr)
                    {
                    try
                        {
                        // Removed from the window list here, because OnHandleDestroyed skips this
                        // while m_detaching is above zero.
                        if(m_inWindowsList)
                            {
                            NativeWindowInterop.mdlNativeWindow_removeFromWindowList (this.GuiWindowPtr);
                            this.m_inWindowsList = false;
                            }
                        this.SaveCurrentPosition ();

                        // The pointer is copied and cleared before the native destroy, so anything
                        // reading MSWindowPtr during the destroy sees zero.
                        IntPtr pp = this.MSWindowPtr; // not changed by destroyMSWindow
                        this.SetMSWindowPtr (IntPtr.Zero);
                        unsafe
                            {
                            NativeWindowInterop.mdlNativeWindow_destroyMSWindow ((mswindow*)pp.ToPointer (), 0);
                            }
                        }
                    finally
                        {
                        // Cleared again in case an earlier step threw before the first clear.
                        this.SetMSWindowPtr (IntPtr.Zero);
                        }
                    }

                // The type is reset and the handle freed even when no MicroStation window existed.
                this.m_attachmentType = AttachmentType.None;
                this.LetDie ();
                }   // if
            }   // method

        /// <summary>
        /// Shows the help topic for this form.
        /// </summary>
        private void ShowHelp_Click (object sender, HelpEventArgs e)
            {
            // show help only when no modifier keys are pressed
            if ((int)Control.ModifierKeys == 0)
                {
                HHInterop.HtmlHelp_ALINK_Lookup (this.Handle.ToInt32 (), this.m_chmFile, this.m_helpTag);
                e.Handled = true;
                }
            }
        }

    /// <summary>
    /// Wraps the current process's main window handle as an IWin32Window, for example as the owner
    /// for dialogs.
    /// </summary>
    public class MicroStationWin32 : System.Windows.Forms.IWin32Window
        {
        private System.Diagnostics.Process currentProcess;

        public MicroStationWin32 ()
            {
            this.currentProcess = System.Diagnostics.Process.GetCurrentProcess ();
            }   // MicroStationWin32

        /// <summary>
        /// Get MicroStation's main HWND.
        /// </summary>
        public virtual IntPtr Handle
            {
            get
                {
                return this.currentProcess.MainWindowHandle;
                }
            } // Handle
        }   // class MicroStationWin32
    }
