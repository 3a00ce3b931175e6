/*
 * Supplies an abstract base for element-set tools on top of PrimitiveToolAdapter, giving each
 * locate, agenda, drag-select, fence-clip, redraw and modify callback a default body so a subclass
 * overrides only the steps it needs. Most methods do nothing or return a fixed status, null or
 * boolean. The button, drag, motion and modifier-key overrides pass straight to the base class.
 * OnComplexDynamics and OnDecorateScreen turn a native pointer into a managed event by wrapping it
 * in an event-args object and raising an event. Every property returns a constant and ignores its
 * setter, so state that must read back needs an override that holds a field.
 */
using Bentley.MicroStation;
using Bentley.MicroStation.Tools;
using System.Windows.Forms;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Ustn.Events;

namespace Bentley.MicroStation.Tools
{
	/// <summary>
	/// Abstract, so it is reached only through a subclass; ElementSetToolHelper in this document is
	/// one that adds stored property values.
	/// </summary>
	public abstract class ElementSetToolAdapter : PrimitiveToolAdapter
	{
                #region ElementSetToolAdapter Members

		/// <summary>
		/// Reports 0 and does no install work of its own.
		/// </summary>
		public override int InstallToolImplementation()
		{
			return 0;
		}

		/// <summary>
		/// U1 marshaling passes the boolean across the native boundary as a single byte rather than
		/// the default four-byte Win32 BOOL; the same attribute recurs on every boolean return and
		/// parameter below.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnInstall()
		{
			return true;
		}

		public override void OnPostInstall()
		{
		}

		public override void OnReinitialize()
		{
		}

		/// <summary>
		/// Empty hook; any prompt or state setup for the next step has to come from an override.
		/// </summary>
		public virtual void SetupAndPromptForNextAction()
		{
		}

		public override void OnCleanup()
		{
		}

		/// <summary>
		/// Wraps the native button event in ButtonEventArgs and raises ComplexDynamicsEvent with
		/// this tool as sender. It does no drawing itself and does not call the base method, so any
		/// dynamics output comes only from those event handlers.
		/// </summary>
		public override unsafe void OnComplexDynamics(Bentley.Ustn.MstnButtonEvent* ev)
		{
                    this.raise_ComplexDynamicsEvent(this, new ButtonEventArgs(ev));
		}

		/// <summary>
		/// The redraw hooks OnRedrawInit, OnRedrawOperation, OnResymbolize and OnRedrawComplete do
		/// nothing by default. The two that return int report 0, and canUseCached is left
		/// unwritten.
		/// </summary>
		public virtual unsafe int OnRedrawOperation(Bentley.Ustn.Element.EditElemHandle* el, Bentley.Ustn.ViewContext* context, bool* canUseCached)
		{
			return 0;
		}

		public virtual unsafe void OnResymbolize(Bentley.Ustn.ViewContext* context)
		{
		}

		public virtual unsafe int OnRedrawComplete(Bentley.Ustn.ViewContext* context)
		{
			return 0;
		}

		public virtual unsafe void OnRedrawInit(Bentley.Ustn.ViewContext* context)
		{
		}

		/// <summary>
		/// Data and reset clicks, modifier keys, drag start and end, and motion are passed
		/// unchanged to PrimitiveToolAdapter, so the base class decides what each of them returns.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnDataButton(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return base.OnDataButton(ev);
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnResetButton(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return base.OnResetButton(ev);
		}

		/// <summary>
		/// Does not store source; the HitSource property below keeps returning its constant
		/// whatever is passed here.
		/// </summary>
		public virtual void SetHitSource(Bentley.MicroStation.Tools.HitSource source)
		{
		}

		public virtual void SetLocateCriteria()
		{
		}

		/// <summary>
		/// Accepts every located hit by returning true, and leaves cantAcceptReason untouched, so
		/// no reason text is written.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool OnPostLocate(Bentley.Ustn.HitPath* path, sbyte* cantAcceptReason)
		{
			return true;
		}

		public virtual void SetLocateCursor([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool enableLocate, int cursorId)
		{
		}

		/// <summary>
		/// Returns false for every event without reading it.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool WantAdditionalLocate(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return false;
		}

		/// <summary>
		/// Returns a null HitPath whatever the event, newSearch or complexComponent are, so this
		/// default locates nothing. LocateOneElement is empty and BuildLocateAgenda likewise
		/// returns null.
		/// </summary>
		public virtual unsafe Bentley.Ustn.HitPath* DoLocate(Bentley.Ustn.MstnButtonEvent* ev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool newSearch, int complexComponent)
		{
			return null;
		}

		public virtual unsafe void LocateOneElement(Bentley.Ustn.MstnButtonEvent* ev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool newSearch)
		{
		}

