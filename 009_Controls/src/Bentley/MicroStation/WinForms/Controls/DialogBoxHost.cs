using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms.Controls
{
	/// <summary>
	/// DialogBoxHost supports parenting a native DialogBox within a window created by a .NET application.
	/// </summary>
	/// <remarks>
	/// <para>
	/// DialogBoxHost is a <see cref="ContainerControl"/> that can be parented to a native DialogBox. It
	/// provides for native MicroStation support of <see cref="Control.Anchor"/> and <see cref="Control.Dock"/> properties
	/// of DialogBoxHost as well as all of the drawn controls within the associated native DialogBox. The native DialogBox children
	/// are thus able to resize themselves in response to changes in DialogBoxHost size, as determined by its <see cref="Control.Dock"/>
	/// property, as well as any external resizing that might occur, e.g., a user-defined DialogBoxHost size change. 
	/// </para>
	/// <para>
	/// When sizeDialogToFit is set to True (default), the extent of the dialog window is set to the size of the DialogBoxHost when the DialogBoxHost is resized. This lets
	/// the dialog fit in the window containing the host control.
	/// </para>
	/// <para>
	/// When sizeDialogToFit is set to False, the dialog is NOT resized to the host. Instead, the DialogBoxHost is resized if the dialog is changed so that it no longer fits. 
	/// DialogBoxHost sets the <see cref="Control.Size"/> so that it is exactly large enough to hold the dialog. Once set, the dialog will not resize even if the
	/// window is resized larger, the window must be resized small enough for the scroll bars to appear in order to view the entire dialog.
	/// </para>
	/// <para>
	/// Drag and drop is not yet supported by .NET controls in native DialogBoxes. Drawn controls in a native DialogBox--both .NET and native--do, however, retain their
	/// native DialogBox drag and drop support characteristics.  
	/// </para>
	/// <para>
	/// DialogBoxHost must be sized greater than or equal to its native DialogBox to guarantee native
	/// DialogBox controls ability to properly self-resize to accommodate changes in DialogBoxHost size.
	/// </para>
	/// <para>
	/// To parent DialogBoxHost to a native DialogBox (DBox), use one of the following approaches:
	/// <list type="number">
	/// <item>
	/// <description>
	/// Call <see cref="O:Bentley.Mstn.Toolframe.Dialog.CreateRFile">Dialog.CreateRFile</see> with first argument of
	/// <see cref="Mstn.Toolframe.Dialog.CreateFlags">Dialog.CreateFlags.ManagedHost</see> to display a managed DialogBox and
	/// natively create and parent a contained DialogBoxHost. Handle <see cref="DialogBoxHook">DialogBoxHook</see>.HostReady event
	/// to initialize anything needed in the controlling .NET environment. <see cref="DialogBoxHook">DialogBoxHook</see> is
	/// passed to Dialog.CreateRFile call as the fourth argument, pHook.
	/// </description>
	/// </item>
	/// <item>
	/// <description>
	/// Instead of calling <see cref="O:Bentley.Mstn.Toolframe.Dialog.CreateRFile">Dialog.CreateRFile</see> with <see cref="Mstn.Toolframe.Dialog.CreateFlags">Dialog.CreateFlags.ManagedHost</see> as the first argument, use
	/// <see cref="Dialog.CreateRFileInManagedHost()">Dialog.CreateRFileInManagedHost()</see> to display a managed DialogBox and automatically create
	/// and parent a child DialogBoxHost instance.
	/// </description>
	/// </item>
	/// <item>
	/// <description>
	/// Call <see cref="O:Bentley.Mstn.Toolframe.Dialog.CreateRFile">Dialog.CreateRFile</see> passing nullptr as <see cref="DialogBoxHook">DialogBoxHook</see> pointer to create native DialogBox. Derive a class from <see cref="DialogBoxHook">DialogBoxHook</see> and override
	/// the OnCreateDialogBoxHost virtual method to return an unparented DialogBoxHost-derived instance. Pass this instance as a member of a <see cref="FrameworkForm">FrameworkForm</see>-derived instance to Toolframe's <see cref="DialogItem">DialogItem</see> type. 
	/// Toolframe handles the native DialogBox creation, parenting with the host, and display.
	/// </description>
	/// </item>
	/// </list>
	/// </para>
	/// </remarks>
	public partial class DialogBoxHost : System.Windows.Forms.ContainerControl
	{
		private unsafe global::guidialog* m_dbP;
		/// <summary>
		/// The delegate is kept in a field because only its function pointer is handed to native
		/// code. Without this reference the GC could collect it while the dialog still calls back.
		/// </summary>
		private DialogBoxHostProc m_hookProc;
		private Size m_childSize;
		private bool m_internalResizing;
		private bool m_bParented;
		private bool m_sizeDialogToFit;

		// ustation.dll, forwarded to the host with the hook as a native function pointer
		unsafe static int mdlDialog_reparentManaged(void* dbP, void* parentHandle, void* managedHookMD, DialogBoxHostProc lpfn, bool reshow, int x, int y)
		{
			// The native side takes an int flag and a raw function pointer, so the bool becomes 1
			// or 0 and the delegate is marshalled here.
			return Mdl.mdlDialog_reparentManaged(dbP, parentHandle, managedHookMD, Marshal.GetFunctionPointerForDelegate(lpfn), reshow ? 1 : 0, x, y);
		}

		/// <summary>
		/// Constructs a DialogBoxHost.
		/// </summary>
		/// <remarks>
		/// Use the optional boolean sizeDialogToFit argument to control how the dialog in this host resizes.
		/// </remarks>
		/// <param name="sizeDialogToFit">
		/// If true, resizing this host sets the extent of the contained dialog. If false, the host
		/// changes its size to fit the dialog.
		/// </param>
		public DialogBoxHost(bool sizeDialogToFit)
		{
			// Set to true only after every step succeeds. If an assignment throws, the finally
			// block disposes the base control before the exception propagates.
			bool hasSucceeded = false;

			try
			{
				// Always set the Text of each control so it can be named in the Form Designer
				this.Text = ".NET DialogBox Host Control";

				m_sizeDialogToFit = sizeDialogToFit;
				
				hasSucceeded = true;
			}
			finally
			{
				if (!hasSucceeded)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Default constructor for DialogBoxHost. This behaves like the 1-argument constructor with true as argument.
		/// </summary>
		public DialogBoxHost() 
		{
			bool hasSucceeded = false;
			try
			{
				// Always set the Text of each control so it can be named in the Form Designer
				this.Text = ".NET DialogBox Host Control";

				m_sizeDialogToFit = true;

				hasSucceeded = true;
			}
			finally
			{
				if (!hasSucceeded)
				{
					base.Dispose(true);
				}
			}
		} // End of DialogBoxHost() constructor

		#region Public Methods
		/// <summary>
		/// Loads a native dialog box into the host.
		/// </summary>
		/// <remarks>If sizeDialogToFit is False, LoadDialog calculates the child width and height from the extent of the native
		/// window, adding 7 to each difference. If a calculated value is less than 1, it is set to 50. The calculated size is saved as
		/// ChildSize and the host is resized to it. Otherwise, the current size of the host is saved as ChildSize.
		/// Finally, the dialog window is shown and parented to the host. Returns 32768 if gdPPtr is null, otherwise 0.
		/// </remarks>
		/// <overloads>
		/// <summary>
		/// Loads a dialog box.
		/// </summary>
		/// </overloads>
		public virtual unsafe int LoadDialog (IntPtr gdPPtr, ValueType point)
		{
			global::mswindow* winGDPPtr = (global::mswindow*)gdPPtr.ToPointer();
            if (null == winGDPPtr)
                return 32768;

            if (!m_sizeDialogToFit)
            {
                int childWidth, childHeight;

                // Width is the int at offset 104 minus the int at offset 96, plus 7. For example,
                // 400 - 100 + 7 = 307. Height below uses offsets 108 and 100 the same way.
                childWidth = *((int*)((int)winGDPPtr + 104)) - *((int*)((int)winGDPPtr + 96)) + 7;
                childHeight = *((int*)((int)winGDPPtr + 108)) - *((int*)((int)winGDPPtr + 100)) + 7;

                // Any result below 1, including a zero or reversed extent, falls back to 50 so the
                // host never gets a zero or negative size.
                if (childWidth < 1)
                    childWidth = 50;

                if (childHeight < 1)
                    childHeight = 50;

                ChildSize = new Size(childWidth, childHeight);

                // On a fresh host m_bParented is still false here, so these size changes do not
                // run NewSize from OnResize; SetAsChild sets it afterwards.
                this.Width = childWidth;
                this.Height = childHeight;
            }
            else
            {
                // When sizing the dialog to fit, the host's current size becomes ChildSize and the
                // dialog is later stretched to match.
                Size childSize = new Size(this.Width, this.Height);
                ChildSize = childSize;
            }
			
							
			// mdlWindow_show
			global::Module1.mdlWindow_show (winGDPPtr, 0);
			
			// NewSize is done during OnResize.
			SetAsChild (gdPPtr);	
			return 0;
		} // End of LoadDialog method

		/// <summary>
		/// Gets the DialogBoxHost's dialog box. 
		/// </summary>
		/// <remarks>Returns the pointer to the native dialog as an
		/// <see cref="IntPtr"/>.
		/// </remarks>
		public unsafe IntPtr NativeDialog
		{
			get
			{
                return (IntPtr)m_dbP;
            }
		} // End of NativeDialog property

		/// <summary>
		/// Sets or gets the size of the native dialog.
		/// </summary>
		/// <remarks>The set method sets the size of a native DialogBox contained by the <see cref="DialogBoxHost"/> and
		/// parented to the managed control associated with the DialogBoxHost. Manual setting is typically used when
		/// dialog size is known based on its contents, e.g., a list, or when a dialog size is beyond what the DialogBoxHost
		/// size is and will have to grow scroll bars in order to reveal all controls of the dialog. Otherwise, drawn dialog
		/// children will resize to produce the same relative effect.
		/// </remarks>
		public Size ChildSize
		{
			get
			{
				return m_childSize;
			}
			set
			{
				m_childSize = value;
			}
		}  // End of ChildSize method

		/// <summary>
		/// Sets a DialogBoxHost as a child.
		/// </summary>
		/// <remarks>
		/// Stores the native dialog, creates the hook that handles dialog messages such as resizing,
		/// and reparents the dialog to this host.
		/// </remarks>
		/// <param name="gdPPtr"></param>
        public unsafe void SetAsChild(IntPtr gdPPtr)
		{
			m_dbP = (global::guidialog*)gdPPtr.ToPointer();
			// A new delegate is made for each call, and the field replaces the previous one.
			// Reparent must follow so that the native side receives this delegate.
			m_hookProc = new DialogBoxHostProc(this.ChildDialogHook);
			this.Reparent ();
		} // End of SetAsChild method

		/// <summary>
		/// Makes the native dialog a child of this DialogBoxHost.
		/// </summary>
		/// <remarks>
		/// Gets the window handle of this control and reparents the native dialog to it with the dialog hook.
		/// </remarks>
		public unsafe void Reparent()
		{
			// Reading Handle creates the window handle if it does not exist yet, so the native
			// dialog always gets a real parent.
			IntPtr hwndNew = this.Handle;
            mdlDialog_reparentManaged(m_dbP, (void*)hwndNew, global::Module1.mdlSystem_getCurrMdlDesc(), this.m_hookProc, true, 0, 0);
			// Set only after the native reparent call returns. From then on OnResize forwards host
			// resizes to NewSize.
			m_bParented = true;
		} // End of Reparent method

		/// <summary>
		/// Unparents an instance of DialogBoxHost.
		/// </summary>
		public unsafe void Unparent ()
		{
			global::guidialog * dbP = m_dbP;
			if (null != dbP)
			{
				global::Module1.mdlDialog_unparentManaged (dbP);
			}
			// Cleared even when no dialog is stored, so OnResize stops calling NewSize.
			m_bParented = false;
		} // End of Unparent method
		#endregion

		/// <summary>
		/// Specifies view scroll information and display region of DialogBoxHost.
		/// </summary>
		private void SetupAutoScroll()
		{
			this.AutoScroll = true;
			Size asMinsz = ChildSize;
			// Scroll bars appear once the host is smaller than ChildSize in either direction.
			this.AutoScrollMinSize = asMinsz;
		}  // End of SetupAutoScroll method	
		
		/// <summary>
		/// Sizing method for DialogBoxHost.
		/// </summary>
		/// <remarks>
		/// NewSize first checks that the native window is valid and the host's width and height are non zero.
		/// If sizeDialogToFit is set, the extent of the dialog window is set to the host size. Otherwise, the
		/// scroll position is reset and the dialog height is restored when needed, and auto scrolling is set up.
		/// </remarks>
		private unsafe void NewSize()
		{
			global::mswindow * mswinGDP = (global::mswindow*) m_dbP;
			// Nothing is sent to native code without a valid window or when the host has zero
			// width or height.
			if (null != mswinGDP && 0 != global::Module1.mdlWindow_isValidUstnWindow(mswinGDP) && 0 != this.Width && 0 != this.Height)
			{
				int dlgWidth, dlgHeight;

				dlgWidth = this.Width;
                dlgHeight = this.Height;
				
				if (m_sizeDialogToFit)
				{
                    global::Module1.mdlWindow_extentSet(mswinGDP, dlgWidth, dlgHeight);
				}
				else
				{
					if (this.AutoScroll == true && this.ChildSize.Width < this.Width && this.ChildSize.Height > this.Height)
			        {
                        // Guards the scroll-position and extent changes below. OnResize skips
                        // NewSize and hook message 4 keeps ChildSize while the flag is true.
                        m_internalResizing = true;
				        Point d = new Point (0,0);
				        this.AutoScrollPosition = d;

                        // Only the height is restored to ChildSize. The width still follows the
                        // host.
                        dlgHeight = ChildSize.Height;
			            global::Module1.mdlWindow_extentSet (mswinGDP, dlgWidth, dlgHeight);

                        m_internalResizing = false;	
			        }

            		Invalidate();				

					SetupAutoScroll();    
				}
			}
		}   // End of NewSize method

		/// <summary>
		/// When a parented DialogBoxHost instance gets resized and is not resizing itself, the
		/// NewSize method adjusts the native dialog.
		/// </summary>
		/// <param name="e">
		/// The <see cref="System.EventArgs"/> of the resize event.
		/// </param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			if (!m_internalResizing && m_bParented)
			{
				NewSize();
			}
		} // End of OnResize method

		/// <summary>
		/// Called if the the DialogBoxHost is destroyed by such an operation as pressing the close button.
		/// </summary>
        /// <remarks>
		/// Unparents the native dialog and, unless the dialog is already closing, requests it to close by calling 
		/// mdlDialog_closeCommandQueue.
		/// </remarks>
		/// <param name="e">
		/// The <see cref="System.EventArgs"/> of the event.
		/// </param>
		protected override unsafe void OnHandleDestroyed(EventArgs e)
		{
			if (null != m_dbP)
			{					
                Unparent();

				// Closing is requested only when the close reason code is neither 1 nor 3. The
				// dialog is unparented first in every case.
				if (global::Module1.mdlWindow_getCloseReasonCode() != 1 && global::Module1.mdlWindow_getCloseReasonCode() != 3)
				{
					global::Module1.mdlDialog_closeCommandQueue(m_dbP);
				}
                // Cleared so later focus, mouse and resize handlers see no dialog and skip native
                // calls.
                m_dbP = (global::guidialog*) 0;
			} 

			base.OnHandleDestroyed (e);
		} // End of OnHandleDestroyed method

		/// <summary>
		/// Called if DialogBoxHost loses focus.
		/// </summary>
		/// <param name="e">
		/// The <see cref="System.EventArgs"/> of the Lost Focus event.
		/// </param>
		protected override unsafe void OnLostFocus(EventArgs e)
		{
				base.OnLostFocus (e);
				global::mswindow * mswinGDP = (global::mswindow*) m_dbP;
				if (null != mswinGDP)
				{
					global::Module1.mdlDialog_setHasFocus ((global::guidialog *)mswinGDP, 0);
				}
		} // End of OnLostFocus method

        /// <summary>
		/// Sets input focus to the DialogBoxHost instance provided this window is not already the input focus window
		/// and has a valid native DialogBox descriptor.
		/// </summary>
		/// <param name="e">
		/// The <see cref="System.Windows.Forms.MouseEventArgs"/> of the mouse down event.
		/// </param>
		protected override unsafe void OnMouseDown(MouseEventArgs e)
		{
			global::mswindow* mswinPtr = (global::mswindow*)m_dbP;
			// The input focus is set only when this dialog does not already have it.
			if (null != mswinPtr && mswinPtr != global::Module1.mdlWindow_getInputFocus())
				global::Module1.mdlWindow_setInputFocus(mswinPtr, 1, 0);
			base.OnMouseDown(e);
		}   // End of OnMouseDown

		private unsafe void ChildDialogHook(void* dialogMessage)
		{
			*((int*)dialogMessage) = 1;
      
			switch (*((int*)((int)dialogMessage + 4)))
			{
				case 3:
                     this.Invalidate();
                     this.Update();
					 // Runs after Invalidate and Update, so overrides see the host already
					 // repainted.
					 OnHostUpdate();
					 break;

				case 4:
					// Nothing is done when the int at offset 20 equals 4 or when the dialog is
					// sized to fit. Otherwise ChildSize is recomputed with the same extent
					// arithmetic as LoadDialog.
					if (4 == *((int*)((int)dialogMessage + 20)) || m_sizeDialogToFit)
					{

					}
					else
					{
						// Extents reported during NewSize's own extentSet do not overwrite
						// ChildSize, but auto-scroll is still refreshed.
						if (!m_internalResizing)
						{
							Size childSize = new Size (*((int*)((int)dialogMessage + 64)) - *((int*)((int)dialogMessage + 56)) + 7, 
								*((int*)((int)dialogMessage + 68)) - *((int*)((int)dialogMessage + 60)) + 7);
							ChildSize = childSize;
						}

						SetupAutoScroll();
					}
					break;

				case 24:
					// Unparents and clears the pointer so that OnHandleDestroyed later neither
					// unparents nor closes this dialog again.
					if (null != m_dbP)
					{
						Unparent();		
						m_dbP = (global::guidialog*) 0;
					}    
					break;

				case 34:
					if (this.AutoScroll)
					{
						Point p = this.AutoScrollPosition;

						// WinForms reports AutoScrollPosition as negative offsets but expects
						// positive ones when set, so the signs are flipped first.
						if (p.X < 0)
							p.X = - p.X;
						
						if (p.Y < 0)
							p.Y = - p.Y;

						int amount;							

						// Bit 8 of the int at offset 20 selects horizontal scrolling. Otherwise
						// the vertical position moves.
						if (0 != (*((int*)((int)dialogMessage + 20)) & 8))
						{
							int add;
                            Rectangle displayRect = DisplayRectangle;

                            // The step is the int at offset 36, capped at the display rectangle's
                            // width.
                            if (*((int*)((int)dialogMessage + 36)) < displayRect.Width)
								add = *((int*)((int)dialogMessage + 36));
							else
								add = DisplayRectangle.Width;

							// Integer division happens before the multiply. For example, 40 / 20 *
							// 15 = 30, and any value from -19 to 19 gives no movement.
							amount = *((int*)((int)dialogMessage + 32)) / 20 * add;
							p.X = p.X - amount;
						}
						else
						{
							int add;
							Rectangle displayRect = DisplayRectangle;

                            if (*((int*)((int)dialogMessage + 36)) < displayRect.Height)
								add = *((int*)((int)dialogMessage + 36));
							else
								add = DisplayRectangle.Height;

							amount = *((int*)((int)dialogMessage + 32)) / 20 * add;
							p.Y = p.Y - amount;
						}

						this.AutoScrollPosition = p;
					}

					break;

				default:
				    *((int*)dialogMessage) = 0;
				  break;
			}
		} // End of ChildDialogHook method

        /// <summary>
        /// Called by the ChildDialogHook method after the host has been invalidated and updated.
        /// </summary>
        protected virtual void OnHostUpdate()
        {
        }

        /// <summary>
        /// Matches the native callback that receives a single message pointer. Instances must stay
        /// referenced while the dialog is parented.
        /// </summary>
        private unsafe delegate void DialogBoxHostProc(void* pMessage);
	} // End of class DialogBoxHost
} // End of namespace Bentley.MicroStation.WinForms.Controls
