using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Bentley.ResourceManagement;

namespace Bentley.MicroStation.WinForms
    {
    public partial class Adapter
        {
        // message types MicroStation sends through the secondary dialog hook; a message starts with its type,
        // a resize message goes on with the new client width and height
        private const int HOOK_MESSAGE_UPDATE = 1;
        private const int HOOK_MESSAGE_RESIZE = 2;
        private const int HOOK_MESSAGE_MOVING = 3;
        private const int HOOK_MESSAGE_DESTROY = 4;
        private const int HOOK_MESSAGE_FOCUSIN = 5;

        /// <summary>
        /// Attach the form as the content of MicroStation's tool settings window.
        /// </summary>
        /// <param name="addIn">Object with a Finalizer that removes dialog box.</param>
        public virtual void AttachToToolSettings (IMatchLifetime addIn)
            {
            AttachLifetimeToAddIn (addIn);

            this.m_attaching = true;
            this.DoAttach (true, AttachmentType.ToolSettings, this.Name);
            this.m_attaching = false;
            }

        /// <summary>
        /// Attach the form as the content of a dockable MicroStation window.
        /// </summary>
        /// <param name="addIn">Object with a Finalizer that removes dialog box.</param>
        /// <param name="name">Used for tool frame name and help lookup.</param>
        public virtual void AttachAsGuiDockable (IMatchLifetime addIn, String name)
            {
            AttachLifetimeToAddIn (addIn);

            this.m_attaching = true;
            this.DoAttach (true, AttachmentType.GuiDockable, name);
            this.m_attaching = false;
            }

        /// <summary>
        /// Attach the form as the content of a MicroStation popup window.
        /// </summary>
        /// <param name="addIn">Object with a Finalizer that removes dialog box.</param>
        /// <param name="name">Used for tool frame name and help lookup.</param>
        public virtual void AttachToPopupWindow (IMatchLifetime addIn, String name)
            {
            AttachLifetimeToAddIn (addIn);

            this.m_attaching = true;
            this.DoAttach (false, AttachmentType.Popup, name);
            this.m_attaching = false;
            }

        /// <summary>
        /// Creates the MicroStation window for this form. Outside MicroStation, or when already attached,
        /// the form stays a plain form.
        /// </summary>
        private unsafe void DoAttach (bool useMicroStationPositioning, AttachmentType attachmentType, String name)
            {
            if (!this.InMicroStationProcess || AttachmentType.None != this.m_attachmentType)
                return;

            this.m_useMicroStationPositioning = useMicroStationPositioning;
            String toolFrameName = this.GetLongName ();
            if (name != null && name.Length > 0)
                toolFrameName += "." + name;

            mdlNativeWindow_initialize (this.GetType ().Assembly.GetName ().Name);
            if (AttachmentType.Peer != attachmentType)
                this.RemoveBorder ();

            IntPtr strRef = Marshal.StringToHGlobalAnsi (toolFrameName);
            try
                {
                IntPtr hwnd = this.Handle;
                mswindow* window = NativeWindowInterop.mdlNativeWindow_createMSWindow ((void*)hwnd, (int)attachmentType,
                    useMicroStationPositioning ? 1 : 0, this.m_bModal ? 1 : 0, (sbyte*)strRef.ToPointer ());
                if (null == window)
                    return;

                this.SetMSWindowPtr (new IntPtr (window));
                this.m_attachmentType = attachmentType;
                this.KeepAlive ();
                mdlNativeWindow_setSecondaryDialogHook (unchecked ((Int32)(long)window), this.m_hookProc, null);

                if (AttachmentType.Peer == attachmentType)
                    {
                    NativeWindowInterop.mdlNativeWindow_addToWindowList (window);
                    this.m_inWindowsList = true;
                    WindowInterop.mdlWindow_nativeWindowHandleSet (window, 0, (void*)hwnd);
                    }
                else
                    {
                    this.m_hostClientSize = this.ClientSize;
                    NativeWindowInterop.mdlNativeWindow_attachContent (window, (void*)hwnd);
                    }
                WindowInterop.mdlWindow_setAllowTransparency (window, this.m_bAllowTransparency ? 1 : 0);
                }
            finally
                {
                Marshal.FreeHGlobal (strRef);
                }
            }

        /// <summary>
        /// Detach from MicroStation's tool settings window.
        /// </summary>
        protected virtual unsafe void DetachFromToolSettings ()
            {
            if (this.m_attachmentType == AttachmentType.ToolSettings)
                {
                if (!this.Finalizing)
                    {
                    this.DetachLifetimeFromAddIn ();
                    }

                this.Hide ();
                this.RestoreBorder ();
                NativeWindowInterop.mdlNativeWindow_detachContent (this.GuiWindowPtr);

                this.Parent = null;

                this.m_attachmentType = AttachmentType.None;
                this.SetMSWindowPtr (IntPtr.Zero);

                this.LetDie ();
                }
            }

        private void SetMSWindowPtr (IntPtr msWindowPtr)
            {
            this.m_msWindowPtr = msWindowPtr;
            }

        /// <summary>
        /// The MicroStation window of this form.
        /// </summary>
        private unsafe mswindow* GuiWindowPtr
            {
            get
                {
                return (mswindow*)this.m_msWindowPtr.ToPointer ();
                }
            }

        /// <summary>
        /// Receives the messages MicroStation sends about the window that hosts this form.
        /// </summary>
        private unsafe void SecondaryDialogHook (void* pMessage)
            {
            int* message = (int*)pMessage;
            switch (message[0])
                {
                case HOOK_MESSAGE_UPDATE:
                    this.OnHostUpdate ();
                    break;
                case HOOK_MESSAGE_RESIZE:
                    this.m_hostClientSize = new Size (message[1], message[2]);
                    this.OnHostResize ();
                    break;
                case HOOK_MESSAGE_MOVING:
                    this.OnHostMoving ();
                    break;
                case HOOK_MESSAGE_DESTROY:
                    this.OnHostDestroyed ();
                    break;
                case HOOK_MESSAGE_FOCUSIN:
                    this.OnHostFocusIn ();
                    break;
                }
            }
        }
    }
