/*
 * Declares native entry points for a component-view library, the host application and the C/C++
 * runtime, together with helpers that read and write native structures by fixed byte offsets. The
 * structures handled this way are element handles, a transient-element container and its
 * element-info vector, scoped strings, and a managed string kept reachable through a GCHandle
 * stored in native memory. The rest drives module start-up and shutdown: a reference-counted lock,
 * exit-callback lists allocated as 128-byte blocks, and an interlocked counter of domains that
 * decides when final teardown runs. Initialize stores an error message in the rooted string before
 * each risky step, so a failure is reported with that text. The rooted string must be created by
 * LanguageSupport_Construct before any Assign or Get, and released with LanguageSupport_Destroy.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using Bentley.ComponentView;

internal partial class Module1
{
	/// <summary>
	/// Starts at 0 and is swapped to 1 by DomainUnload with Interlocked.Exchange, so only the first
	/// unload notification runs the exit callbacks. ResetUninitialized puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int isUninitialized;

	/// <summary>
	/// Progress marker for per-app-domain setup. Only ResetPerAppDomainState writes it here,
	/// setting it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress.State perAppDomainState;

	/// <summary>
	/// Cleared by ResetIsDefaultDomain. No code shown here sets it to true.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static b.Progress.State nativeState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so an unload that arrives before initialization
	/// finished runs no exit callbacks and leaves the domain counter alone.
	/// </summary>
	[FixedAddressValueType]
	internal static int isInitialized;

	[FixedAddressValueType]
	internal static b.Progress.State vtablesState;

	[FixedAddressValueType]
	internal static b.Progress.State perProcessState;

	/// <summary>
	/// Entry count recorded for the app-domain exit list. _initatexit_app_domain sets it to 32 for
	/// a 128-byte block, which is 4 bytes per entry, the same pointer width the offset helpers
	/// below use.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Encoded start of the app-domain exit list. It is stored as the result of _encode_pointer, so
	/// it must go through _decode_pointer before it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Encoded end of the used part of the exit list. It is set equal to the start on allocation,
	/// so a fresh list holds no callbacks.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the lock object. Zero means no handle; GetLockHandle turns a nonzero
	/// value back into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Balanced by AddLockRef (+1) and ReleaseLockRef (−1). When it drops to 0, ReleaseLockRef
	/// calls hw(). AddLockRef resets it to 0 whenever it has to create a new lock object.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockRefCount;

	/// <summary>
	/// componentview.dll exports. Every one except componentView_createContext takes, as its last
	/// argument, the context pointer that createContext returns. Queries named is... return int,
	/// not bool.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setZoomFactor", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setZoomFactor(double zoomFactor, ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setIsolateOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setIsolateOff(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_clearFeatured", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_clearFeatured(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setHiliteOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setHiliteOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setView", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setView(int iView, bool selectView, ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_suspendViewUpdates", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_suspendViewUpdates(bool suspendUpdates, ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_isModelTransparencyOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_isModelTransparencyOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setModelTransparencyOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setModelTransparencyOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setHiliteOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setHiliteOff(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_undoSelect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_undoSelect(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setSelectOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setSelectOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_isIsolateOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_isIsolateOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setModelTransparencyOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setModelTransparencyOff(ComponentViewContext* context);

	/// <summary>
	/// displayPath is the kind of pointer mdlDisplayPath_new returns. The colour is passed packed
	/// in one int and the transparency as a separate int.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setFeaturedPath", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_setFeaturedPath(DisplayPath* displayPath, int rgbColor, int transparency, ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setIsolateOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setIsolateOn(ComponentViewContext* context);

	/// <summary>
	/// Hands back a context obtained from componentView_createContext. The int status is returned
	/// to the caller and is not checked here.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_releaseContext", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_releaseContext(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_deselect", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_deselect(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_isSelectOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_isSelectOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_isZoomOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_isZoomOn(ComponentViewContext* context);

	/// <summary>
	/// The only componentView entry that takes no context. It produces the context every other call
	/// in this group needs.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_createContext", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern ComponentViewContext* componentView_createContext();

	/// <summary>
	/// Writes into a caller-owned int buffer. The declaration carries no length, so the buffer size
	/// has to match what the native side writes.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_getViews", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_getViews(int* views, ComponentViewContext* context);

	/// <summary>
	/// Returns an int status. Activation is a call separate from creation, so a newly created
	/// context is not assumed to be active.
	/// </summary>
	[DllImport(@"componentview.dll", EntryPoint = @"componentView_activateContext", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_activateContext(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setSelectOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setSelectOff(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_isHiliteOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern int componentView_isHiliteOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setZoomOn", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setZoomOn(ComponentViewContext* context);

	[DllImport(@"componentview.dll", EntryPoint = @"componentView_setZoomOff", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static unsafe extern void componentView_setZoomOff(ComponentViewContext* context);

	/// <summary>
	/// ReliabilityContract(WillNotCorruptState, Cer.Success) allows this call inside constrained
	/// execution regions. SuppressUnmanagedCodeSecurity skips the per-call security stack walk. The
	/// atexit initializers use this function to store list pointers in encoded form.
	/// </summary>
	[DllImport("MSVCR80.dll", EntryPoint = "_encode_pointer", CallingConvention = CallingConvention.Cdecl)]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* _encode_pointer(void* p0);

	/// <summary>
	/// Reverses _encode_pointer. Each encoded exit-list pointer has to pass through this before it
	/// is used as an address.
	/// </summary>
	[DllImport("MSVCR80.dll", EntryPoint = "_decode_pointer", CallingConvention = CallingConvention.Cdecl)]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* _decode_pointer(void* p0);

	[DllImport("MSVCR80.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* _encoded_null();

	/// <summary>
	/// Host and runtime entry points. SetLastError = true makes the marshaller capture the thread's
	/// last Win32 error after each call, which Marshal.GetLastWin32Error can read.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.DgnModelRef* mdlModelRef_getActive();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern mdlDesc* mdlSystem_findMdlDesc(sbyte* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* @new(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void delete(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlSystem_getenv(sbyte* p0, sbyte* p1, uint p2);

	/// <summary>
	/// ThisCall passes the first argument as the object pointer. p0 is the string being constructed
	/// in caller-provided memory, and StdString_Destroy must later run on that same memory.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern std.q* StdString_Construct(std.q* p0, sbyte* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern std.q* StdString_Construct(std.q* p0, std.q* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void StdString_Destroy(std.q* p0);

	/// <summary>
	/// Gives the character buffer of a native string. LogicError_What uses it on the string member
	/// inside a logic_error.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern sbyte* StdString_CStr(std.q* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int __CxxDetectRethrow(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern mdlDesc* mdlSystem_createMdlProcess(sbyte* p0, int p1);

	/// <summary>
	/// StdCall, unlike the Cdecl runtime helpers around it.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* mdlSystem_setFunction(int p0, void* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void DeleteArray(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.DgnCache* mdlModelRef_getCache(Bentley.Ustn.DgnModelRef* p0);

	/// <summary>
	/// Takes the address of the descriptor slot rather than the descriptor itself.
	/// ElemHandle_ClearElementDescr passes the slot at offset 12 of an element handle.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void mdlElmdscr_freeAll(msElementDescr** p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	/// <summary>
	/// ThisCall destructor. RedrawContext_Destroy routes through it by treating a redraw context as
	/// a view context.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void ViewContext_Destroy(Bentley.Ustn.ViewContext* p0);

	/// <summary>
	/// View-context members, all ThisCall, with the context as p0.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int ViewContext_PushModelRef(Bentley.Ustn.ViewContext* p0, Bentley.Ustn.DgnModelRef* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int ViewContext_VisitElement(Bentley.Ustn.ViewContext* p0, Bentley.Ustn.Element.ElemHandle* p1, Bentley.Ustn.SymbologyOverrides* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.Viewport* ViewContext_GetViewport(Bentley.Ustn.ViewContext* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.IPickGeom* ViewContext_GetPick(Bentley.Ustn.ViewContext* p0);

	/// <summary>
	/// Constructs a mark in caller memory p0 bound to context p1. ModelRefMark_Destroy releases it.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.ViewContext.ModelRefMark* ModelRefMark_Construct(Bentley.Ustn.ViewContext.ModelRefMark* p0, Bentley.Ustn.ViewContext* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void ModelRefMark_Destroy(Bentley.Ustn.ViewContext.ModelRefMark* p0);

	/// <summary>
	/// Builds a redraw context in caller memory. RedrawContext_DoRedraw then runs a pass with a
	/// draw mode, a purpose and an operation; p4 is an int out-slot.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.RedrawContext* RedrawContext_Construct(Bentley.Ustn.RedrawContext* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int RedrawContext_DoRedraw(Bentley.Ustn.RedrawContext* p0, MstnDrawMode p1, DrawPurpose p2, Bentley.Ustn.IRedrawOperation* p3, int* p4);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void ElemHandle_ReleaseElementRef(Bentley.Ustn.Element.ElemHandle* p0);

	/// <summary>
	/// Returns the manager pointer that the add and drop transient-handler calls take as p0. Each
	/// handler added should be dropped with the same pointer.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.IViewManager* ViewManager_GetManager();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void ViewManager_AddViewTransientHandler(Bentley.Ustn.IViewManager* p0, Bentley.Ustn.IViewTransients* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void ViewManager_DropViewTransientHandler(Bentley.Ustn.IViewManager* p0, Bentley.Ustn.IViewTransients* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int Viewport_GetViewNumber(Bentley.Ustn.Viewport* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern mdlDesc* mdlSystem_setCurrMdlDesc(mdlDesc* p0);

	/// <summary>
	/// Three overloads build a native exception in caller memory p0: a copy, one from a C string
	/// pointer, and a default. StdException_Destroy pairs with each of them.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern std.exception* StdException_Construct(std.exception* p0, std.exception* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern std.exception* StdException_Construct(std.exception* p0, sbyte** p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern std.exception* StdException_Construct(std.exception* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void StdException_Destroy(std.exception* p0);

	/// <summary>
	/// Returns an int result for a rights check on a file. MessageDestination selects where any
	/// message goes.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlDgnFileObj_checkRights(Bentley.DgnFile* p0, uint p1, MessageDestination p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void mdlInput_sendKeyin(sbyte* p0, int p1, int p2, sbyte* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.DgnFile* mdlDgnFileObj_getMasterFile();

	/// <summary>
	/// C heap pair with a 32-bit size. Memory from malloc goes back through free, not delete.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* malloc(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void free(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_getModelFlag(Bentley.Ustn.DgnModelRef* p0, int p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern DisplayPath* mdlDisplayPath_new(Bentley.IElementRef* p0, Bentley.Ustn.DgnModelRef* p1);

	/// <summary>
	/// Narrowing conversion into p0 with a uint capacity p2. mdlCnv_convertMultibyteToUnicode goes
	/// the other way with int lengths.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern sbyte* MSWCharToChar(sbyte* p0, char* p1, uint p2);

	/// <summary>
	/// Iterator protocol: create through a pointer-to-pointer, step with getNext, and release with
	/// free, which also takes the pointer-to-pointer.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.DgnModelRef* mdlModelRefIterator_getNext(modelRefIterator* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_isSheet(Bentley.Ustn.DgnModelRef* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int mdlWindow_getSelectedViewIndex();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_getRange(Bentley.Ustn.DgnModelRef* p0, _dVector3d* p1, int p2, transform* p3, int p4);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlCnv_convertMultibyteToUnicode(sbyte* p0, int p1, char* p2, int p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_is3D(Bentley.Ustn.DgnModelRef* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern int mdlView_isActive(int p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.DgnFile* mdlModelRef_getDgnFile(Bentley.Ustn.DgnModelRef* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void mdlWindow_destroyIcon(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void dlmSystem_mdlFree(void* p0);

	/// <summary>
	/// Builds an icon from raw bytes plus two int parameters. mdlWindow_destroyIcon releases the
	/// result.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* mdlWindow_generateIconFromData(byte* p0, int p1, int p2);

	/// <summary>
	/// Fills an int and a byte pointer through out-parameters from a cache and a wide-character
	/// name. The int result is a status.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int LoadCachedIcon(int* p0, byte** p1, Bentley.DgnCache* p2, char* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRefIterator_free(modelRefIterator** p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRefIterator_create(modelRefIterator** p0, Bentley.Ustn.DgnModelRef* p1, int p2, int p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.DgnCache* dgnFileObj_getNonModelCache(Bentley.DgnFile* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_isReference(Bentley.Ustn.DgnModelRef* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern ulong elementRef_getElemID(Bentley.IElementRef* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern msElementUnion* ElemHandle_GetElement(Bentley.Ustn.Element.ElemHandle* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern Bentley.Ustn.Element.Handler* ElemHandle_GetHandler(Bentley.Ustn.Element.ElemHandle* p0, Bentley.Ustn.Element.MissingHandlerPermissions p1);

	/// <summary>
	/// MarshalAs(U1) marshals the native one-byte bool. Without it the marshaller would read a
	/// four-byte BOOL.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe extern bool Handler_IsSupportedOperation(Bentley.Ustn.Element.Handler* p0, Bentley.Ustn.Element.ElemHandle* p1, Bentley.Ustn.Element.SupportOperation p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int mdlModelRef_getFileName(Bentley.Ustn.DgnModelRef* p0, sbyte* p1, int p2);

	/// <summary>
	/// Declared with MethodImpl Unmanaged and PreserveSig and no DllImport attribute, so the
	/// signature is used exactly as written.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* _getFiberPtrId();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	/// <summary>
	/// Overloads used by Initialize to turn a failure into a module-load exception carrying the
	/// message from the rooted string. One overload also takes the inner exception.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0, System.Exception p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void AbortModuleLoad();

	/// <summary>
	/// Used by Cleanup when teardown itself throws, so both the original and the teardown exception
	/// are reported.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowNestedModuleLoadException(System.Exception p0, System.Exception p1);

	/// <summary>
	/// InitializeUninitializer registers DomainUnload through this call.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUninitializer(System.EventHandler p0);

	/// <summary>
	/// Called by UninitializeDefaultDomain only when ea is set.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	/// <summary>
	/// Lays out a 4-byte-pointer element handle by offset: 0 holds the element ref, 4 is zeroed, 8
	/// holds the model ref, 12 is the descriptor slot (zeroed), 16 is zeroed, byte 20 records
	/// whether elRef is non-null, and byte 21 is the descriptor-ownership flag (cleared). For
	/// example, elRef = null gives byte 20 = 0, and any non-null elRef gives 1.
	/// </summary>
	internal static unsafe void ElemHandle_Construct(Bentley.Ustn.Element.ElemHandle* e, Bentley.IElementRef* elRef, Bentley.Ustn.DgnModelRef* modelRef)
	{
		*(int*)(e) = (int)(elRef);
		*(int*)((nint)e + (nint)4) = 0;
		*(int*)((nint)e + (nint)8) = (int)(modelRef);
		*(int*)((nint)e + (nint)12) = 0;
		int s;
		if (!((nint)(elRef) != (nint)0))
		{
			s = 0;
		}
		else
		{
			s = 1;
		}
		*(sbyte*)((nint)e + (nint)20) = (sbyte)(s);
		*(sbyte*)((nint)e + (nint)21) = 0;
		*(int*)((nint)e + (nint)16) = 0;
	}

	/// <summary>
	/// The message string of a logic_error sits at offset 12. This returns that string's character
	/// buffer as given by StdString_CStr.
	/// </summary>
	internal static unsafe sbyte* LogicError_What(std.logic_error* e)
	{
		return StdString_CStr((std.q*)((nint)e + (nint)12));
	}

	/// <summary>
	/// Offset 12 is the descriptor slot. When it is non-null and ownership byte 21 is set,
	/// mdlElmdscr_freeAll releases the chain and the flag is cleared. The slot is zeroed either
	/// way, so a descriptor that is not owned is dropped without being freed. A second call finds
	/// the slot zero and does nothing.
	/// </summary>
	internal static unsafe void ElemHandle_ClearElementDescr(Bentley.Ustn.Element.ElemHandle* e)
	{
		Bentley.Ustn.Element.ElemHandle* s = (Bentley.Ustn.Element.ElemHandle*)((nint)e + (nint)12);
		if ((nint)(void*)*(int*)s != 0)
		{
			if (0 != *(byte*)((nint)e + (nint)21))
			{
				mdlElmdscr_freeAll((msElementDescr**)s);
				*(sbyte*)((nint)e + (nint)21) = 0;
			}
			*(int*)s = 0;
		}
	}

	/// <summary>
	/// Clears the descriptor first, then releases the element ref only when offset 4 is nonzero
	/// (ElemHandle_Construct sets it to 0), and finally calls ew(e).
	/// </summary>
	internal static unsafe void ElemHandle_Destroy(Bentley.Ustn.Element.ElemHandle* e)
	{
		ElemHandle_ClearElementDescr(e);
		if ((nint)(void*)*(int*)((nint)e + (nint)4) != 0)
		{
			ElemHandle_ReleaseElementRef(e);
		}
		ew(e);
	}

	/// <summary>
	/// Same effect as ElemHandle_Destroy.
	/// </summary>
	internal static unsafe void ElemHandle_Release(Bentley.Ustn.Element.ElemHandle* e)
	{
		ElemHandle_Destroy(e);
	}

	/// <summary>
	/// The element-info vector starts at offset 4. Each PopBack moves its end back one 4-byte entry
	/// until Size reports 0; for example, size 3 takes three pops. Storage is kept, so capacity
	/// survives a reset. Offsets 20 and 24 are then zeroed; 24 is the cache pointer compared in
	/// OnCacheUnload.
	/// </summary>
	internal static unsafe void TransientContainer_Reset(TransientContainer* e)
	{
		TransientContainer* s = (TransientContainer*)((nint)e + (nint)4);
		while ((byte)(ElmInfoVector_Size((std.u*)s) == 0u ? 1 : 0) == 0)
		{
			ElmInfoVector_PopBack((std.u*)s);
		}
		*(int*)((nint)e + (nint)20) = 0;
		*(int*)((nint)e + (nint)24) = 0;
	}

	/// <summary>
	/// Resets only when the cache pointer stored at offset 24 equals dgnCache, so unloading some
	/// other cache leaves the container's entries alone. A null dgnCache matches a container whose
	/// field is 0, such as one just reset.
	/// </summary>
	internal static unsafe void TransientContainer_OnCacheUnload(TransientContainer* e, Bentley.DgnCache* dgnCache)
	{
		if (!((nint)(uint)*(int*)((nint)e + (nint)24) != (nint)(dgnCache)))
		{
			TransientContainer_Reset(e);
		}
	}

	/// <summary>
	/// Casts the redraw context to a view context. The call relies on a RedrawContext starting with
	/// the ViewContext layout.
	/// </summary>
	internal static unsafe void RedrawContext_Destroy(Bentley.Ustn.RedrawContext* e)
	{
		ViewContext_Destroy((Bentley.Ustn.ViewContext*)e);
	}

	/// <summary>
	/// The transientContainer_ functions and handleCacheUnload do nothing while av is null, so they
	/// can be called before or after av exists.
	/// </summary>
	internal static unsafe void transientContainer_clear()
	{
		if (0 != (nint)av)
		{
			TransientContainer_Reset(av);
		}
	}

	internal static unsafe void transientContainer_addElement(msElementDescr* eldscr)
	{
		if (0 != (nint)av)
		{
			fc(av, (msElementDescr*)(eldscr));
		}
	}

	/// <summary>
	/// Unlike TransientContainer_Reset, this frees the vector's storage through ElmInfoVector_Tidy
	/// and leaves all three of its pointers zero.
	/// </summary>
	internal static unsafe void TransientContainer_Destroy(TransientContainer* e)
	{
		ElmInfoVector_Tidy((std.u*)((nint)e + (nint)4));
	}

	internal static unsafe void handleCacheUnload(Bentley.DgnCache* dgnCache)
	{
		if (0 != (nint)av)
		{
			TransientContainer_OnCacheUnload(av, dgnCache);
		}
	}

	internal static unsafe void transientContainer_drawNormal()
	{
		if (0 != (nint)av)
		{
			fd(av, 0);
		}
	}

	/// <summary>
	/// The vector keeps three pointers at offsets 4 (first), 8 (last used) and 12 (end of storage),
	/// with 4-byte elements. Destroy only frees storage; it runs nothing per element.
	/// </summary>
	internal static unsafe void ElmInfoVector_Destroy(std.u* e)
	{
		ElmInfoVector_Tidy((std.u*)(e));
	}

	/// <summary>
	/// Moves the last pointer back by 4. Calling it on an empty vector changes nothing, because
	/// Size is checked first.
	/// </summary>
	internal static unsafe void ElmInfoVector_PopBack(std.u* e)
	{
		if ((byte)(ElmInfoVector_Size((std.u*)(e)) == 0u ? 1 : 0) == 0)
		{
			*(int*)((nint)e + (nint)8) = (int)((nuint)(*(uint*)((nint)e + (nint)8)) - 4u);
		}
	}

	/// <summary>
	/// Computed as (end of storage − first) / 4. For example, first 0x1000 and end 0x1020 give 0x20
	/// &gt;&gt; 2 = 8. A null first pointer gives 0 regardless of the other fields.
	/// </summary>
	internal static unsafe uint ElmInfoVector_Capacity(std.u* e)
	{
		uint s = (uint)(*(int*)((nint)e + (nint)4));
		int t;
		if (0u == s)
		{
			t = 0;
		}
		else
		{
			t = (*(int*)((nint)e + (nint)12) - (int)(s)) >> 2;
		}
		return (uint)(t);
	}

	/// <summary>
	/// Computed as (last − first) / 4. For example, first 0x1000 and last 0x100C give 12 &gt;&gt; 2
	/// = 3. It is 0 when no storage has been allocated.
	/// </summary>
	internal static unsafe uint ElmInfoVector_Size(std.u* e)
	{
		uint s = (uint)(*(int*)((nint)e + (nint)4));
		int t;
		if (0u == s)
		{
			t = 0;
		}
		else
		{
			t = (*(int*)((nint)e + (nint)8) - (int)(s)) >> 2;
		}
		return (uint)(t);
	}

	/// <summary>
	/// All three pointers are zeroed first, so a request for 0 returns false and leaves a valid
	/// empty vector. 0x3fffffff is the largest count whose byte size (count × 4 = 0xFFFFFFFC) fits
	/// in 32 bits; a larger count calls fr() before allocation.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ElmInfoVector_Buy(std.u* e, uint _Capacity)
	{
		*(int*)((nint)e + (nint)4) = 0;
		*(int*)((nint)e + (nint)8) = 0;
		*(int*)((nint)e + (nint)12) = 0;
		if (0u == _Capacity)
		{
			return false;
		}
		if (0x3fffffffu < _Capacity)
		{
			fr();
		}
		// After fx allocates, first and last both point at the new block, so the vector is empty.
		// End of storage is first + capacity × 4; for example, capacity 8 gives first + 32.
		TransientElmInfo* s = fx((uint)(_Capacity), 0);
		*(int*)((nint)e + (nint)4) = (int)(s);
		*(int*)((nint)e + (nint)8) = (int)(s);
		*(int*)((nint)e + (nint)12) = (int)((int)(_Capacity) * 4u + (nint)s);
		return true;
	}

	/// <summary>
	/// Frees the block with delete only when first is non-null, then zeroes all three pointers. A
	/// repeated call finds first zero and frees nothing.
	/// </summary>
	internal static unsafe void ElmInfoVector_Tidy(std.u* e)
	{
		uint s = (uint)(*(int*)((nint)e + (nint)4));
		if (0u != s)
		{
			delete((uint*)(s));
		}
		*(int*)((nint)e + (nint)4) = 0;
		*(int*)((nint)e + (nint)8) = 0;
		*(int*)((nint)e + (nint)12) = 0;
	}

	/// <summary>
	/// ft writes _Count copies of *_Val starting at _Ptr. The return value is one past the last
	/// written entry, _Ptr + _Count × 4; for example, a count of 3 gives _Ptr + 12.
	/// </summary>
	internal static unsafe TransientElmInfo* ElmInfoVector_FillN(std.u* e, TransientElmInfo* _Ptr, uint _Count, TransientElmInfo* _Val)
	{
		ft((TransientElmInfo*)(_Ptr), (uint)(_Count), (TransientElmInfo*)(_Val), (std.v*)(e));
		return (TransientElmInfo*)((int)(_Count * 4u) + (nint)_Ptr);
	}

	/// <summary>
	/// Ignores the element count and releases with delete, matching the release done in
	/// ElmInfoVector_Tidy.
	/// </summary>
	internal static unsafe void ElmInfoAllocator_Deallocate(std.v* e, TransientElmInfo* _Ptr, uint __unnamed001)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Forwards to ga, passing the vector reinterpreted as its allocator. The result is ga's return
	/// value.
	/// </summary>
	internal static unsafe TransientElmInfo* ElmInfoVector_UninitializedCopy(std.u* e, TransientElmInfo* _First, TransientElmInfo* _Last, TransientElmInfo* _Ptr)
	{
		return ga((TransientElmInfo*)(_First), (TransientElmInfo*)(_Last), (TransientElmInfo*)(_Ptr), (std.v*)(e));
	}

	/// <summary>
	/// The filter is split on commas and spaces with empty entries removed. For example, "a, b"
	/// becomes ["a", "b"], while " , ," yields nothing. When nothing remains, the parameter is left
	/// untouched, so an earlier value survives. A null or empty filter also changes nothing.
	/// </summary>
	internal static void SetBrowserTreeFilter(string filter, Bentley.Collections.IExtendedParameters extendedParameters)
	{
		if (!string.IsNullOrEmpty(filter))
		{
			string[] names;
			names = ((string) filter).Split(new char[]{',', ' '}, System.StringSplitOptions.RemoveEmptyEntries);
			if (names.Length > 0)
			{
				extendedParameters[Bentley.EC.Controls.ECBrowser.ECBrowserTreeSupplierFilter] = names;
			}
		}
	}

	/// <summary>
	/// A nonzero byte at offset 4 makes the result IntPtr.Zero. Otherwise the rooted string at
	/// offset 8 is converted to ANSI in HGlobal memory on first use and cached at offset 12. Later
	/// calls return the cached pointer without converting again. A null string converts to
	/// IntPtr.Zero, which caches nothing, so the next call tries again.
	/// </summary>
	internal static unsafe nint ScopedString_GetAnsiPointer(Bentley.Interop.ScopedString* e)
	{
		if (0 != *(byte*)((nint)e + (nint)4))
		{
			return System.IntPtr.Zero;
		}
		else if (0 == *(int*)((nint)e + (nint)12))
		{
			nint s = Marshal.StringToHGlobalAnsi(GcRootString_Get((ag*)((nint)e + (nint)8)));
			*(int*)((nint)e + (nint)12) = (int)(s);
		}
		return (System.IntPtr)(*(int*)((nint)e + (nint)12));
	}

	/// <summary>
	/// Checks the same offset-4 flag, then reinterprets the cached ANSI pointer as a C string. It
	/// returns null in the flagged case.
	/// </summary>
	internal static unsafe sbyte* ScopedString_GetCharPointer(Bentley.Interop.ScopedString* e)
	{
		if (0 != *(byte*)((nint)e + (nint)4))
		{
			return null;
		}
		System.IntPtr result;
		result = ScopedString_GetAnsiPointer((Bentley.Interop.ScopedString*)(e));
		return ((sbyte*)(void*)result);
	}

	/// <summary>
	/// Returns null when no connection filter is stored in the parameters. Otherwise it returns the
	/// first entry of the filter's Criteria, or null when Criteria is empty. The enumerator is
	/// disposed in the finally block even if MoveNext throws. The cast of extendedParameters throws
	/// InvalidCastException if the object does not implement that interface.
	/// </summary>
	internal static Bentley.ECSystem.Repository.RepositoryConnection GetFirstFilterConnection(Bentley.Collections.IExtendedParameters extendedParameters)
	{
		System.Collections.Generic.IEnumerator<Bentley.ECSystem.Repository.RepositoryConnection> filterCriteriaEnumerator ;
		Bentley.ECSystem.RepositoryConnectionFilter connectionFilter;
		Bentley.ECSystem.Repository.RepositoryConnection connection = null;
		connectionFilter = null;
		Bentley.Collections.NamedValueAccessor<Bentley.ECSystem.RepositoryConnectionFilter, Bentley.ECSystem.RepositoryConnectionFilter>.TryGetFrom((Bentley.Collections.IReadAndRemoveNamedValues<object>) extendedParameters, out connectionFilter);
		if (null == (object) connectionFilter)
		{
			return null;
		}
		filterCriteriaEnumerator = ((System.Collections.Generic.IEnumerable<Bentley.ECSystem.Repository.RepositoryConnection>) connectionFilter.Criteria).GetEnumerator();
		try
		{
			if (filterCriteriaEnumerator.MoveNext())
			{
				connection = (Bentley.ECSystem.Repository.RepositoryConnection) filterCriteriaEnumerator.Current;
			}
		}
		finally
		{
			if (filterCriteriaEnumerator != null)
			{
				filterCriteriaEnumerator.Dispose();
			}
		}
		return connection;
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its value as a 32-bit int at e. The
	/// handle stays allocated until GcRootString_Destroy frees it, so each Construct needs a
	/// matching Destroy.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe ag* GcRootString_Construct(ag* e)
	{
		System.IntPtr ptrToObj = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(int*)(e) = (int)(void*)(ptrToObj);
		return e;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. The slot then holds 0, which is not a valid handle for
	/// Assign or Get.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe void GcRootString_Destroy(ag* e)
	{
		System.IntPtr ptrToObj = new System.IntPtr(*(int*)(e));
		GCHandle gch = (GCHandle)ptrToObj;
		gch.Free();
		*(int*)(e) = 0;
	}

	/// <summary>
	/// Replacing Target keeps the new string reachable from native memory without allocating
	/// another handle.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe ag* GcRootString_Assign(ag* e, string t)
	{
		System.IntPtr ptrToObj = new System.IntPtr(*(int*)(e));
		GCHandle gch = (GCHandle)ptrToObj;
		gch.Target = (object)t;
		return e;
	}

	/// <summary>
	/// Returns the current target. The result is null until Assign has stored a string.
	/// </summary>
	internal static unsafe string GcRootString_Get(ag* e)
	{
		System.IntPtr ptrToObj = new System.IntPtr(*(int*)(e));
		GCHandle gch = (GCHandle)ptrToObj;
		return (string)gch.Target;
	}

	/// <summary>
	/// The result depends only on the two reason values. If the dllmain reason equals
	/// uint.MaxValue, it returns true. Otherwise, if the vcclrit reason is not uint.MaxValue, it
	/// returns true. Otherwise it returns true only when the dllmain reason is neither 0 nor 1. For
	/// example, a dllmain reason of 1 with a vcclrit reason of uint.MaxValue gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSafeToLoad()
	{
		int s;
		if (uint.MaxValue == __native_dllmain_reason)
		{
			s = 0;
		}
		else
		{
			s = 1;
		}
		if ((byte)(s) == 0)
		{
			return true;
		}
		int t;
		if (uint.MaxValue == __native_vcclrit_reason)
		{
			t = 0;
		}
		else
		{
			t = 1;
		}
		if ((byte)(t) != 0)
		{
			return true;
		}
		int e;
		if ((byte)(1u == __native_dllmain_reason ? 1 : 0) == 0 && (byte)(0u == __native_dllmain_reason ? 1 : 0) == 0)
		{
			e = 1;
		}
		else
		{
			e = 0;
		}
		return (byte)(e) != 0;
	}

	/// <summary>
	/// Takes no action on cookie and returns 0. The KeepAlive call only gives the method a body.
	/// </summary>
	internal static unsafe int DoNothingCallback(void* cookie)
	{
		System.GC.KeepAlive((object)int.MaxValue);
		return 0;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is true when gs() holds and du is false, or when
	/// gt() holds, dw is false and the native start-up state is 0. UninitializeDefaultDomain clears
	/// du and dw, so afterwards it can report true again.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInitialization()
	{
		int e;
		if (gs() && !du || gt() && !dw && 0 == (int)__native_startup_state)
		{
			e = 1;
		}
		else
		{
			e = 0;
		}
		return (byte)(e) != 0;
	}

	/// <summary>
	/// The Reset methods each zero one piece of start-up state, so a later start-up pass sees that
	/// step as not yet done.
	/// </summary>
	internal static void ResetInitialized()
	{
		isInitialized = 0;
	}

	internal static void ResetUninitialized()
	{
		isUninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetVtablesState()
	{
		vtablesState = 0;
	}

	internal static void ResetNativeState()
	{
		nativeState = 0;
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = 0;
	}

	internal static void ResetPerAppDomainState()
	{
		perAppDomainState = 0;
	}

	/// <summary>
	/// The message is stored in the rooted string at e before gv() runs, so a handler that reads e
	/// after a failure here reports this step.
	/// </summary>
	internal static unsafe void InitializeDefaultAppDomain(b.LanguageSupport* e)
	{
		GcRootString_Assign((ag*)(e), "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		gv();
	}

	/// <summary>
	/// Stores its failure message first, then registers DomainUnload so the unload events run the
	/// exit callbacks.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe void InitializeUninitializer(b.LanguageSupport* e)
	{
		GcRootString_Assign((ag*)(e), "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new System.EventHandler(DomainUnload));
	}

	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callback and clears du. If ea is set, it also runs _cexit, returns the native
	/// start-up state to 0 and clears ea, so _cexit runs at most once per set of ea. It then clears
	/// dw. cookie is ignored and the result is always 0.
	/// </summary>
	internal static unsafe int UninitializeDefaultDomain(void* cookie)
	{
		_exit_callback();
		du = false;
		if (ea)
		{
			_cexit();
			__native_startup_state = 0;
			ea = false;
		}
		dw = false;
		return 0;
	}

	/// <summary>
	/// PrePrepareMethod and the reliability contract let this run during unload without on-demand
	/// preparation. The Interlocked.Exchange returns the old value, so only the first caller after
	/// initialization sees 0 and continues.
	/// </summary>
	[PrePrepareMethod()]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, System.EventArgs arguments)
	{
		if (0 != isInitialized && 0 == Interlocked.Exchange(ref isUninitialized, 1))
		{
			// Every domain that ran Initialize incremented dx. For example, with two domains, the
			// first unload brings dx to 1 and the second brings it to 0, and only that last one
			// calls hm().
			bool isLastDomainToUnload = 0 == Interlocked.Decrement(ref dx);
			_app_exit_callback();
			if (isLastDomainToUnload)
			{
				hm();
			}
		}
	}

	/// <summary>
	/// Undoes the increment made in Initialize with the same last-domain test as DomainUnload, but
	/// without the once-only guard. Any exception raised during cleanup is reported together with
	/// innerException; the untyped catch passes null for exceptions the typed catch does not
	/// receive.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough()]
	internal static unsafe void Cleanup(b.LanguageSupport* e, System.Exception innerException)
	{
		try
		{
			bool isLastDomainToUnload = 0 == Interlocked.Decrement(ref dx);
			RunAppExitCallback();
			if (isLastDomainToUnload)
			{
				hm();
			}
		}
		catch (System.Exception exceptionObj)
		{
			System.Exception _exceptionObj;
			_exceptionObj = exceptionObj;
			ThrowNestedModuleLoadException((innerException), (_exceptionObj));
		}
		catch
		{
			ThrowNestedModuleLoadException((innerException), (System.Exception) null);
		}
	}

	/// <summary>
	/// isEccErrorAllowed becomes true exactly when dx has been incremented, so Cleanup undoes only
	/// increments that actually happened.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough()]
	internal static unsafe void Initialize(b.LanguageSupport* e)
	{
		bool isEccErrorAllowed = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Stored before any other step, so a failure in the increment or in hj(e) is reported
			// with this text unless a later step replaces it.
			GcRootString_Assign((ag*)(e), "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			// An empty try with the work in finally: the CLR does not interrupt a finally block
			// with a thread abort, so the increment and the flag are set together or not at all.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref dx);
				isEccErrorAllowed = true;
			}
			hj(e);
		}
		catch (System.Exception exceptionObj)
		{
			// Cleanup runs first, then the message read back from e is thrown as a module-load
			// exception with the original exception as inner.
			if (isEccErrorAllowed)
			{
				Cleanup(e, exceptionObj);
			}
			System.Exception _exceptionObj;
			_exceptionObj = exceptionObj;
			ThrowModuleLoadException(GcRootString_Get((ag*)(e)), _exceptionObj);
		}
		catch
		{
			if (isEccErrorAllowed)
			{
				Cleanup(e, null);
			}
			ThrowModuleLoadException(GcRootString_Get((ag*)(e)), (System.Exception) null);
		}
	}

	/// <summary>
	/// LanguageSupport starts with the rooted-string slot, so constructing it allocates the
	/// GCHandle that Initialize writes its messages into.
	/// </summary>
	internal static unsafe b.LanguageSupport* LanguageSupport_Construct(b.LanguageSupport* e)
	{
		GcRootString_Construct((ag*)(e));
		return e;
	}

	internal static unsafe void LanguageSupport_Destroy(b.LanguageSupport* e)
	{
		GcRootString_Destroy((ag*)(e));
	}

	/// <summary>
	/// Returned as ValueType so the method can return null when lockHandle is 0. Otherwise it
	/// returns a boxed GCHandle rebuilt from the stored value.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe System.ValueType GetLockHandle()
	{
		if( 0 != (nint)lockHandle)
		{
			System.IntPtr ptrToObj = new System.IntPtr(lockHandle);
			return System.Runtime.InteropServices.GCHandle.FromIntPtr(ptrToObj);
		}
		return null;
	}

	[DebuggerStepThrough()]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		int e;
		if (hv() == null)
		{
			e = 0;
		}
		else
		{
			e = 1;
		}
		return (byte)(e) != 0;
	}

	/// <summary>
	/// When hv() reports no lock object, a new object is created, lockHandle is cleared, hu(o) is
	/// called and the count restarts at 0. The increment then makes the first reference 1.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe void AddLockRef()
	{
		if (!(HasLockObject()))
		{
			object o;
			o = new object();
			lockHandle = null;
			hu((object)(o));
			lockRefCount = 0;
		}
		lockRefCount = lockRefCount + 1;
	}

	[DebuggerStepThrough()]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		// Returns whether a lock object exists after the reference was added. Both atexit
		// initializers branch on this result.
		AddLockRef();
		return HasLockObject();
	}

	[DebuggerStepThrough()]
	internal static void ReleaseLockRef()
	{
		// Each AddLockRef or InitializeLock must be matched by one call here. At zero, hw() is
		// called.
		lockRefCount = lockRefCount - 1;
		if (0 == lockRefCount)
		{
			hw();
		}
	}

	[DebuggerStepThrough()]
	internal static unsafe int _initatexit_m()
	{
		bool __nonNullTypes;
		__nonNullTypes = true;
		int result = 0;
		// On success, the encoded pointer to a 128-byte block goes into ef, eg is set to ef (no
		// entries yet) and ee to 32. The method returns 1 only in that case, otherwise 0.
		if (__nonNullTypes == InitializeLock())
		{
			System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			ef = (delegate*<void>*)(_encode_pointer((void*)ptr));
			eg = ef;
			ee = 32;
			result = 1;
		}
		return result;
	}

	[DebuggerStepThrough()]
	internal static unsafe int _initatexit_app_domain()
	{
		bool __nonNullTypes;
		int result;
		__nonNullTypes = true;
		// Unlike _initatexit_m, this returns 1 even when no lock object exists; in that case the
		// list fields keep their previous values.
		if (InitializeLock() == __nonNullTypes)
		{
			System.IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)(_encode_pointer((void*)ptr));
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32;
		}
		result = 1;
		return result;
	}

	[DebuggerStepThrough()]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		// The handle of the module that defines b.ThisModule. ResolveFunctionPointer resolves
		// tokens against it.
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The incoming pointer value is a metadata token, not an address. It is cast to int, resolved
	/// to a method in this module, and replaced by that method's native entry point. A token not
	/// found in the module makes ResolveMethodHandle throw.
	/// </summary>
	[DebuggerStepThrough()]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		System.IntPtr ptr;
		System.RuntimeMethodHandle handle;
		var ModuleHandle = GetThisModuleHandle();
		handle = ModuleHandle.ResolveMethodHandle((int)(void*)methodToken);
		ptr = handle.GetFunctionPointer();
		return (delegate*<void*>)ptr.ToPointer();
	}
}