		public virtual unsafe Bentley.Ustn.Element.EditElemHandle* BuildLocateAgenda(Bentley.Ustn.HitPath* path, Bentley.Ustn.MstnButtonEvent* ev)
		{
			return null;
		}

		public virtual unsafe void RemoveAgendaElement(Bentley.Ustn.Element.EditElemHandle* el)
		{
		}

		public virtual void BeginPickElements()
		{
		}

		/// <summary>
		/// Like OnComplexDynamics, this wraps the native viewport pointer in ViewportEventArgs and
		/// raises DecorateScreenEvent. No base call is made, so screen decoration comes only from
		/// those handlers.
		/// </summary>
		public override unsafe void OnDecorateScreen(Bentley.Ustn.Viewport* vp)
		{
                    this.raise_DecorateScreenEvent(this, new ViewportEventArgs(vp));
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool OnModifierKeyTransition([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool wentDown, int key)
		{
			return base.OnModifierKeyTransition(wentDown, key);
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnModelStartDrag(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return base.OnModelStartDrag(ev);
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnModelEndDrag(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return base.OnModelEndDrag(ev);
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override unsafe bool OnModelMotion(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return base.OnModelMotion(ev);
		}

		/// <summary>
		/// GetDragAnchorPoint, BuildDragSelectAgenda and GetDragSelectOverlapMode each return true
		/// without writing to their pointer arguments, so anchorPt and the fence parameters keep
		/// whatever the caller put there.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool GetDragAnchorPoint(Bentley.Ustn._dPoint3d* anchorPt)
		{
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool BuildDragSelectAgenda(Bentley.Ustn.FenceParams* fp, Bentley.Ustn.MstnButtonEvent* ev)
		{
			return true;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool GetDragSelectOverlapMode(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return true;
		}

		/// <summary>
		/// Leaves all four symbology outputs unwritten, so they stay at the values the caller set.
		/// </summary>
		public virtual unsafe void GetDragSelectSymbology(uint* color, uint* fillColor, uint* style, uint* weight, Bentley.Ustn.MstnButtonEvent* ev)
		{
		}

		/// <summary>
		/// Writes nothing to shapePointsP, worldOrigin or worldCorner.
		/// </summary>
		public virtual unsafe void GetBoxPoints(Bentley.Ustn._dPoint3d* shapePointsP, Bentley.MicroStation.Tools.MstnCoordSystem sys, Bentley.Ustn._dPoint3d* worldOrigin, Bentley.Ustn._dPoint3d* worldCorner, Bentley.Ustn.Viewport* vp)
		{
		}

		public virtual void HiliteAgendaEntries([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool changed)
		{
		}

		public virtual void ModifyAgendaEntries()
		{
		}

		public virtual unsafe void BuildAgenda(Bentley.Ustn.MstnButtonEvent* ev)
		{
		}

		/// <summary>
		/// Unlike GetDragAnchorPoint, this returns false. SetAnchorPoint below discards its point,
		/// and the class has no fields, so no anchor is ever held here.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool GetAnchorPoint(Bentley.Ustn._dPoint3d* anchorPt)
		{
			return false;
		}

		public virtual unsafe void SetAnchorPoint(Bentley.Ustn._dPoint3d* anchorPt)
		{
		}

		/// <summary>
		/// SetupForModify and OnModifyComplete return true, and DoFenceClip, OnElementModify and
		/// OnElementModifyClip return 0. None of them touches the element handles, fence parameters
		/// or events passed in.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool SetupForModify(Bentley.Ustn.MstnButtonEvent* ev, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isDynamics)
		{
			return true;
		}

		public virtual int DoFenceClip()
		{
			return 0;
		}

		public virtual unsafe int OnElementModify(Bentley.Ustn.Element.EditElemHandle* el)
		{
			return 0;
		}

		public virtual unsafe int OnElementModifyClip(Bentley.Ustn.Element.EditElemHandle* el, Bentley.Ustn.FenceParams* fp, Bentley.MicroStation.Tools.FenceClipFlags options)
		{
			return 0;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool OnModifyComplete(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return true;
		}

		public virtual void ResetStop()
		{
		}

		/// <summary>
		/// PreModifyAgenda, ModifyAgendaGroup and PostModifyAgenda are empty or return 0.
		/// ModifyAgendaGroup ignores iGroupOp and redraw, as well as the agenda operation and
		/// modify type.
		/// </summary>
		public virtual unsafe void PreModifyAgenda(Bentley.Ustn.MstnButtonEvent* ev, Bentley.MicroStation.Tools.AgendaOperation agendaOp, Bentley.MicroStation.Tools.AgendaModify agendaModify, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isGroupOp)
		{
		}

		public virtual unsafe int ModifyAgendaGroup(Bentley.Ustn.MstnButtonEvent* ev, Bentley.MicroStation.Tools.AgendaOperation agendaOp, Bentley.MicroStation.Tools.AgendaModify agendaModify, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isGroupOp, uint iGroupOp, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool redraw)
		{
			return 0;
		}

		public virtual unsafe void PostModifyAgenda(Bentley.Ustn.MstnButtonEvent* ev, Bentley.MicroStation.Tools.AgendaOperation agendaOp, Bentley.MicroStation.Tools.AgendaModify agendaModify, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isGroupOp)
		{
		}

		/// <summary>
		/// Does no agenda work and reports 0; no method in this class calls any of the locate,
		/// agenda or modify hooks above.
		/// </summary>
		public virtual unsafe int ProcessAgenda(Bentley.Ustn.MstnButtonEvent* ev)
		{
			return 0;
		}

		/// <summary>
		/// Follows the dispose pattern. When t is true, the empty try still reaches
		/// base.Dispose(true) through finally; otherwise base.Dispose(false) runs. The class has no
		/// fields of its own to release.
		/// </summary>
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool t)
		{
			if (t)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		/// <summary>
		/// Each property below returns a fixed value cast from a number and has an empty setter, so
		/// assigning it has no effect until a subclass overrides both accessors. For example,
		/// FenceClipResult still reads as enum value 0 after any assignment.
		/// </summary>
		public virtual Bentley.Ustn.MstnElementSetTool.ClipResult FenceClipResult { get { return ((Bentley.Ustn.MstnElementSetTool.ClipResult)(0)); } set { } }
		public virtual Bentley.MicroStation.Tools.AgendaOperation AgendaOperation { get { return ((Bentley.MicroStation.Tools.AgendaOperation)(0)); } set { } }
		public virtual Bentley.Ustn.MstnElementSetTool.ElemSource PreferredElementSource { get { return ((Bentley.Ustn.MstnElementSetTool.ElemSource)(0)); } set { } }
		/// <summary>
		/// Reads as enum value 1, unlike the zero defaults around it. ElementSetToolHelper starts
		/// its field at 0, so the two classes report different values until the helper's property
		/// is set.
		/// </summary>
		public virtual Bentley.MicroStation.Tools.AgendaModify AgendaModifyType { get { return ((Bentley.MicroStation.Tools.AgendaModify)(1)); } set { } }
		public virtual Bentley.MicroStation.Tools.HitSource HitSource { get { return ((Bentley.MicroStation.Tools.HitSource)(0)); } set { } }
		public virtual Bentley.Ustn.MstnElementSetTool.ElemSource ElemementSource { get { return ((Bentley.Ustn.MstnElementSetTool.ElemSource)(0)); } set { } }
		/// <summary>
		/// Reads 1 here, while the helper's backing field reads 0 until it is assigned.
		/// </summary>
		public virtual uint GroupOperationCount { get { return ((uint)(1)); } set { } }
		/// <summary>
		/// From here on, the boolean flags return true except HiliteFenceElems, FilterAgendaEntries
		/// and IsFenceClip, which return false.
		/// </summary>
		public virtual bool AccurateSnapping { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool UseGroups { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool NeedAcceptPoint { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool NeedPointForDynamics { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool NeedPointForSelection { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool AcceptIdentifiesNext { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool WantDynamics { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		/// <summary>
		/// AllowDragSelect, IsDragSelectActive and AllowFence read as enum value 2, while
		/// AllowSelection reads as 0.
		/// </summary>
		public virtual Bentley.Ustn.MstnElementSetTool.UsesDragSelect AllowDragSelect { get { return ((Bentley.Ustn.MstnElementSetTool.UsesDragSelect)(2)); } set { } }
		public virtual Bentley.Ustn.MstnElementSetTool.UsesDragSelect IsDragSelectActive { get { return ((Bentley.Ustn.MstnElementSetTool.UsesDragSelect)(2)); } set { } }
		public virtual Bentley.Ustn.MstnElementSetTool.UsesFence AllowFence { get { return ((Bentley.Ustn.MstnElementSetTool.UsesFence)(2)); } set { } }
		public virtual Bentley.Ustn.MstnElementSetTool.UsesSelection AllowSelection { get { return ((Bentley.Ustn.MstnElementSetTool.UsesSelection)(0)); } set { } }
		public virtual bool HiliteFenceElems { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return false; } set { } }
		public virtual bool FilterAgendaEntries { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return false; } set { } }
		public virtual bool IsModifyOriginal { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool IsFenceOverlap { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		public virtual bool IsFenceClip { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return false; } set { } }
		public virtual bool CheckStop { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return true; } set { } }
		#endregion
	}
}
