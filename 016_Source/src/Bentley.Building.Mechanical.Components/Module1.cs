/*
 * Declares the native MicroStation MDL and C runtime entry points that the mechanical-component
 * code calls through unsafe pointers. It also adds a few helpers that build fitting geometry on
 * top of them. The helpers read and write native structures by raw byte offset. Element
 * descriptors hold a graphics-type integer at offset 32, which SetGraphicsType writes and
 * ApplySurfacePropertiesToElement reads. A component descriptor list is walked as a head pointer
 * plus a ten-by-ten pointer table with one count per row. The pointer strides and offsets assume
 * four-byte pointers, so these layouts only line up in a 32-bit process.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// Every DllImport declaration in this class uses the same attribute set. Cdecl means the
    /// caller pops the arguments after the call returns. SetLastError makes the runtime save the
    /// thread's last error code, so Marshal.GetLastWin32Error can read it right after the call.
    /// SuppressUnmanagedCodeSecurity skips the per-call security stack walk. The @ prefix lets the
    /// keyword new serve as a method name.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);

    /// <summary>
    /// This and the other externs that carry only MethodImpl flags name no library or calling
    /// convention in their attributes. PreserveSig keeps the return value and parameter list
    /// exactly as declared, with no rewriting into an exception-raising form.
    /// </summary>
    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe msElementDescr* gi(Bentley.Ustn.Element.ElemHandle* p0);

    /// <summary>
    /// Bool parameters marked U1 cross the boundary as a single byte, 1 for true and 0 for false,
    /// instead of the default four-byte BOOL. The native side must take a one-byte type at these
    /// positions, or the following arguments would be read from the wrong place.
    /// </summary>
    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe Bentley.Ustn.Element.EditElemHandle* gj(Bentley.Ustn.Element.EditElemHandle* p0, msElementDescr* p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlModelRef_getUorPerSub(Bentley.Ustn.DgnModelRef* p0);

    /// <summary>
    /// Native routines that write through a struct pointer, as this one does with transform*, need
    /// memory that cannot move during the call. That means a local, a fixed block or native memory,
    /// not an unpinned field of a managed object.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_getIdentity(transform* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlProject_perpendicular(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2, msElementDescr* p3, Bentley.Ustn.DgnModelRef* p4, _dPoint3d* p5, rotMatrix* p6, double p7);

    /// <summary>
    /// The first parameter is the address of a descriptor pointer, so the callee can hand a
    /// descriptor back through the caller's variable. The second is an existing descriptor passed
    /// by value. Many declarations below share this msElementDescr** first-parameter shape.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_reverse(msElementDescr** p0, msElementDescr* p1, Bentley.Ustn.DgnModelRef* p2);

    /// <summary>
    /// sbyte* parameters are narrow, null-terminated character buffers. char* parameters elsewhere
    /// in this class are UTF-16 because a C# char is two bytes. Text held as C# strings must be
    /// converted before it goes to an sbyte* entry point.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCell_attachLibraryEx(sbyte* p0, sbyte* p1, sbyte* p2, int p3, int p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLineString_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_transform(msElementDescr* p0, transform* p1);

    /// <summary>
    /// Takes both an out descriptor address and an element buffer; the int result is returned to
    /// the caller and is not examined anywhere in the helpers below.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_new(msElementDescr** p0, msElementDescr* p1, msElementUnion* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlRMatrix_isIdentity(rotMatrix* p0);

    /// <summary>
    /// Like mdlVec_normalize, this takes a single point pointer and returns a double, so it works
    /// on the caller's vector in place rather than producing a new one.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_normalize2(_dPoint3d* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_multiply(transform* p0, transform* p1, transform* p2);

    /// <summary>
    /// The UTF-16 input and the narrow output each come with their own int. The caller must supply
    /// an output buffer of at least the size it passes, since the callee writes into memory the
    /// caller owns.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCnv_convertUnicodeToMultibyte(char* p0, int p1, sbyte* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_getIdentity(rotMatrix* p0);

    /// <summary>
    /// Results come back through _dPoint3d** and double** with a count through int*. The callee
    /// therefore supplies the array addresses, and that storage is native memory that outlives the
    /// call.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_computeEqualChordByLengthExt(_dPoint3d** p0, double** p1, int* p2, double p3, msbsplinecurve* p4, double* p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlIntersect_allBetweenElms(_dPoint3d* p0, _dPoint3d* p1, int p2, msElementDescr* p3, msElementDescr* p4, rotMatrix* p5, double p6);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_rotate(rotMatrix* p0, rotMatrix* p1, double p2, double p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCell_getElmDscr(msElementDescr** p0, msElementDescr** p1, _dPoint3d* p2, _dPoint3d* p3, int p4, rotMatrix* p5, short* p6, uint p7, int p8, int p9, char* p10, Bentley.DgnFile* p11);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_scale(transform* p0, transform* p1, double p2, double p3, double p4);

    /// <summary>
    /// Takes the curve structure by pointer; the structure's own storage stays owned by the caller,
    /// while what it references is handed to this routine.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlBspline_freeCurve(msbsplinecurve* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_extractEndPoints(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2, _dPoint3d* p3, msElementDescr* p4, Bentley.Ustn.DgnModelRef* p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_appendDscr(msElementDescr* p0, msElementDescr* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlEllipse_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, double p3, double p4, rotMatrix* p5, int p6);

    /// <summary>
    /// Returns a raw model reference pointer with no ownership passed to the caller. Many entry
    /// points below take a DgnModelRef* of this kind as their model argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Bentley.Ustn.DgnModelRef* mdlModelRef_getActive();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlUnits_getStandard(unitinfo* p0, int p1);

    /// <summary>
    /// Looks up a descriptor by a narrow name and returns it as mdlDesc*, the same pointer type
    /// that SetCurrentMdlDescriptor passes to mdlSystem_setCurrMdlDesc.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe mdlDesc* mdlSystem_findMdlDesc(sbyte* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_crossProduct(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_convertToCurve(msbsplinecurve* p0, msElementDescr* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTFPoint_projectOnLine(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Entry points whose signatures use no pointer types, like this one, are declared without
    /// unsafe because nothing in them needs an unsafe context.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int mdlTFGlobal_getMasterUnitNum();

    /// <summary>
    /// Unlike mdlElmdscr_appendDscr, which returns an int, this returns a descriptor pointer. The
    /// caller gets the descriptor back directly instead of a status value.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe msElementDescr* mdlElmdscr_appendElement(msElementDescr* p0, msElementUnion* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_addPoint(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_setTranslation(transform* p0, _dPoint3d* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlModelRef_getStorageUnit(Bentley.Ustn.DgnModelRef* p0, unitinfo* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_setSymbology(msElementDescr* p0, uint* p1, int* p2, uint* p3, uint* p4);

    /// <summary>
    /// Takes two narrow buffers and an int. The callee writes into the second buffer, so it must be
    /// at least as large as the size the caller passes.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlSystem_getCfgVar(sbyte* p0, sbyte* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_addInPlace(_dPoint3d* p0, _dPoint3d* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_subtractDPoint3dDPoint3d(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_frenetFrame(_dPoint3d* p0, _dPoint3d* p1, double* p2, double* p3, msbsplinecurve* p4, double p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_setProperties(msElementDescr* p0, uint* p1, uint* p2, int* p3, int* p4, int* p5, int* p6, int* p7, int* p8);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCell_getLibraryObject(Bentley.DgnFile** p0, sbyte* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCurrTrans_getTransforms(transform* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlModelRef_getSubUnit(Bentley.Ustn.DgnModelRef* p0, unitinfo* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlSurface_revolve(msElementDescr** p0, msElementDescr* p1, _dPoint3d* p2, int p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_scaleInPlace(_dPoint3d* p0, double p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_add(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    /// <summary>
    /// Takes the address of the descriptor pointer rather than the pointer itself, which lets the
    /// callee update the caller's variable as part of releasing the chain.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_freeAll(msElementDescr** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_addToChain(msElementDescr* p0, msElementDescr* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_multiply(rotMatrix* p0, rotMatrix* p1, rotMatrix* p2);

    /// <summary>
    /// Standard C atoi skips leading whitespace, reads an optional sign and digits, and stops at
    /// the first non-digit. For example, "12ab" gives 12, and text with no leading digits gives 0.
    /// A value outside int range has undefined behavior in C, so an overflow cannot be told apart
    /// from valid input here.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int atoi(sbyte* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlView_getStandard(rotMatrix* p0, int p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlComplexChain_createHeader(msElementUnion* p0, int p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCurrTrans_subUnitsIdentityForModel(int p0, Bentley.Ustn.DgnModelRef* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_fromVectorToVector(rotMatrix* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_planarAngleBetweenVectors(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlArc_createByPoints(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void dlmSystem_mdlFree(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_fromDPoint3d(_dPoint3d* p0, _dPoint3d* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_duplicate(msElementDescr** p0, msElementDescr* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCurrTrans_begin();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlPointString_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, double* p3, int p4, int p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlFile_find(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElement_extractRange(_dVector3d* p0, msElementUnion* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTMatrix_getInverse(transform* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int mdlCurrTrans_end();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_fromRMatrix(transform* p0, rotMatrix* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe mdlDesc* mdlSystem_setCurrMdlDesc(mdlDesc* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_fromColumnVectors(rotMatrix* p0, _dPoint3d* p1, _dPoint3d* p2, _dPoint3d* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlShape_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, int p3, int p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_fromRotationAboutAxis(rotMatrix* p0, _dPoint3d* p1, double p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_transformPoint(_dPoint3d* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_arcLengthFromParameters(double* p0, double* p1, double p2, double p3, msbsplinecurve* p4, double p5);

    /// <summary>
    /// Unlike malloc, which takes an unsigned size, this allocator takes a signed int size. The
    /// largest request it can express is int.MaxValue bytes.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* dlmSystem_mdlMalloc(int p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlCell_create(msElementUnion* p0, char* p1, _dPoint3d* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLine_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlUnits_getConversionFactor(double* p0, unitinfo* p1, unitinfo* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_computeEqualChordByNumber(_dPoint3d* p0, double* p1, msbsplinecurve* p2, int p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlModelRef_getUorPerStorage(Bentley.Ustn.DgnModelRef* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_computeNormal(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    /// <summary>
    /// Mixes point and vector types: the first argument is a _dPoint3d* and the two that follow are
    /// _dVector3d*. Arguments of one type must be cast explicitly to pass as the other.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlVec_intersect(_dPoint3d* p0, _dVector3d* p1, _dVector3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlArc_create(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, double p3, double p4, rotMatrix* p5, double p6, double p7);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_normalizedCrossProduct(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern void mdlKISolid_endCurrTrans();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlCurrTrans_invScaleDoubleArray(double* p0, double* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_applyTransform(void* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlCurrTrans_scaleDoubleArray(double* p0, double* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlKISolid_beginCurrTrans(Bentley.Ustn.DgnModelRef* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gk(Bentley.Ustn.Element.EditElemHandle* p0, msElementDescr* p1, [MarshalAs(UnmanagedType.U1)] bool p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void* gl(Bentley.Ustn.Element.EditElemHandle* p0, uint p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void flipPrimaryDirection(rotMatrix* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_multiplyTransposePoint(_dPoint3d* p0, rotMatrix* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlVec_subtractPoint(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_transpose(rotMatrix* p0, rotMatrix* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlVec_areParallel(_dPoint3d* p0, _dPoint3d* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_getColumnVector(_dPoint3d* p0, rotMatrix* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_angleAndAxisOfRotationFromVectorToVector(_dPoint3d* p0, _dPoint3d* p1, _dPoint3d* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe int gm(msElementDescr** p0, msElementDescr* p1, Bentley.Ustn.DgnModelRef* p2, _dPoint3d* p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gn(componentbodylists* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void go(componentdescrlists* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gp(componentbodylists* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gq(msElementDescr** p0, void* p1, msElementUnion* p2, SmartSurfaceDetailEnum p3, int p4);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gr(void** p0, msElementDescr** p1, msElementDescr* p2, msElementDescr* p3, [MarshalAs(UnmanagedType.U1)] bool p4, SmartSurfaceDetailEnum p5, int p6);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gs(double* p0, double* p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gt(double* p0, _dPoint3d* p1, msElementDescr* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gu(msElementDescr** p0, double p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gv(msElementDescr** p0, double p1, double p2);

    /// <summary>
    /// The two gw overloads differ only in the trailing bool. CreateEndProfile calls the
    /// five-argument form, passing false and its checkProfileRotation flag.
    /// </summary>
    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gw(msElementDescr** p0, double p1, double p2, [MarshalAs(UnmanagedType.U1)] bool p3, [MarshalAs(UnmanagedType.U1)] bool p4);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gw(msElementDescr** p0, double p1, double p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gx(msElementDescr** p0, double p1, double p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gy(msElementDescr** p0, double p1, double p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void gz(msElementDescr** p0, double p1, double p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void ha(msElementDescr** p0, double p1, double p2, double p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hb(msElementDescr** p0, double p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hc(msElementDescr** p0, double p1, double p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hd(msElementDescr** p0, double p1, double p2, double p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void he(void** p0, msElementDescr** p1, msElementDescr* p2, [MarshalAs(UnmanagedType.U1)] bool p3, double p4, _dPoint3d* p5);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hf(msElementDescr** p0, double p1, double p2, double p3);

    /// <summary>
    /// hg has four overloads. C# picks among them by the argument types at each call, so changing
    /// an argument from a double to a point pointer silently selects a different native entry
    /// point.
    /// </summary>
    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hg(double p0, double p1, msElementDescr** p2, double p3, _dPoint3d* p4, [MarshalAs(UnmanagedType.U1)] bool p5);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hg(msElementDescr** p0, double p1, double p2, _dPoint3d* p3, double p4, _dPoint3d* p5, [MarshalAs(UnmanagedType.U1)] bool p6);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hg(msElementDescr** p0, double p1, double p2, _dPoint3d* p3, _dPoint3d* p4, _dPoint3d* p5, [MarshalAs(UnmanagedType.U1)] bool p6);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hg(msElementDescr** p0, double p1, double p2, double p3, _dPoint3d* p4, rotMatrix* p5, [MarshalAs(UnmanagedType.U1)] bool p6);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hh(_dPoint3d* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hi(void* p0, void** p1, int p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe int hj(void** p0, void* p1, _dPoint3d* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hk(void* p0, branchtriminfo* p1, void* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hl(void* p0, _dPoint3d* p1, int p2, void* p3);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hm(void* p0, _dPoint3d* p1, void* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hn(void* p0, branchtriminfo* p1, void* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void ho(void** p0, void** p1, _dPoint3d* p2, int p3, int p4);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hp(void** p0, void** p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hq(double* p0, _dPoint3d* p1, void* p2);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hr(void** p0, msElementDescr** p1, double p2, int p3);

    /// <summary>
    /// Returns an int. ApplySurfacePropertiesToElement treats only an exact 1 as a grouped hole, so
    /// any other nonzero value counts as not grouped there.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_isGroupedHole(msElementDescr* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_pointInBody(int* p0, _dPoint3d* p1, void* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_close(msElementDescr** p0, msElementDescr* p1, Bentley.Ustn.DgnModelRef* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlBspline_freeSurface(msbsplinesurface* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_sweepBodyWire(void** p0, void* p1, _dPoint3d* p2, double p3, int p4, Bentley.Ustn.DgnModelRef* p5);

    /// <summary>
    /// mdlElmdscr_isOpen and mdlElmdscr_isClosed both return int. ApplySurfacePropertiesToElement
    /// relies only on isClosed and accepts just the value 1 as closed.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_isOpen(msElementDescr* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_sweepBodyVector(void* p0, _dPoint3d* p1, double p2, double p3, double p4);

    /// <summary>
    /// The element type comes back as a plain int. The helpers below compare it with literal
    /// values, such as 18, 24 and 2, instead of named constants.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElement_getType(msElementUnion* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_copyBody(void** p0, void* p1);

    /// <summary>
    /// The second and third parameters are void*, so the function address and the user data passed
    /// by ApplySurfaceProperties are not checked against any signature on the C# side. The function
    /// behind the second argument must have the native shape this routine expects.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_operation(msElementDescr* p0, void* p1, void* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_validate(msElementDescr* p0, Bentley.Ustn.DgnModelRef* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFElmdscr_validateForced(msElementDescr* p0, Bentley.Ustn.DgnModelRef* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlArc_createByCenter(msElementUnion* p0, msElementUnion* p1, _dPoint3d* p2, int p3, double p4, int p5);

    /// <summary>
    /// The mdlKISolid_list functions pass list handles as void*, and mdlKISolid_listCreate and
    /// mdlKISolid_listDelete take the handle's address. That lets those two calls set or clear the
    /// caller's variable.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listEmpty(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_userAttribAdd(int p0, int* p1, int p2, void* p3, int p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_differenceShapes(msElementDescr** p0, msElementDescr** p1, msElementDescr* p2, msElementDescr* p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_rotateByAngles(transform* p0, transform* p1, double p2, double p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listRemove(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listCount(int* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_getRowVector(_dPoint3d* p0, rotMatrix* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listCreate(void** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_isClosed(msElementDescr* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElmdscr_initOrAddToChain(msElementDescr** p0, msElementDescr* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_userAttribExtractNth(int** p0, int* p1, int p2, void* p3, int p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_multiplyPoint(_dPoint3d* p0, rotMatrix* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listNthEl(void** p0, void* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_setOrigin(transform* p0, _dPoint3d* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlKISolid_freeEntityList(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_loftingSurface(msbsplinesurface* p0, msbsplinecurve* p1, _dPoint3d* p2, _dPoint3d* p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10, double p11);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_normalize(_dPoint3d* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listDelete(void** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listAddList(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_deleteEntity(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_elementToBody2(void** p0, transform* p1, msElementDescr* p2, Bentley.Ustn.DgnModelRef* p3, uint p4, int p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlCell_setRange(msElementDescr* p0, Bentley.Ustn.DgnModelRef* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_sewBodies(void* p0, void* p1, void* p2, double p3);

    /// <summary>
    /// Takes a body handle by value. The caller's variable keeps its old address afterwards, so it
    /// must not be used again once the body is released.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlKISolid_freeBody(void* p0);

    /// <summary>
    /// Standard C malloc returns null when it cannot allocate and leaves the block uninitialised. A
    /// request of 0 bytes may return null or a unique pointer, so a null result alone does not
    /// prove failure for size 0.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* malloc(uint p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_translate(transform* p0, transform* p1, double p2, double p3, double p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlKISolid_getFaceList(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe double mdlVec_magnitude(_dPoint3d* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlBspline_createSurface(msElementDescr** p0, msElementUnion* p1, msbsplinesurface* p2);

    /// <summary>
    /// Standard C free accepts null and does nothing with it. It must only receive blocks from
    /// malloc.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_bodyToElement(msElementDescr** p0, void* p1, int p2, int p3, msElementUnion* p4, Bentley.Ustn.DgnModelRef* p5);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_listAdd(void* p0, void* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_transformPointArray(_dPoint3d* p0, transform* p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_regulariseEntity(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlKISolid_sheetFromFaces(void** p0, void* p1);

    /// <summary>
    /// Takes no arguments and returns an int, the same shape as mdlCurrTrans_end and
    /// mdlTFGlobal_getMasterUnitNum.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int mdlCurrTrans_identity();

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe Bentley.Ustn.DgnModelRef* hs(Bentley.Ustn.Element.ElemHandle* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe msElementUnion* ht(Bentley.Ustn.Element.ElemHandle* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool hu(Bentley.Ustn.Element.ElemHandle* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe msElementDescr* hv(Bentley.Ustn.Element.EditElemHandle* p0, ElemDescrPool** p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe Bentley.Ustn.Element.ChildElemIter* hw(Bentley.Ustn.Element.ChildElemIter* p0, Bentley.Ustn.Element.ChildElemIter* p1);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe void hx(Bentley.Ustn.Element.ChildElemIter* p0);

    [SuppressUnmanagedCodeSecurity, MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    public static extern unsafe Bentley.Ustn.Element.ChildElemIter* hy(Bentley.Ustn.Element.ChildElemIter* p0, Bentley.Ustn.Element.ChildElemIter* p1);

    /// <summary>
    /// ThisCall passes the first argument as the object pointer, in the ECX register on x86. The
    /// std.aa* first parameter is therefore the instance the native member acts on, and the
    /// remaining parameters follow on the stack.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* hz(std.aa* p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ia(std.aa* p0);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* ib(std.aa* p0, std.aa* p1);

    /// <summary>
    /// ib and ic are each declared twice. One form takes a second std.aa* and the other a UTF-16
    /// char*, so the argument type picks which native member runs.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* ib(std.aa* p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* ic(std.aa* p0, std.aa* p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* ic(std.aa* p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* id(std.aa* p0, std.aa._Size_type_nosscl p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* ie(std.aa* p0);

    /// <summary>
    /// Returns uint, so a result must be compared and stored as unsigned. Casting it to int turns
    /// values above int.MaxValue negative.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ig(std.aa* p0);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ih(std.aa* p0, char* p1, uint p2);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe std.aa* ii(std.aa* p0, std.aa* p1, uint p2, uint p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElementTemplate_getElementParam(ElementTemplate* p0, valuedescr* p1, ElementParameterType p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLevel_copyLevel(uint* p0, Bentley.Ustn.DgnModelRef* p1, Bentley.Ustn.DgnModelRef* p2, uint p3, int p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLevelTable_rewrite(Bentley.Ustn.DgnModelRef* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLevel_isValidByName(Bentley.Ustn.DgnModelRef* p0, uint p1, char* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLinkage_deleteStringLinkage(msElementUnion* p0, ushort p1, int p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElement_getSymbology(uint* p0, uint* p1, int* p2, msElementUnion* p3);

    /// <summary>
    /// The tf list types are created through functions that return raw pointers. The matching _free
    /// entries, here and at mdlTFStreamList_free, take the address of that pointer, so they can
    /// update the caller's variable.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPartList_free(tfpartlist** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlColor_rawColorFromRGBColor(uint* p0, rgbColorDef* p1, Bentley.Ustn.DgnModelRef* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPart_getModelLevelId(uint* p0, partstruct* p1, Bentley.Ustn.DgnModelRef* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLevel_create(uint* p0, Bentley.Ustn.DgnModelRef* p1, char* p2, uint p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlColor_rawColorFromColorBook(uint* p0, rgbColorDef* p1, char* p2, char* p3, Bentley.Ustn.DgnModelRef* p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFStream_appendToElmDscrAsUserData(tfstream* p0, msElementDescr** p1, int p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfstream* mdlTFStreamList_getStream(tfstreamlist* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFStreamList_free(tfstreamlist** p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLevel_getIdFromName(uint* p0, Bentley.Ustn.DgnModelRef* p1, uint p2, char* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlElement_getProperties(uint* p0, uint* p1, int* p2, int* p3, int* p4, int* p5, int* p6, int* p7, msElementUnion* p8);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Bentley.Ustn.DgnModelRef* mdlLevelLibrary_getModelRef();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFBrepList_append(tfbreplist** p0, tfbreplist* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLinkage_appendStringLinkageUsingDescr(msElementDescr** p0, ushort p1, char* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLineStyle_numberFromNameW(int* p0, char* p1, Bentley.Ustn.DgnModelRef* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfstreamlist* mdlTFStreamList_construct();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe partstruct* mdlTFPartList_getPart(tfpartlist* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfwstringlist* mdlTFWStringList_constructFromWideCharString(char* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlTMatrix_getTranslation(_dPoint3d* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElementTemplate_getNumElementParams(ElementTemplate* p0, int* p1, ElementParameterType p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlLinkage_deleteUsingDescr(msElementDescr** p0, int p1, uint p2, void** p3, void* p4, void* p5, int p6);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElementTemplate_loadByPath(ElementTemplate** p0, char* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPartMgr_getPartW(partstruct* p0, tfwstring* p1, tfwstring* p2, tfwstring* p3);

    /// <summary>
    /// Takes the descriptor's address rather than the descriptor. The caller's pointer may
    /// therefore refer to a different descriptor after the call, so no copy of the old pointer
    /// should be kept.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlElmdscr_setTransparency(msElementDescr** p0, double p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFBrepList_constructFromElmdscr2(tfbreplist** p0, msElementDescr* p1, Bentley.Ustn.DgnModelRef* p2);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe msElementDescr* ij(Bentley.Ustn.Element.ElemHandle* p0, ElemDescrPool** p1);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Bentley.Ustn.Element.ChildElemIter* ik(Bentley.Ustn.Element.ChildElemIter* p0, Bentley.Ustn.Element.ElemHandle* p1, Bentley.Ustn.Element.ExposeChildrenReason p2, [MarshalAs(UnmanagedType.U1)] bool p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFStream_addULongs(tfstream* p0, uint* p1, uint p2);

    /// <summary>
    /// The wide-character form of atoi from the C runtime, following the same parsing rules on a
    /// UTF-16 string. It returns 0 when no digits lead the text.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int _wtoi(char* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void mdlRMatrix_fromTMatrix(rotMatrix* p0, transform* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFStream_getULongs(tfstream* p0, uint* p1, uint p2, uint* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPart_getCenterlineSymbology(uint* p0, int* p1, uint* p2, partstruct* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfwstring* mdlTFWStringList_getWString(tfwstringlist* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfstreamlist* mdlTFStreamList_constructFromElementUserData(msElementUnion* p0, int p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPart_getCenterlineLevelId(uint* p0, partstruct* p1, Bentley.Ustn.DgnModelRef* p2, int p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe tfpartlist* mdlTFPartList_construct();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, ExactSpelling = false, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int mdlTFPart_getModelSymbology(uint* p0, int* p1, uint* p2, partstruct* p3);

    /// <summary>
    /// Reads the first pointer-sized field of the SelectAutomationDGN block as an mdlDesc* and
    /// passes it to mdlSystem_setCurrMdlDesc. The block must already hold a valid descriptor there,
    /// because the cast dereferences s with no null check. The pointer mdlSystem_setCurrMdlDesc
    /// returns is dropped.
    /// </summary>
    internal static unsafe void SetCurrentMdlDescriptor(Bentley.Building.Mechanical.Components.SelectAutomationDGN* s)
    {
        mdlSystem_setCurrMdlDesc(*(mdlDesc**)s);
    }

    /// <summary>
    /// Decides for one element whether surface properties apply to descriptor pEd. If they do, it
    /// hands pSurfaceProps and pEd to dl, together with the graphics type stored at offset 32 of
    /// the descriptor. Its parameter list matches SetGraphicsType's, with the surface properties
    /// arriving in the slot where SetGraphicsType receives its value pointer. Every path returns 0.
    /// </summary>
    internal static unsafe int ApplySurfacePropertiesToElement(msElementUnion* pElement, surfaceprops* pSurfaceProps, int operation, uint offset, msElementDescr* pEd)
    {
        // The type is read from pElement, the element passed in, not from an element inside pEd.
        int elementType = mdlElement_getType(pElement);
        // Only an exact result of 1 from mdlElmdscr_isClosed sets flag.
        bool flag = 1 == mdlElmdscr_isClosed(pEd);
        // There are four ways in: element type 18, type 24, type 2 together with a grouped-hole
        // descriptor, or any closed descriptor whatever its type. Anything else leaves the
        // descriptor untouched and falls through to return 0.
        if (18 == elementType || 24 == elementType || (2 == mdlElement_getType(pElement) && 1 == mdlElmdscr_isGroupedHole(pEd)) || flag)
        {
            // Closed descriptors get one extra check before properties are applied. For the other
            // accepted cases, dl is reached directly.
            if (flag)
            {
                // Reads the descriptor pointer stored at offset 8 of pEd. With four-byte pointers,
                // that is the third pointer-sized field of the descriptor.
                msElementDescr* next = *(msElementDescr**)((nint)pEd + 8);
                // The element inside that descriptor is read at offset 40. Example: if a closed
                // shape's offset-8 descriptor holds a type-2 element and reports a grouped hole,
                // the method returns here and applies nothing. The same shape with null at offset
                // 8 goes on to dl.
                if (null != next && 2 == mdlElement_getType((msElementUnion*)((nint)next + 40)) && 1 == mdlElmdscr_isGroupedHole(next))
                {
                    return 0;
                }
            }
            // The int at offset 32 is cast to BMdGraphicsType. The value is only meaningful after
            // that slot has been filled, for example by SetGraphicsType.
            dl(pSurfaceProps, pEd, (Bentley.Building.Mechanical.Components.BMdGraphicsType)(*(int*)((nint)pEd + 32)));
        }
        return 0;
    }

    /// <summary>
    /// Calls mdlElmdscr_operation on pEd twice with the same pSurfaceProps as user data: first with
    /// az and mode 10, then with ba and mode 1. Both int results are dropped, so a failing first
    /// call still leads to the second. Callers such as AddDescrListsToFitting call this only when
    /// they hold non-null surface properties.
    /// </summary>
    internal static unsafe void ApplySurfaceProperties(surfaceprops* pSurfaceProps, msElementDescr* pEd)
    {
        // az and ba go through as raw function addresses cast to void*. Their signatures are fixed
        // by the native side, not by this declaration.
        mdlElmdscr_operation(pEd, (void*)az, (void*)pSurfaceProps, 10);
        mdlElmdscr_operation(pEd, (void*)ba, (void*)pSurfaceProps, 1);
    }

    /// <summary>
    /// Forwards every argument unchanged to dr, adding true as the final argument. ppBody and ppEd
    /// are addresses of the caller's variables, so dr can pass results back through them.
    /// </summary>
    internal static unsafe void CreateSegmentBody(void** ppBody, msElementDescr** ppEd, [MarshalAs(UnmanagedType.U1)] bool requestSimple, _dPoint3d* endFaceOffset, Bentley.Building.Mechanical.Components.BMechEndData start, Bentley.Building.Mechanical.Components.BMechEndData finish, Bentley.Geometry.DPoint3d offsetVec, double length, int nIsoLines)
    {
        dr(ppBody, ppEd, requestSimple, endFaceOffset, start, finish, offsetVec, length, nIsoLines, true);
    }

    /// <summary>
    /// Treats the start of the branchtriminfo block as three consecutive _dPoint3d values of 24
    /// bytes each, at offsets 0, 24 and 48. Each address is passed to cursor.TransformPoint, so the
    /// points are updated in the block itself. For example, the second point occupies bytes 24 to
    /// 47, and anything from byte 72 onward is left as it was.
    /// </summary>
    internal static unsafe void TransformBranchTrimInfo(branchtriminfo* pBranchTrimInfo, Bentley.Building.Mechanical.Components.BMCursor cursor)
    {
        cursor.TransformPoint((_dPoint3d*)pBranchTrimInfo);
        cursor.TransformPoint((_dPoint3d*)((nint)pBranchTrimInfo + 24));
        cursor.TransformPoint((_dPoint3d*)((nint)pBranchTrimInfo + 48));
    }

    /// <summary>
    /// Picks a profile builder from endData.Shape. Rectangular goes to gw, round to hb, flat oval
    /// to gy and channel to gx, each fed from the end's width and, except for round, its depth.
    /// *ppEd is cleared first, so an end shape outside these four leaves the caller with null
    /// instead of a stale descriptor.
    /// </summary>
    internal static unsafe void CreateEndProfile(msElementDescr** ppEd, Bentley.Building.Mechanical.Components.BMechEndData endData, [MarshalAs(UnmanagedType.U1)] bool checkProfileRotation)
    {
        *ppEd = null;
        Bentley.Building.Mechanical.Components.BMdEndShape s = endData.Shape;
        if (s != Bentley.Building.Mechanical.Components.BMdEndShape.bmdRectangular)
        {
            if (s != Bentley.Building.Mechanical.Components.BMdEndShape.bmdRound)
            {
                if (s != Bentley.Building.Mechanical.Components.BMdEndShape.bmdFlatOval)
                {
                    if (s == Bentley.Building.Mechanical.Components.BMdEndShape.bmdChannel)
                    {
                        gx(ppEd, endData.Width, endData.Depth);
                    }
                }
                else
                {
                    gy(ppEd, endData.Width, endData.Depth);
                }
            }
            else
            {
                // Round ends take only the width; endData.Depth plays no part for this shape.
                hb(ppEd, endData.Width);
            }
        }
        else
        {
            // Only the rectangular builder receives checkProfileRotation, together with a fixed
            // false. The other shapes ignore whatever flag the caller passes.
            gw(ppEd, endData.Width, endData.Depth, false, checkProfileRotation);
        }
    }

    /// <summary>
    /// Convenience overload that always requests the rotation check, the same as calling the
    /// three-argument form with true.
    /// </summary>
    internal static unsafe void CreateEndProfile(msElementDescr** ppEd, Bentley.Building.Mechanical.Components.BMechEndData endData)
    {
        CreateEndProfile(ppEd, endData, true);
    }

    /// <summary>
    /// Chooses a profile builder by comparing the bend radius with half the width. A radius below
    /// half the width sends eg the amount by which half the width exceeds the radius, plus the
    /// sweep direction. Otherwise gz gets only width and depth.
    /// </summary>
    internal static unsafe void CreateBendProfile(msElementDescr** ppEd, double width, double depth, double bendRadius, double sweepAngle)
    {
        double halfWidth = width * 0.5;
        // Example: width 10 gives halfWidth 5. Radius 3 is below it, so offset 2 goes to eg.
        // Radius 5 is not below 5, so that bend takes the gz branch.
        if (bendRadius < halfWidth)
        {
            double offset = halfWidth - bendRadius;
            // Only the sign of sweepAngle is passed on, and a sweep of exactly 0 counts as
            // non-negative.
            bool negativeSweep = sweepAngle < 0d;
            eg(ppEd, width, depth, offset, negativeSweep);
        }
        else
        {
            // Neither bendRadius nor sweepAngle reaches this call. Two bends with the same width
            // and depth but different radii at or above half the width get identical calls.
            gz(ppEd, width, depth);
        }
    }

    /// <summary>
    /// Calls el once for each of the four lists, in a fixed order: body, body extension, branch,
    /// extension. Every call gets the same fitting-descriptor address, surface properties, detail
    /// level and iso-line count. Whatever one call leaves in *ppFittingDscr is what the next call
    /// sees.
    /// </summary>
    internal static unsafe void AddBodyListsToFitting(msElementDescr** ppFittingDscr, surfaceprops* pSurfaceProps, void* pBodyList, void* pBodyExtList, void* pBranchList, void* pExtensionList, SmartSurfaceDetailEnum smartSurfaceDetail, int nIsoLines)
    {
        el(ppFittingDscr, pSurfaceProps, pBodyList, smartSurfaceDetail, nIsoLines);
        el(ppFittingDscr, pSurfaceProps, pBodyExtList, smartSurfaceDetail, nIsoLines);
        el(ppFittingDscr, pSurfaceProps, pBranchList, smartSurfaceDetail, nIsoLines);
        el(ppFittingDscr, pSurfaceProps, pExtensionList, smartSurfaceDetail, nIsoLines);
    }

    /// <summary>
    /// Moves every descriptor held in pDescrLists into the fitting chain, applying surface
    /// properties first when pSurfaceProps is not null. The block is read by offset: a single
    /// descriptor pointer at 0, then a ten-by-ten table of descriptor pointers, then ten int
    /// counts, one per row. Each slot is set to null once its descriptor is chained, so the lists
    /// stop referring to descriptors that now sit in the fitting chain.
    /// </summary>
    internal static unsafe void AddDescrListsToFitting(msElementDescr** ppFittingDscr, surfaceprops* pSurfaceProps, componentdescrlists* pDescrLists)
    {
        // The pointer at offset 0 is handled on its own, before the table. When it is null, the
        // head step is skipped entirely.
        msElementDescr* first = *(msElementDescr**)pDescrLists;
        if (null != first)
        {
            // A null pSurfaceProps means descriptors are chained exactly as they are.
            if (null != pSurfaceProps)
            {
                ApplySurfaceProperties(pSurfaceProps, first);
            }
            // The chain head is passed by address, so mdlElmdscr_initOrAddToChain can set
            // *ppFittingDscr when the fitting has no chain yet.
            mdlElmdscr_initOrAddToChain(ppFittingDscr, *(msElementDescr**)pDescrLists);
            *(msElementDescr**)pDescrLists = null;
        }
        // Row r starts at byte 4 + 40 × r and its count at byte 404 + 4 × r. Because 4 + 10 × 40 =
        // 404, the counts follow straight after the table. Example: row 2 starts at byte 84, and
        // its count is read from byte 412.
        msElementDescr** row = (msElementDescr**)((nint)pDescrLists + 4);
        int* count = (int*)((nint)pDescrLists + 404);
        // All ten rows are visited whatever the counts hold.
        uint rowsLeft = 10u;
        do
        {
            int index = 0;
            // A count of zero or less skips the row. Otherwise only the first count slots of the
            // row are read and cleared.
            if (0 < *count)
            {
                msElementDescr** slot = row;
                do
                {
                    if (null != pSurfaceProps)
                    {
                        ApplySurfaceProperties(pSurfaceProps, *slot);
                    }
                    mdlElmdscr_initOrAddToChain(ppFittingDscr, *slot);
                    *slot = null;
                    index = index + 1;
                    // Slots are 4 bytes apart, the size of a pointer in a 32-bit process.
                    slot = (msElementDescr**)((nint)slot + 4);
                }
                while (index < *count);
            }
            // The count pointer and the row pointer advance together, so each row is always paired
            // with its own count.
            count = (int*)((nint)count + 4);
            row = (msElementDescr**)((nint)row + 40);
            rowsLeft -= 1u;
        }
        while (rowsLeft > 0u);
    }

    /// <summary>
    /// Copies the int that pGraphicsType points to into offset 32 of pEd.
    /// ApplySurfacePropertiesToElement later reads that same slot as a BMdGraphicsType. The
    /// parameter list matches ApplySurfacePropertiesToElement's, with the value pointer in the slot
    /// that method uses for surface properties. It always returns 0.
    /// </summary>
    internal static unsafe int SetGraphicsType(msElementUnion* pElement, uint* pGraphicsType, int operation, uint offset, msElementDescr* pEd)
    {
        *(int*)((nint)pEd + 32) = *(int*)pGraphicsType;
        return 0;
    }
}
