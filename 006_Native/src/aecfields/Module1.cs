/*
 * Connects native callers to managed field and property objects. Native structs keep GCHandle
 * values as 32-bit ints at fixed offsets, and the static methods here resolve those handles and
 * forward calls to ECField, ECFieldManager, MemoryBlock, ECInstanceList and IECPropertyValue
 * objects. An ECObjectsInterop object carries a reference count at offset 4, handles at offsets
 * 12, 20 and 24, a flag byte at 16 and a value-type code at 28. The instance-list methods fill the
 * handles at 12 and 20, and the property-value methods read offsets 24 and 28. A second group
 * works on a wide-character string with an inline buffer through Reserve, Tidy, Erase and Assign.
 * The rest tracks module startup, process exit and domain attachment through the fixed-address
 * statics and counters declared first.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
    /// <summary>
    /// FixedAddressValueType keeps each of these statics at one address for the life of the domain,
    /// so native code can hold raw pointers to them. processExitHandled is the one-shot guard for
    /// OnProcessExit: Interlocked.Exchange sets it to 1, so the exit work runs once even if the
    /// event is raised again. ResetProcessExitHandled puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int processExitHandled;
    /// <summary>
    /// vbaState, genSourceState, progressSupportState and exportState are each written back to
    /// default(b.Progress.State) by their matching Reset method below.
    /// </summary>
    [FixedAddressValueType]
    internal static b.Progress.State vbaState;
    [FixedAddressValueType]
    internal static bool dirtySourceReady;
    [FixedAddressValueType]
    internal static b.Progress.State genSourceState;
    /// <summary>
    /// OnProcessExit does nothing while this is 0. ResetModuleInitialized writes 0 here.
    /// </summary>
    [FixedAddressValueType]
    internal static int moduleInitialized;
    [FixedAddressValueType]
    internal static b.Progress.State progressSupportState;
    [FixedAddressValueType]
    internal static b.Progress.State exportState;
    /// <summary>
    /// Entry capacity of the list that _initatexit_app_domain allocates: 32 for its 128-byte block.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;
    /// <summary>
    /// Begin and end of that list, both stored encoded through _encode_pointer. They start equal,
    /// so a new list holds no entries.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// GCHandle value kept as a raw pointer; GetDomainHandle turns it back into a handle, and
    /// AttachDomain sets it to null before calling je.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* domainHandle;
    /// <summary>
    /// Attach count. AttachDomain restarts it at 0 when jf() returns null and then adds 1.
    /// DetachDomain subtracts 1 and calls jg when it reaches 0, so every attach needs exactly one
    /// detach.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainRefCount;

    /// <summary>
    /// C runtime pointer encoding. The exit-list setup stores only encoded addresses, so any reader
    /// of those fields must decode them before use.
    /// </summary>
    [DllImport("MSVCR80.dll", EntryPoint = "_encode_pointer", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* _encode_pointer(void* pointer);

    [DllImport("MSVCR80.dll", EntryPoint = "_decode_pointer", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* _decode_pointer(void* ptr);

    /// <summary>
    /// Gives the encoded form of a null pointer, which is what encoded entries compare against, not
    /// a plain null.
    /// </summary>
    [DllImport("MSVCR80.dll", EntryPoint = "_encoded_null", CallingConvention = CallingConvention.Cdecl)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* _encoded_null();

    /// <summary>
    /// Standard C search for the last occurrence of _Ch in a null-terminated wide string. It
    /// returns null when the character is absent.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* wcsrchr(char* _String, [MarshalAs(UnmanagedType.U2)] char _Ch);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern IECObjectsInterop* jn(IECObjectsInterop* pThis);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void jo(ECObjectsInterop* pThis, char* exceptionMessage);

    /// <summary>
    /// Release calls jp on an object while it is still allocated, just before passing its memory to
    /// delete.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void jp(ECObjectsInterop* pThis);

    /// <summary>
    /// Allocate requests _Count * 2 bytes here, two bytes per char. Tidy returns heap buffers
    /// through memutil_free, so the two must stay paired.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* memutil_malloc(uint size, int debugDestructor);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void memutil_free(void* pObject);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void delete(void* pointer);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern ulong elementRef_getElemID(Bentley.IElementRef* pRef);

    /// <summary>
    /// Standard C copy of at most count wide characters from source to destination.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* wcsncpy(char* destination, char* source, uint count);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* malloc(uint size);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int elementRef_isComplexComponent(Bentley.IElementRef* pRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.IElementRef* elementRef_getParent(Bentley.IElementRef* pRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* wcsdup(char* source);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void jq(char* destination, char* S2);

    /// <summary>
    /// jr and js take a destination, its capacity in chars, a source and a count. CopyChars
    /// forwards to jr and MoveChars to js. Erase uses MoveChars because its source and destination
    /// lie in the same buffer.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* jr(char* S1, uint S1_len, char* S2, uint N);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* js(char* S1, uint S1_len, char* S2, uint N);

    /// <summary>
    /// ThisCall passes pThis as the hidden object argument, so the first parameter must point to a
    /// live object of the stated type.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void jt(std.g* pThis);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern sbyte* ju(std.g* pThis);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxDetectRethrow(void* exceptionPointers);

    [DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void _CxxThrowException(void* pExceptionObject, _s__ThrowInfo* pThrowInfo);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void __CxxUnregisterExceptionObject(void* Object, int rethrow);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxExceptionFilter(void* ppExcept, void* pType, int adjectives, void* ExceptionObj);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void jv(void* pVoid);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __CxxRegisterExceptionObject(void* Object, void* ExcepRegistration);

    /// <summary>
    /// Reserve calls jw for sizes above 2147483646, and Erase and Assign call jx for offsets past
    /// the current length. They are called as plain statements, so the lines after them execute if
    /// they return.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void jw();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void jx();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool jy(Bentley.Ustn.Element.XAttributeHandle* pHandle);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.Element.XAttributeIter* jz(Bentley.Ustn.Element.XAttributeIter* pThis, Bentley.IElementRef* pParent, Bentley.Ustn.Element.XAttributeHandlerId handlerId, uint id);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void ka(Bentley.Ustn.Element.XAttributeIter* pThis);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlModelRef_getFileNameW(Bentley.Ustn.DgnModelRef* dgnModelRef, char* nameP, int capacity);

    /// <summary>
    /// WrapField and CreateNativeECFieldManager allocate their 12-byte impl blocks here and pass
    /// them back to delete if construction throws.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* @new(uint size);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern DisplayPath* mdlDisplayPath_new(Bentley.IElementRef* elemRefP, Bentley.Ustn.DgnModelRef* modelRefP);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.DgnModelRef* mdlModelRef_findFromCache(Bentley.DgnCache* dgnCache);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern uint mdlDependency_getRoots(DependencyRoot* rootList, Bentley.Ustn.DgnModelRef* modelRef, dependencyLinkage* linkageP, int maxRoots);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.DgnModelRef* mdlModelRefIterator_getNext(modelRefIterator* iterator);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlAssoc_setupPathDependencyFromDisplayPath(dependencyLinkage* dependencyP, int actionCode, ushort displayClassMask, ushort appPriMask, DisplayPath* pDisplayPath);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern char* dgnFileObj_wGetName(Bentley.DgnFile* dgnFileObj);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnCache* elementRef_getCache(Bentley.IElementRef* pElementRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int elementRef_isElementDeleted(Bentley.IElementRef* pElementRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.IElementRef* dgnCache_findElemByID(Bentley.DgnCache* pDgnCache, ulong elementId);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlDependency_initLinkage(dependencyLinkage* linkageP, ushort typeId, int linkId, int depSet);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnCache* mdlModelRef_getCache(Bentley.Ustn.DgnModelRef* modelRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnFile* mdlModelRef_getDgnFile(Bentley.Ustn.DgnModelRef* modelRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnFile* dgnCache_getDgnFile(Bentley.DgnCache* pDgnCache);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int kb(Bentley.Ustn.Element.ITxn* pThis, Bentley.Ustn.Element.XAttributeHandle* pHandlerXAttribute);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.Element.ITxn* kc();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlModelRefIterator_free(modelRefIterator** iterator);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlModelRefIterator_create(modelRefIterator** iterator, Bentley.Ustn.DgnModelRef* modelRefP, int includeChildren, int includeRefsOnly);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnCache* dgnFileObj_getNonModelCache(Bentley.DgnFile* dgnFileObj);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlModelRef_getModelName(Bentley.Ustn.DgnModelRef* modelRef, char* pModelNameOrId);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int dgnCache_getModelName(Bentley.DgnCache* pDgnCache, char* pModelNameOrId);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int mdlSystem_getWorkmode();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlSystem_getCfgVar(sbyte* variableName, sbyte* returnValue, int returnValueLen);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern double mdlModelRef_getUorPerMeter(Bentley.Ustn.DgnModelRef* modelRef);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int strcmpi(sbyte* first, sbyte* second);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int dgnFileObj_getTargetFormat(Bentley.DgnFile* dgnFileObj);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.DgnFile* mdlDgnFileObj_getMasterFile();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.IElementRef* mdlDisplayPath_getElem(DisplayPath* pDisplayPath, int index);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlModelRef_isReference(Bentley.Ustn.DgnModelRef* modelRef);

    /// <summary>
    /// Assign(s, _Ptr) passes kd(_Ptr) to fe as the count argument.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern uint kd(char* text);

    /// <summary>
    /// SetStdString calls ke with a temporary ANSI copy of a managed string, and calls kf instead
    /// when the string is null.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern std.g* ke(std.g* pThis, sbyte* text);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void kf(std.g* pThis);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlStringList_insertMember(int* index, stringList* sList, int position, int holeSize);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern HWND__* mdlNativeWindow_getMainHandle(int returnIfNoMain);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlStringList_setMember(stringList* sList, int position, sbyte* pString, int* info);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* __RTDynamicCast(void* objectLocator, int VfDelta, void* SrcType, void* TargetType, int isReference);

    /// <summary>
    /// SaveToPersistentFormat sizes its output buffer with kg. The block is not freed there and
    /// goes back to its caller through ppPersistentFormat.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* kg(uint size);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlOutput_messageCenter(int messageType, sbyte* primaryMsg, sbyte* secMsg, int showAlert);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void kh(Bentley.Ustn.Element.ElemHandle* pThis);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.Element.ElemHandle* ki(Bentley.Ustn.Element.ElemHandle* pThis, Bentley.IElementRef* pElRef, Bentley.Ustn.DgnModelRef* pModel);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.Element.EditElemHandle* kj(Bentley.Ustn.Element.EditElemHandle* pThis);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void kk(Bentley.Ustn.Element.EditElemHandle* pThis);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.Ustn.DgnModelRef* mdlModelRef_getActive();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern Bentley.IElementRef* mdlTransient_getLastElementRef(TransElemDescr* pDescr);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int dgnDigitalSignature_createPlaceHolder(Bentley.Ustn.Element.EditElemHandle* placeHolderPtr);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void mdlTransient_free(TransElemDescr** descriptor, int freeAll);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern TransElemDescr* mdlTransient_addElemDescrExt(TransElemDescr* transient, msElementDescr* descriptor, int arg2, int arg3, int arg4, int arg5, uint arg6, int arg7, int arg8, int arg9, int arg10, Bentley.Ustn.DgnModelRef* modelRef);

    [DllImport("", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern msElementDescr* kl(Bentley.Ustn.Element.ElemHandle* pThis, ElemDescrPool** elemDescrPool);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlElmdscr_new(msElementDescr** newDescrPP, msElementDescr* oldDescrP, msElementUnion* newElemP);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlCell_getAnnotationScale(msElementDescr* edP, double* annotationScale);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlCell_setAnnotationScale(msElementDescr* edP, double* annotationScale);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlCell_setIsAnnotation(msElementDescr* edP, int isAnnotation);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int mdlCell_create(msElementUnion* elementP, char* cellName, _dPoint3d* originP, int addStdDef);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern void* _getFiberPtrId();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int code);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [DllImport("", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// DoStartup reports load failures through km. It passes the message held in the
    /// language-support string root and the caught exception, or null for a throw that is not an
    /// Exception.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void km(string message, Exception innerException);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void km(string message);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void kn();

    /// <summary>
    /// SafeExit passes the exception that started the cleanup and any exception raised during
    /// cleanup, or null, to ko.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ko(Exception innerException, Exception nestedException);

    /// <summary>
    /// RegisterExitEvents passes an EventHandler bound to OnProcessExit.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void kp(EventHandler handler);

    /// <summary>
    /// C runtime _cexit, called from ExitCallback only when ed is set.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static unsafe extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* pExPtrs);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// The native reference count is the 32-bit word at offset 4 of the ECObjectsInterop object.
    /// This increments it and returns the new value, so 1 becomes 2. The update is a plain
    /// read-modify-write, not Interlocked, so the same object must not be AddRef'd or Released from
    /// two threads at once.
    /// </summary>
    internal static unsafe int AddRef(ECObjectsInterop* s)
    {
        *(int*)((nint)s + 4) = *(int*)((nint)s + 4) + 1;
        return *(int*)((nint)s + 4);
    }

    /// <summary>
    /// Decrements the count at offset 4. When it falls to 0 or below, jp runs and the memory goes
    /// to delete, so the pointer must not be used after a return of 0 or less. Example: count 1
    /// becomes 0, the object is destroyed, and 0 is returned.
    /// </summary>
    internal static unsafe int Release(ECObjectsInterop* s)
    {
        *(int*)((nint)s + 4) = *(int*)((nint)s + 4) + -1;
        int count = *(int*)((nint)s + 4);
        // The count is copied to a local first because the object's memory is gone once delete
        // returns.
        if (count <= 0)
        {
            jp(s);
            delete((void*)s);
        }
        return count;
    }

    /// <summary>
    /// Allocates a normal (strong) GCHandle, which keeps obj alive until FreeHandle frees it, and
    /// writes the handle's value as a 32-bit int into *iGCHandle.
    /// </summary>
    internal static unsafe void StoreHandle(int* iGCHandle, object obj)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(obj));
        *iGCHandle = (int)handle;
    }

    /// <summary>
    /// Releases a handle written by StoreHandle; a slot holding 0 means no handle and the method
    /// returns at once. With dispose true, an IDisposable target is disposed and any other target
    /// is passed to ModelPropertiesHandler.ReleaseManagedTarget.
    /// </summary>
    internal static unsafe void FreeHandle(int* iGCHandle, [MarshalAs(UnmanagedType.U1)] bool dispose)
    {
        System.IDisposable idisposable = null;
        object target;
        int num = *iGCHandle;
        if (0 != num)
        {
            System.Runtime.InteropServices.GCHandle gchandle = System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)num);
            if (dispose)
            {
                // Target is read before Free, since a freed handle can no longer be dereferenced.
                target = gchandle.Target;
                idisposable = target as System.IDisposable;
                if (null == idisposable)
                {
                    ObneVik.ModelPropertiesHandler.ReleaseManagedTarget(target);
                }
            }
            // The slot is zeroed before Dispose runs, so a second FreeHandle on the same slot sees
            // 0 even if Dispose throws. The local idisposable keeps the object reachable in
            // between.
            gchandle.Free();
            *iGCHandle = 0;
            if (null != idisposable)
            {
                idisposable.Dispose();
            }
        }
    }

    /// <summary>
    /// Resolves the handle at offset 24 and returns its target as IECPropertyValue, or null if the
    /// target is of another type. Callers need a nonzero handle there; SetNativeValue checks this
    /// through HasPropertyValue first.
    /// </summary>
    internal static unsafe Bentley.ECObjects.Instance.IECPropertyValue GetPropertyValue(ECObjectsInterop* pThis)
    {
        System.Runtime.InteropServices.GCHandle gchandle = System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)(*(int*)((nint)pThis + 24)));
        return gchandle.Target as Bentley.ECObjects.Instance.IECPropertyValue;
    }

    /// <summary>
    /// Walks the properties of classDef depth-first and appends one access string per leaf to list,
    /// each prefixed with accessStringBase. Example: a struct property Pos whose class has X and Y
    /// adds "Pos.X" and "Pos.Y", and a string array Tags adds "Tags[0]". Members that are not
    /// ECProperty, and properties with a null Name, are skipped.
    /// </summary>
    internal static void GetAccessStringsForClassDefinition(Bentley.ECObjects.Schema.ECClass classDef, string accessStringBase, System.Collections.ArrayList list)
    {
        string name;
        Bentley.ECObjects.Schema.ECProperty ecproperty;
        System.Collections.IEnumerator enumerator = classDef.GetEnumerator();
        // The MoveNext before the do loop handles a class with no members, which adds nothing.
        if (enumerator.MoveNext())
        {
            do
            {
                ecproperty = enumerator.Current as Bentley.ECObjects.Schema.ECProperty;
                if (null != ecproperty)
                {
                    name = ecproperty.Name;
                    if (!(name == null))
                    {
                        Bentley.ECObjects.Schema.ECClass ecclass;
                        Bentley.ECObjects.Schema.ECArrayType ecarrayType;
                        Bentley.ECObjects.Schema.ECClass ecclass2;
                        Bentley.ECObjects.Schema.IECType type = ecproperty.Type;
                        ecclass2 = type as Bentley.ECObjects.Schema.ECClass;
                        if (null != ecclass2)
                        {
                            // A struct-typed property recurses with "name." added to the prefix,
                            // so nesting depth follows the class structure.
                            GetAccessStringsForClassDefinition(ecclass2, accessStringBase + name + ".", list);
                        }
                        else
                        {
                            ecarrayType = type as Bentley.ECObjects.Schema.ECArrayType;
                            if (null != ecarrayType)
                            {
                                // For an array, only index 0 is written. Struct elements recurse
                                // with "[0]." and give strings like "Items[0].Name".
                                ecclass = ecarrayType.ElementType as Bentley.ECObjects.Schema.ECClass;
                                if (null != ecclass)
                                {
                                    GetAccessStringsForClassDefinition(ecclass, accessStringBase + name + "[0].", list);
                                }
                                else
                                {
                                    list.Add(accessStringBase + name + "[0]");
                                }
                            }
                            else
                            {
                                // Any type that is neither an ECClass nor an ECArrayType is added
                                // under its plain prefixed name.
                                list.Add(accessStringBase + name);
                            }
                        }
                    }
                }
            } while (enumerator.MoveNext());
        }
    }

    /// <summary>
    /// Gets the managed target for the file from ECFilePropertiesHandler and asks PropertyManager
    /// for its instance list. On success it sets the byte at offset 16 to 1 and stores strong
    /// handles to the target at offset 12 and the list at offset 20. GetAccessStringsImpl later
    /// reads the handle at offset 20. The handles are stored only after the list is known to be
    /// non-null, so a failed call leaves offsets 12 and 20 as they were.
    /// </summary>
    internal static unsafe IECObjectsInteropStatus GetDesignFileInstanceListImpl(ECObjectsInterop* pThis, Bentley.DgnFile* dgnFileObj)
    {
        Bentley.ECObjects.Instance.ECInstanceList ecinstanceList;
        object obj;
        try
        {
            obj = ObneVik.ECFilePropertiesHandler.GetManagedTarget(dgnFileObj);
            ecinstanceList = Bentley.Properties.PropertyManager.Instance.GetObjectProperties(obj);
            if (null != ecinstanceList)
            {
                *(sbyte*)((nint)pThis + 16) = 1;
                StoreHandle((int*)((nint)pThis + 12), obj);
                StoreHandle((int*)((nint)pThis + 20), ecinstanceList);
                return IECObjectsInteropStatus.Success;
            }
        }
        catch (System.Exception ex)
        {
            // An exception is handed to SetExceptionMessageImpl and the method falls through to
            // NoInstances, the same status a null list gives.
            SetExceptionMessageImpl(pThis, ex);
        }
        return IECObjectsInteropStatus.NoInstances;
    }

    /// <summary>
    /// Same flow as the design-file version, except that the byte at offset 16 takes the flag that
    /// ModelPropertiesHandler.GetManagedTarget writes through its ref argument, not a fixed 1.
    /// </summary>
    internal static unsafe IECObjectsInteropStatus GetModelRefInstanceListImpl(ECObjectsInterop* pThis, Bentley.Ustn.DgnModelRef* modelRef)
    {
        Bentley.ECObjects.Instance.ECInstanceList ecinstanceList;
        object obj;
        try
        {
            bool flag = false;
            obj = ObneVik.ModelPropertiesHandler.GetManagedTarget(ref flag, modelRef);
            ecinstanceList = Bentley.Properties.PropertyManager.Instance.GetObjectProperties(obj);
            if (null != ecinstanceList)
            {
                *(bool*)((nint)pThis + 16) = flag;
                StoreHandle((int*)((nint)pThis + 12), obj);
                StoreHandle((int*)((nint)pThis + 20), ecinstanceList);
                return IECObjectsInteropStatus.Success;
            }
        }
        catch (System.Exception ex)
        {
            SetExceptionMessageImpl(pThis, ex);
        }
        return IECObjectsInteropStatus.NoInstances;
    }

    /// <summary>
    /// Clears the byte at offset 16 first, so it reads 0 even when the lookup fails. The element
    /// comes from GetTargetElement, and its properties are requested with the category argument -1
    /// and true. The handles at 12 and 20 are stored exactly as in the other two instance-list
    /// methods.
    /// </summary>
    internal static unsafe IECObjectsInteropStatus GetElementInstanceListImpl(ECObjectsInterop* pThis, Bentley.IElementRef* elementRef, Bentley.Ustn.DgnModelRef* dgnModelRef)
    {
        Bentley.ECObjects.Instance.ECInstanceList ecinstanceList;
        Bentley.Internal.MicroStation.Elements.Element element;
        try
        {
            *(sbyte*)((nint)pThis + 16) = 0;
            element = GetTargetElement(elementRef, dgnModelRef);
            ecinstanceList = Bentley.Properties.PropertyManager.Instance.GetElementProperties(element, unchecked((Bentley.ECObjects.UI.ECPropertyPane.PropertyCategory)(-1)), true);
            if (null != ecinstanceList)
            {
                StoreHandle((int*)((nint)pThis + 12), element);
                StoreHandle((int*)((nint)pThis + 20), ecinstanceList);
                return IECObjectsInteropStatus.Success;
            }
        }
        catch (System.Exception ex)
        {
            SetExceptionMessageImpl(pThis, ex);
        }
        return IECObjectsInteropStatus.NoInstances;
    }

    /// <summary>
    /// Picks a type name in order. First comes the pane's extended type name if it has one. A
    /// property with a type converter gives null. Otherwise the method returns the name of its
    /// ECType, or null when the type is not an ECType.
    /// </summary>
    internal static string GetExtendedTypeName(Bentley.ECObjects.Schema.IECProperty ecProperty)
    {
        Bentley.ECObjects.Schema.ECType ectype;
        string extendedTypeName = Bentley.ECObjects.UI.ECPropertyPane.GetExtendedTypeName(ecProperty);
        if (null != extendedTypeName)
        {
            return extendedTypeName;
        }
        if (null != Bentley.ECObjects.UI.ECPropertyPane.GetTypeConverter(ecProperty))
        {
            return null;
        }
        ectype = ecProperty.Type as Bentley.ECObjects.Schema.ECType;
        if (null == ectype)
        {
            return null;
        }
        return ectype.Name;
    }

    /// <summary>
    /// True only when a handle is present at offset 24 and the value-type code at offset 28 is
    /// greater than 0. SetNativeValue refuses to write otherwise.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasPropertyValue(ECObjectsInterop* pThis)
    {
        return 0 != *(int*)((nint)pThis + 24) && *(int*)((nint)pThis + 28) > 0;
    }

    /// <summary>
    /// Linear search over a fresh ScaleEnumerator wrapped in msclr.d. It matches either DisplayName
    /// with String.Equals (ordinal, case-sensitive) or Value by exact double equality, and returns
    /// the first match or null. The finally block disposes the wrapper on every path, including the
    /// early return.
    /// </summary>
    internal static Bentley.Internal.MicroStation.Scale FindScale([MarshalAs(UnmanagedType.U1)] bool findByName, string displayName, double scaleValue)
    {
        msclr.d scales = new msclr.d(new Bentley.Internal.MicroStation.ScaleEnumerator());
        try
        {
            while (scales.op_MemberSelection().MoveNext())
            {
                Bentley.Internal.MicroStation.Scale current = scales.op_MemberSelection().Current;
                bool matches;
                if (findByName)
                {
                    matches = current.DisplayName.Equals(displayName);
                }
                else
                {
                    // Exact comparison: a scale whose Value is 0.25 is found for 0.25 but not for
                    // 0.2500001.
                    matches = current.Value == scaleValue;
                }
                if (matches)
                {
                    return current;
                }
            }
            return null;
        }
        finally
        {
            ((System.IDisposable)scales).Dispose();
        }
    }

    /// <summary>
    /// With dataType 7, buffer is read as a null-terminated UTF-16 string and the scale is looked
    /// up by name. Any other dataType reads buffer as a double and looks it up by value. If
    /// FindScale finds nothing, null is assigned as NativeValue and Success is still returned. An
    /// exception goes to SetExceptionMessageImpl and gives SetValueFailed.
    /// </summary>
    internal static unsafe IECObjectsInteropStatus SetScaleValue(ECObjectsInterop* pThis, uint dataType, void* buffer)
    {
        Bentley.Internal.MicroStation.Scale scale;
        try
        {
            Bentley.ECObjects.Instance.IECPropertyValue iecpropertyValue = GetPropertyValue(pThis);
            double num;
            if (dataType == 7u)
            {
                string text;
                System.IntPtr textPointer = new System.IntPtr(buffer);
                text = System.Runtime.InteropServices.Marshal.PtrToStringUni(textPointer);
                scale = FindScale(true, text, 0.0);
            }
            else
            {
                num = *(double*)buffer;
                scale = FindScale(false, null, num);
            }
            iecpropertyValue.NativeValue = scale;
            return IECObjectsInteropStatus.Success;
        }
        catch (System.Exception ex)
        {
            SetExceptionMessageImpl(pThis, ex);
            return IECObjectsInteropStatus.SetValueFailed;
        }
    }

    /// <summary>
    /// Turns the raw buffer into a boxed managed value chosen by the code at offset 28 and assigns
    /// it to NativeValue. Code 1 is bool, 2 DateTime, 3 double, 4 DPoint3d copied by value, 5 int,
    /// 6 long and 7 UTF-16 string. With any other code, or with no property value, it returns
    /// InvalidDataType and leaves the property unchanged.
    /// </summary>
    internal static unsafe IECObjectsInteropStatus SetNativeValue(ECObjectsInterop* pThis, void* buffer)
    {
        try
        {
            if (!HasPropertyValue(pThis))
            {
                return IECObjectsInteropStatus.InvalidDataType;
            }
            object obj;
            Bentley.ECObjects.Instance.IECPropertyValue iecpropertyValue = GetPropertyValue(pThis);
            int valueType = *(int*)((nint)pThis + 28);
            switch (valueType)
            {
                case 1:
                    // One byte, not four: 0 is false and any other byte, such as 0x01 or 0xFF, is
                    // true.
                    obj = *(byte*)buffer != 0;
                    break;
                case 2:
                    // OLE Automation form: whole days plus a fraction of a day, so 1.5 is one day
                    // and twelve hours after the OLE Automation base date.
                    obj = System.DateTime.FromOADate(*(double*)buffer);
                    break;
                case 3:
                    obj = *(double*)buffer;
                    break;
                case 4:
                    // The buffer must hold a full DPoint3d. It is copied into the box, so later
                    // changes to the native buffer do not reach the property.
                    obj = *(Bentley.Geometry.DPoint3d*)buffer;
                    break;
                case 5:
                    obj = *(int*)buffer;
                    break;
                case 6:
                    obj = *(long*)buffer;
                    break;
                case 7:
                    // Reads UTF-16 up to the first zero char; the buffer must be null-terminated.
                    obj = System.Runtime.InteropServices.Marshal.PtrToStringUni(new System.IntPtr(buffer));
                    break;
                default:
                    return IECObjectsInteropStatus.InvalidDataType;
            }
            iecpropertyValue.NativeValue = obj;
            return IECObjectsInteropStatus.Success;
        }
        catch (System.Exception ex)
        {
            SetExceptionMessageImpl(pThis, ex);
            return IECObjectsInteropStatus.SetValueFailed;
        }
    }

    /// <summary>
    /// Shifts the managed value down by one before switching. Managed value 1 lands in case 0 and
    /// becomes ET_Boolean, and 21 becomes ET_VolumeLiquid. Zero, negative values and anything above
    /// 21 give ET_Unknown, so both enums must keep this order for the mapping to hold.
    /// </summary>
    internal static PropertyValueExtendedType ToNativeExtendedType(Bentley.ECObjects.UI.ECPropertyPane.PropertyExtendedType managedET)
    {
        switch ((int)managedET - 1)
        {
            case 0:
                return PropertyValueExtendedType.ET_Boolean;
            case 1:
                return PropertyValueExtendedType.ET_DateTime;
            case 2:
                return PropertyValueExtendedType.ET_Double;
            case 3:
                return PropertyValueExtendedType.ET_Integer;
            case 4:
                return PropertyValueExtendedType.ET_Long;
            case 5:
                return PropertyValueExtendedType.ET_Font;
            case 6:
                return PropertyValueExtendedType.ET_Text;
            case 7:
                return PropertyValueExtendedType.ET_Angle;
            case 8:
                return PropertyValueExtendedType.ET_Area;
            case 9:
                return PropertyValueExtendedType.ET_CourseHours;
            case 10:
                return PropertyValueExtendedType.ET_Date;
            case 11:
                return PropertyValueExtendedType.ET_Distance;
            case 12:
                return PropertyValueExtendedType.ET_FileName;
            case 13:
                return PropertyValueExtendedType.ET_GenericPercentFull;
            case 14:
                return PropertyValueExtendedType.ET_Latitude;
            case 15:
                return PropertyValueExtendedType.ET_Longitude;
            case 16:
                return PropertyValueExtendedType.ET_PerCent1;
            case 17:
                return PropertyValueExtendedType.ET_TimeOfDay;
            case 18:
                return PropertyValueExtendedType.ET_Uri;
            case 19:
                return PropertyValueExtendedType.ET_Volume;
            case 20:
                return PropertyValueExtendedType.ET_VolumeLiquid;
            default:
                return PropertyValueExtendedType.ET_Unknown;
        }
    }

    /// <summary>
    /// Classifies a property by the CLR type behind its primitive type. For arrays the element type
    /// is classified, so an array of int reports PVT_Int just like a single int. Bool, int, long,
    /// double, DateTime and string are tested by TypeCode. After those, DPoint3d gives PVT_XYZArray
    /// and Scale gives PVT_Scale by exact type.
    /// </summary>
    internal static PropertyValueType GetPropertyValueType(Bentley.ECObjects.Schema.IECProperty ecProperty)
    {
        System.Type runtimeType;
        Bentley.ECObjects.Schema.IECType type = ecProperty.Type;
        Bentley.ECObjects.Schema.ECArrayType ecarrayType = type as Bentley.ECObjects.Schema.ECArrayType;
        if (null != ecarrayType)
        {
            type = ecarrayType.ElementType;
        }
        Bentley.ECObjects.Schema.IECPrimitiveType iecprimitiveType = type as Bentley.ECObjects.Schema.IECPrimitiveType;
        if (null == iecprimitiveType)
        {
            // Struct-typed properties and arrays of structs are not IECPrimitiveType and end here.
            return PropertyValueType.PVT_Not_Primitive;
        }
        runtimeType = iecprimitiveType.NativeCLRType;
        System.TypeCode typeCode = System.Type.GetTypeCode(runtimeType);
        if (typeCode != System.TypeCode.Boolean)
        {
            if (typeCode != System.TypeCode.Int32)
            {
                if (typeCode != System.TypeCode.Int64)
                {
                    if (typeCode != System.TypeCode.Double)
                    {
                        if (typeCode != System.TypeCode.DateTime)
                        {
                            if (typeCode != System.TypeCode.String)
                            {
                                // Types such as short, float or decimal match none of the
                                // TypeCodes above. Unless they are DPoint3d or Scale, they fall
                                // through to PVT_Not_Primitive.
                                if (runtimeType == typeof(Bentley.Geometry.DPoint3d))
                                {
                                    return PropertyValueType.PVT_XYZArray;
                                }
                                if (runtimeType != typeof(Bentley.Internal.MicroStation.Scale))
                                {
                                    return PropertyValueType.PVT_Not_Primitive;
                                }
                                return PropertyValueType.PVT_Scale;
                            }
                            return PropertyValueType.PVT_String;
                        }
                        return PropertyValueType.PVT_Time;
                    }
                    return PropertyValueType.PVT_Double;
                }
                return PropertyValueType.PVT_Long;
            }
            return PropertyValueType.PVT_Int;
        }
        return PropertyValueType.PVT_Bool;
    }

    /// <summary>
    /// Resolves the instance-list handle at offset 20, set by the instance-list methods, and passes
    /// its target to GetAccessStringsForInstanceList. On an exception the message goes to
    /// SetExceptionMessageImpl and null is returned.
    /// </summary>
    internal static unsafe char** GetAccessStringsImpl(ECObjectsInterop* pThis)
    {
        try
        {
            System.Runtime.InteropServices.GCHandle gchandle = System.Runtime.InteropServices.GCHandle.FromIntPtr((System.IntPtr)(*(int*)((nint)pThis + 20)));
            return GetAccessStringsForInstanceList(gchandle.Target as Bentley.ECObjects.Instance.ECInstanceList);
        }
        catch (System.Exception ex)
        {
            SetExceptionMessageImpl(pThis, ex);
            return null;
        }
    }

    /// <summary>
    /// Requests room for _Count wide chars at two bytes each, so _Count 8 asks memutil_malloc for
    /// 16 bytes. The product fits in uint for any _Count up to 2147483647.
    /// </summary>
    internal static unsafe char* Allocate(Bentley.Memory.i* s, uint _Count)
    {
        return (char*)memutil_malloc(_Count * 2u, 1299005804);
    }

    /// <summary>
    /// Copies up to _Count chars of _Right, starting at _Roff, into s. Both strings share the
    /// layout these helpers use: size at offset 20 and capacity at 24. Offset 4 holds the chars
    /// themselves when capacity is below 8, or a pointer to heap storage when capacity is 8 or
    /// more.
    /// </summary>
    internal static unsafe std.h* Assign(std.h* s, std.h* _Right, uint _Roff, uint _Count)
    {
        if ((uint)(*(int*)((nint)_Right + 20)) < _Roff)
        {
            jx();
        }
        // Chars available after the offset, clipped to _Count. With size 10 and _Roff 3, _Count
        // 100 copies 7 and _Count 4 copies 4.
        uint num = (uint)(*(int*)((nint)_Right + 20)) - _Roff;
        if (_Count < num)
        {
            num = _Count;
        }
        // Assigning a string to itself trims it in place instead of copying over its own buffer.
        // Example: size 10, _Roff 2, num 5. The first Erase keeps chars 0..6 and the second
        // removes 0..1, leaving the original chars 2..6. The tail goes first so the offsets of the
        // kept range stay valid.
        if ((nint)s == (nint)_Right)
        {
            Erase(s, num + _Roff, uint.MaxValue);
            Erase(s, 0u, _Roff);
        }
        else if (Reserve(s, num, false))
        {
            // Reserve returns false when num is 0, so an empty copy skips jr. The capacity at
            // offset 24 is read after Reserve, which may have grown it.
            jr(Begin(s), (uint)(*(int*)((nint)s + 24)), (char*)((int)(_Roff * 2u) + (nint)CStr(_Right)), num);
            ff(s, num);
        }
        return s;
    }

    /// <summary>
    /// Makes room for _Newsize chars and returns whether _Newsize is nonzero. Growth goes to fk
    /// along with the current size. With _Trim, a size below 8 goes through Tidy, which returns to
    /// the inline buffer keeping min(_Newsize, size) chars. Otherwise a request of 0 passes 0 to
    /// ff. Example: capacity 7 and _Newsize 20 take the fk branch, while capacity 15, _Newsize 3
    /// and _Trim false change nothing and return true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool Reserve(std.h* s, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
    {
        if (2147483646u < _Newsize)
        {
            jw();
        }
        if ((uint)(*(int*)((nint)s + 24)) < _Newsize)
        {
            fk(s, _Newsize, (uint)(*(int*)((nint)s + 20)));
        }
        else if (_Trim && _Newsize < 8u)
        {
            uint num;
            uint num2 = (uint)(*(int*)((nint)s + 20));
            if (_Newsize < num2)
            {
                num = _Newsize;
            }
            else
            {
                num = num2;
            }
            Tidy(s, true, num);
        }
        else if (_Newsize == 0u)
        {
            ff(s, 0u);
        }
        return 0u < _Newsize;
    }

    /// <summary>
    /// Moves a heap-backed string back into the inline buffer, keeping its first _Newsize chars,
    /// and frees the heap block. It then marks capacity 7 and passes _Newsize to ff. When _Built is
    /// false or the string is already inline, only those last two steps run.
    /// </summary>
    internal static unsafe void Tidy(std.h* s, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
    {
        if (_Built && 8u <= (uint)(*(int*)((nint)s + 24)))
        {
            char* buffer;
            std.h* localBuffer = (std.h*)((nint)s + 4);
            // The heap pointer is read before the copy because the inline chars and this pointer
            // share the bytes at offset 4, and the copy overwrites them.
            buffer = (char*)(*(int*)localBuffer);
            if (0u < _Newsize)
            {
                // The destination capacity is the 8-char inline buffer. Reserve only reaches Tidy
                // with sizes below 8, and DestroyWString passes 0.
                jr((char*)localBuffer, 8u, buffer, _Newsize);
            }
            memutil_free((void*)buffer);
        }
        *(int*)((nint)s + 24) = 7;
        ff(s, _Newsize);
    }

    /// <summary>
    /// Returns the start of the chars: the stored heap pointer when capacity is 8 or more,
    /// otherwise the address of the inline buffer at offset 4.
    /// </summary>
    internal static unsafe char* CStr(std.h* s)
    {
        nint pointer;
        if (8u <= (uint)(*(int*)((nint)s + 24)))
        {
            pointer = *(int*)((nint)s + 4);
        }
        else
        {
            pointer = (nint)s + 4;
        }
        return (char*)pointer;
    }

    /// <summary>
    /// Removes up to _Count chars at _Off by shifting the tail left, then passes the reduced size
    /// to ff. A _Count past the end is clipped, so uint.MaxValue erases to the end. Example: with
    /// size 10, _Off 3 and _Count 4, chars 7..9 move to 3..5 and the size becomes 6.
    /// </summary>
    internal static unsafe std.h* Erase(std.h* s, uint _Off, uint _Count)
    {
        if ((uint)(*(int*)((nint)s + 20)) < _Off)
        {
            jx();
        }
        uint num = (uint)(*(int*)((nint)s + 20)) - _Off;
        if (num < _Count)
        {
            _Count = num;
        }
        if (0u < _Count)
        {
            // The destination capacity passed is capacity minus _Off, the room from the write
            // position to the end of the buffer.
            MoveChars((char*)((int)(_Off * 2u) + (nint)Begin(s)), (uint)(*(int*)((nint)s + 24)) - _Off, (char*)((int)((_Off + _Count) * 2u) + (nint)Begin(s)), num - _Count);
            ff(s, (uint)(*(int*)((nint)s + 20)) - _Count);
        }
        return s;
    }

    /// <summary>
    /// Same result as CStr. Assign, Erase, End and Inside call this one.
    /// </summary>
    internal static unsafe char* Begin(std.h* s)
    {
        nint pointer;
        if (8u <= (uint)(*(int*)((nint)s + 24)))
        {
            pointer = *(int*)((nint)s + 4);
        }
        else
        {
            pointer = (nint)s + 4;
        }
        return (char*)pointer;
    }

    /// <summary>
    /// Thin forwarders with unchanged arguments: CopyChars calls jr and MoveChars calls js.
    /// </summary>
    internal static unsafe char* CopyChars(char* _First1, uint _Size, char* _First2, uint _Count)
    {
        return jr(_First1, _Size, _First2, _Count);
    }

    internal static unsafe char* MoveChars(char* _First1, uint _Size, char* _First2, uint _Count)
    {
        return js(_First1, _Size, _First2, _Count);
    }

    /// <summary>
    /// Loads the print manager assembly by simple name and returns the named type from it, or null
    /// if GetType finds no such type. A missing assembly surfaces as an exception from
    /// Assembly.Load, not as a null return.
    /// </summary>
    internal static System.Type GetPrintManagerType()
    {
        System.Reflection.Assembly assembly;
        System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
        assemblyName.Name = "Bentley.MicroStation.PrintManager";
        assembly = System.Reflection.Assembly.Load(assemblyName);
        if (null == assembly)
        {
            return null;
        }
        return assembly.GetType("Bentley.MicroStation.Print.PrintManager");
    }

    /// <summary>
    /// Same pattern for the print foundation type, which lives in its own assembly.
    /// </summary>
    internal static System.Type GetPrintFoundationType()
    {
        System.Reflection.Assembly assembly;
        System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName();
        assemblyName.Name = "Bentley.MicroStation.PrintFoundation";
        assembly = System.Reflection.Assembly.Load(assemblyName);
        if (null == assembly)
        {
            return null;
        }
        return assembly.GetType("Bentley.MicroStation.Print.PrintFoundation");
    }

    /// <summary>
    /// Builds a WString in place by treating its memory as the wide-string layout above and copying
    /// the null-terminated str into it. DestroyWString undoes this.
    /// </summary>
    internal static unsafe Bentley.WString* ConstructWString(Bentley.WString* s, char* str)
    {
        ConstructString((std.h*)s, str);
        return s;
    }

    /// <summary>
    /// Tidy with _Built true and size 0 frees any heap buffer and leaves an empty inline string.
    /// </summary>
    internal static unsafe void DestroyWString(Bentley.WString* s)
    {
        Tidy((std.h*)s, true, 0u);
    }

    /// <summary>
    /// Sets ch on the first call; later calls find it already true and change nothing.
    /// CreateNativeECFieldManager calls this before it allocates.
    /// </summary>
    internal static void InitializeECFieldDLL()
    {
        if (!ch)
        {
            ch = true;
        }
    }

    internal static void TerminateECFieldDLL()
    {
    }

    /// <summary>
    /// Copies a managed string into a std.g by passing ke a temporary ANSI copy from
    /// StringToHGlobalAnsi. A null string calls kf instead.
    /// </summary>
    internal static unsafe void SetStdString(std.g* os, string s)
    {
        if ((string)null == s)
        {
            kf(os);
        }
        else
        {
            sbyte* ansiText;
            System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(s);
            ansiText = (sbyte*)hglobal.ToPointer();
            ke(os, ansiText);
            System.IntPtr ansiPointer = new System.IntPtr((void*)ansiText);
            // The ANSI block is freed as soon as ke returns, so nothing may keep ansiText beyond
            // that call.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ansiPointer);
        }
    }

    /// <summary>
    /// Each NativeECFieldImpl keeps its ECField handle at offset 4 and its MemoryBlock handle at
    /// offset 8. This overload writes the field's ToString() into a WString through fw.
    /// </summary>
    internal static unsafe void GetFieldString(ObneVik.NativeECFieldImpl* s, Bentley.WString* value)
    {
        ObneVik.ECField ecfield;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ecfield = (ObneVik.ECField)gchandle.Target;
        fw(value, ecfield.ToString());
    }

    /// <summary>
    /// Same text as the WString overload, but written to a std.g through SetStdString, so it passes
    /// through an ANSI conversion.
    /// </summary>
    internal static unsafe void GetFieldString(ObneVik.NativeECFieldImpl* s, std.g* value)
    {
        ObneVik.ECField ecfield;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ecfield = (ObneVik.ECField)gchandle.Target;
        SetStdString(value, ecfield.ToString());
    }

    /// <summary>
    /// Writes the field's display string for the given EvaluationReason, converted to ANSI by
    /// SetStdString.
    /// </summary>
    internal static unsafe void GetDisplayString(ObneVik.NativeECFieldImpl* s, std.g* value, EvaluationReason reason)
    {
        ObneVik.ECField ecfield;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ecfield = (ObneVik.ECField)gchandle.Target;
        SetStdString(value, ecfield.GetValueDisplayString(reason));
    }

    /// <summary>
    /// WString form of GetDisplayString; fw receives the managed string directly.
    /// </summary>
    internal static unsafe void GetDisplayString(ObneVik.NativeECFieldImpl* s, Bentley.WString* value, EvaluationReason reason)
    {
        ObneVik.ECField ecfield;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ecfield = (ObneVik.ECField)gchandle.Target;
        fw(value, ecfield.GetValueDisplayString(reason));
    }

    /// <summary>
    /// Wraps depLinkage in an ECFieldElement tied to this field and adds it to the field's
    /// dependents. The handle at offset 4 is resolved twice, once for the constructor argument and
    /// once for the call, and both give the same ECField. The result is always 0; failures in the
    /// managed calls surface only as exceptions.
    /// </summary>
    internal static unsafe int AddDependentElement(ObneVik.NativeECFieldImpl* s, dependencyLinkage* depLinkage)
    {
        System.IntPtr secondPointer;
        ObneVik.ECField ecfield;
        System.IntPtr firstPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle;
        System.Runtime.InteropServices.GCHandle gchandle2 = (System.Runtime.InteropServices.GCHandle)firstPointer;
        ecfield = (ObneVik.ECField)gchandle2.Target;
        secondPointer = new System.IntPtr(*(int*)((nint)s + 4));
        gchandle = (System.Runtime.InteropServices.GCHandle)secondPointer;
        ((ObneVik.ECField)gchandle.Target).AddDependentElement(new ObneVik.ECFieldElement(ecfield, depLinkage));
        return 0;
    }

    /// <summary>
    /// Removes the dependent at index. The result is always 0, and errors surface only as
    /// exceptions.
    /// </summary>
    internal static unsafe int DeleteDependentElement(ObneVik.NativeECFieldImpl* s, int index)
    {
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ((ObneVik.ECField)gchandle.Target).DeleteDependentElement(index);
        return 0;
    }

    /// <summary>
    /// Saves the field into a new MemoryBlock built with argument 100. That block then becomes the
    /// target of the handle at offset 8, replacing any earlier block. The method returns the
    /// block's Offset after the save; PopulateFromXAttribute resets Offset to 0 before reading.
    /// </summary>
    internal static unsafe int SaveToMemoryBlock(ObneVik.NativeECFieldImpl* s)
    {
        ObneVik.MemoryBlock memoryBlock = new ObneVik.MemoryBlock(100);
        System.IntPtr blockPointer;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle;
        System.Runtime.InteropServices.GCHandle gchandle2 = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        ((ObneVik.ECField)gchandle2.Target).SaveToMemoryBlock(memoryBlock);
        blockPointer = new System.IntPtr(*(int*)((nint)s + 8));
        gchandle = (System.Runtime.InteropServices.GCHandle)blockPointer;
        gchandle.Target = memoryBlock;
        return memoryBlock.Offset;
    }

    /// <summary>
    /// Returns -1 when the handle at offset 8 has no target or xAttribute is null, and 0 after a
    /// read. The block's Offset is reset to 0 first, then RawReadData gets the pointer and the
    /// block's own Size, so the block must already match the stored data. With release true, the
    /// target is then cleared, and further calls return -1 until SaveToMemoryBlock sets a block
    /// again.
    /// </summary>
    internal static unsafe int PopulateFromXAttribute(ObneVik.NativeECFieldImpl* s, void* xAttribute, [MarshalAs(UnmanagedType.U1)] bool release)
    {
        System.IntPtr readPointer;
        System.IntPtr dataPointer;
        ObneVik.MemoryBlock memoryBlock;
        System.IntPtr offsetPointer;
        System.IntPtr sizePointer;
        System.IntPtr releasePointer;
        System.IntPtr checkPointer = new System.IntPtr(*(int*)((nint)s + 8));
        System.Runtime.InteropServices.GCHandle gchandle;
        System.Runtime.InteropServices.GCHandle gchandle2;
        System.Runtime.InteropServices.GCHandle gchandle3;
        System.Runtime.InteropServices.GCHandle gchandle4;
        System.Runtime.InteropServices.GCHandle gchandle5 = (System.Runtime.InteropServices.GCHandle)checkPointer;
        if (gchandle5.Target != null && xAttribute != null)
        {
            offsetPointer = new System.IntPtr(*(int*)((nint)s + 8));
            gchandle = (System.Runtime.InteropServices.GCHandle)offsetPointer;
            ((ObneVik.MemoryBlock)gchandle.Target).Offset = 0;
            dataPointer = new System.IntPtr(xAttribute);
            sizePointer = new System.IntPtr(*(int*)((nint)s + 8));
            gchandle2 = (System.Runtime.InteropServices.GCHandle)sizePointer;
            memoryBlock = (ObneVik.MemoryBlock)gchandle2.Target;
            readPointer = new System.IntPtr(*(int*)((nint)s + 8));
            gchandle3 = (System.Runtime.InteropServices.GCHandle)readPointer;
            ((ObneVik.MemoryBlock)gchandle3.Target).RawReadData(dataPointer, memoryBlock.Size);
            if (release)
            {
                releasePointer = new System.IntPtr(*(int*)((nint)s + 8));
                gchandle4 = (System.Runtime.InteropServices.GCHandle)releasePointer;
                gchandle4.Target = null;
            }
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// Passes the linkage pointer and index to the field and returns its result unchanged.
    /// </summary>
    internal static unsafe int GetDependentElement(ObneVik.NativeECFieldImpl* s, dependencyLinkage* dependencyLinkageP, uint index)
    {
        System.IntPtr linkagePointer = new System.IntPtr((void*)dependencyLinkageP);
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        return ((ObneVik.ECField)gchandle.Target).GetDependentElement(linkagePointer, index);
    }

    /// <summary>
    /// Saves the field to a byte array, allocates the same number of bytes with kg and copies the
    /// array in. The pointer goes back through ppPersistentFormat and the length through pSize.
    /// Example: a 40-byte array sets *pSize to 40 and copies 40 bytes.
    /// </summary>
    internal static unsafe void SaveToPersistentFormat(ObneVik.NativeECFieldImpl* s, void** ppPersistentFormat, int* pSize)
    {
        void* buffer;
        int length;
        byte[] array;
        System.IntPtr bufferPointer;
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        array = ((ObneVik.ECField)gchandle.Target).SaveToPersistentFormat();
        length = array.Length;
        *pSize = length;
        buffer = kg((uint)length);
        *(int*)ppPersistentFormat = (int)buffer;
        bufferPointer = (System.IntPtr)buffer;
        System.Runtime.InteropServices.Marshal.Copy(array, 0, bufferPointer, *pSize);
    }

    /// <summary>
    /// Forwards to the field's own check; the U1 return marshals it to native code as a one-byte
    /// bool.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool InternalDataNeedsUpdate(ObneVik.NativeECFieldImpl* s)
    {
        System.IntPtr fieldPointer = new System.IntPtr(*(int*)((nint)s + 4));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)fieldPointer;
        return ((ObneVik.ECField)gchandle.Target).InternalDataNeedsUpdate();
    }

    /// <summary>
    /// Returns null for a null field. Otherwise it allocates a 12-byte NativeECFieldImpl, with
    /// words at offsets 0, 4 and 8, the last two holding the field and block handles, and
    /// constructs it around ecfield through fx.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* WrapField(ObneVik.ECField ecfield)
    {
        if (null == ecfield)
        {
            return null;
        }
        ObneVik.NativeECFieldImpl* impl = (ObneVik.NativeECFieldImpl*)@new(12u);
        ObneVik.NativeECFieldImpl* result;
        bool constructed = false;
        try
        {
            if (impl != null)
            {
                result = fx(impl, ecfield);
            }
            else
            {
                result = null;
            }
            // constructed becomes true only after fx returns, so if fx throws, the finally block
            // gives the raw memory back to delete. When @new returns null, the result is null and
            // fx is never called.
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)impl);
            }
        }
        return (ObneVik.NativeECField*)result;
    }

    /// <summary>
    /// The four CreateField overloads differ only in how the text arrives. char* arguments are read
    /// as null-terminated UTF-16 and sbyte* arguments as null-terminated ANSI.
    /// ECFieldManager.Instance then builds the field and WrapField gives it a native wrapper, or
    /// null if no field was made.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* CreateField(ObneVik.NativeECFieldManagerImpl* s, char* evaluatorId, char* expression, char* format, Bentley.Ustn.DgnModelRef* modelRef)
    {
        nint modelRefPointer = (System.IntPtr)(void*)modelRef;
        ObneVik.ECField ecfield = (ObneVik.ECField)ObneVik.ECFieldManager.Instance.CreateField(new string(evaluatorId), new string(expression), new string(format), modelRefPointer);
        return WrapField(ecfield);
    }

    /// <summary>
    /// Single-string form: the whole field text arrives in one UTF-16 string.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* CreateField(ObneVik.NativeECFieldManagerImpl* s, char* @string, Bentley.Ustn.DgnModelRef* modelRef)
    {
        nint modelRefPointer = (System.IntPtr)(void*)modelRef;
        ObneVik.ECField ecfield = (ObneVik.ECField)ObneVik.ECFieldManager.Instance.CreateField(new string(@string), modelRefPointer);
        return WrapField(ecfield);
    }

    /// <summary>
    /// ANSI form of the three-part overload. new string(sbyte*) decodes using the system's current
    /// code page.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* CreateField(ObneVik.NativeECFieldManagerImpl* s, sbyte* evaluatorId, sbyte* expression, sbyte* format, Bentley.Ustn.DgnModelRef* modelRef)
    {
        nint modelRefPointer = (System.IntPtr)(void*)modelRef;
        ObneVik.ECField ecfield = (ObneVik.ECField)ObneVik.ECFieldManager.Instance.CreateField(new string(evaluatorId), new string(expression), new string(format), modelRefPointer);
        return WrapField(ecfield);
    }

    /// <summary>
    /// ANSI form of the single-string overload.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* CreateField(ObneVik.NativeECFieldManagerImpl* s, sbyte* @field, Bentley.Ustn.DgnModelRef* modelRef)
    {
        nint modelRefPointer = (System.IntPtr)(void*)modelRef;
        ObneVik.ECField ecfield = (ObneVik.ECField)ObneVik.ECFieldManager.Instance.CreateField(new string(@field), modelRefPointer);
        return WrapField(ecfield);
    }

    /// <summary>
    /// Rebuilds a field from length bytes at persistentFormatIn through the manager's
    /// LoadFromPersistentFormat, then wraps it like CreateField.
    /// </summary>
    internal static unsafe ObneVik.NativeECField* CreateFieldFromPersistentFormat(ObneVik.NativeECFieldManagerImpl* s, void* persistentFormatIn, int length, void* modelRefIn)
    {
        System.IntPtr persistentFormat = new System.IntPtr(persistentFormatIn);
        System.IntPtr modelRefPointer = (System.IntPtr)modelRefIn;
        ObneVik.ECField ecfield = (ObneVik.ECField)ObneVik.ECFieldManager.Instance.LoadFromPersistentFormat(persistentFormat, length, modelRefPointer);
        return WrapField(ecfield);
    }

    /// <summary>
    /// Appends two strings per registered handler to pList through gm: the editor's display string,
    /// then the evaluator ID. Three handlers give six entries in that alternating order, so readers
    /// must step by two. The result is always 0.
    /// </summary>
    internal static unsafe int GetEvaluatorIds(ObneVik.NativeECFieldManagerImpl* s, stringList* pList)
    {
        System.Collections.ArrayList handlers;
        ObneVik.IFieldHandler ifieldHandler;
        System.IntPtr managerPointer = new System.IntPtr(*(int*)((nint)s + 8));
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)managerPointer;
        handlers = ((ObneVik.ECFieldManager)gchandle.Target).Handlers;
        for (int index = 0; index < handlers.Count; index++)
        {
            ifieldHandler = (ObneVik.IFieldHandler)handlers[index];
            gm(pList, ifieldHandler.FieldEditor.EditorDisplayString);
            gm(pList, ifieldHandler.EvaluatorID);
        }
        return 0;
    }

    /// <summary>
    /// Uses string.CompareTo, a culture-sensitive comparison, and returns the first handler whose
    /// EvaluatorID compares equal to id, or null when none does. The manager comes from the handle
    /// at offset 8.
    /// </summary>
    internal static unsafe ObneVik.IFieldHandler GetFieldHandler(ObneVik.NativeECFieldManagerImpl* s, sbyte* id)
    {
        System.Collections.ArrayList handlers = GetManager((ag*)((nint)s + 8)).Handlers;
        string text = new string(id);
        for (int index = 0; index < handlers.Count; index++)
        {
            ObneVik.IFieldHandler result = (ObneVik.IFieldHandler)handlers[index];
            if (0 == text.CompareTo(result.EvaluatorID))
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// False when no handler matches evaluatorId; otherwise the matching handler's
    /// ElementSourceRequired value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ElementSourceRequired(ObneVik.NativeECFieldManagerImpl* s, sbyte* evaluatorId)
    {
        ObneVik.IFieldHandler ifieldHandler = GetFieldHandler(s, evaluatorId);
        bool elementSourceRequired;
        if (null != ifieldHandler)
        {
            elementSourceRequired = ifieldHandler.ElementSourceRequired;
        }
        else
        {
            elementSourceRequired = false;
        }
        return elementSourceRequired;
    }

    /// <summary>
    /// Asks the manager to build a property expression from enabler, class name and access string,
    /// then copies it into expression as ANSI. It returns 32768 when the manager returns null,
    /// leaving expression unchanged, and 0 on success.
    /// </summary>
    internal static unsafe int FormatExpression(ObneVik.NativeECFieldManagerImpl* s, sbyte* expression, sbyte* enabler, sbyte* className, sbyte* accessString)
    {
        string text = GetManager((ag*)((nint)s + 8)).FormatPropertyExpression(new string(enabler), new string(className), new string(accessString));
        if ((string)null == text)
        {
            return 32768;
        }
        System.IntPtr hglobal = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(text);
        sbyte* ansiText = (sbyte*)hglobal.ToPointer();
        sbyte* source = ansiText;
        sbyte* target = expression;
        sbyte current;
        // The do-while copies the terminating zero byte too, so expression must have room for the
        // whole formatted text plus one byte.
        do
        {
            current = *source;
            *target = current;
            source++;
            target++;
        } while (current != 0);
        System.Runtime.InteropServices.Marshal.FreeHGlobal(new System.IntPtr((void*)ansiText));
        return 0;
    }

    /// <summary>
    /// Runs InitializeECFieldDLL, then allocates a 12-byte NativeECFieldManagerImpl and constructs
    /// it with gn. The cleanup-on-throw pattern is the same as in WrapField. GetEvaluatorIds and
    /// GetFieldHandler read the manager handle at offset 8 of this block.
    /// </summary>
    internal static unsafe ObneVik.NativeECFieldManager* CreateNativeECFieldManager()
    {
        InitializeECFieldDLL();
        ObneVik.NativeECFieldManagerImpl* impl = (ObneVik.NativeECFieldManagerImpl*)@new(12u);
        ObneVik.NativeECFieldManagerImpl* result;
        bool constructed = false;
        try
        {
            if (impl != null)
            {
                result = gn(impl);
            }
            else
            {
                result = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)impl);
            }
        }
        return (ObneVik.NativeECFieldManager*)result;
    }

    /// <summary>
    /// Reserve, reached through Assign, reads the capacity at offset 24, so the empty inline state
    /// (capacity 7, size passed to ff as 0) must be set before the copy.
    /// </summary>
    internal static unsafe std.h* ConstructString(std.h* s, char* _Ptr)
    {
        *(int*)((nint)s + 24) = 7;
        ff(s, 0u);
        Assign(s, _Ptr);
        return s;
    }

    /// <summary>
    /// These root helpers keep a managed reference in the first 32-bit word of a native struct.
    /// Alloc creates a strong GCHandle with no target, Set changes its Target, and Free releases it
    /// and writes 0. Each Alloc must be matched by exactly one Free.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ae* AllocFieldRoot(ae* s)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)s = (int)handle;
        return s;
    }

    /// <summary>
    /// Writing 0 after Free leaves the word without the value of a released handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeFieldRoot(ae* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Free();
        *(int*)s = 0;
    }

    /// <summary>
    /// Changing Target keeps the same handle value, so native copies of the word stay valid.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ae* SetFieldRoot(ae* s, ObneVik.ECField _Val)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Target = _Val;
        return s;
    }

    /// <summary>
    /// Same pattern for the MemoryBlock root that SaveToMemoryBlock and PopulateFromXAttribute use
    /// at offset 8.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe af* AllocBlockRoot(af* s)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)s = (int)handle;
        return s;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeBlockRoot(af* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Free();
        *(int*)s = 0;
    }

    /// <summary>
    /// Same pattern for the manager root that GetManager reads back.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe ag* AllocManagerRoot(ag* s)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)s = (int)handle;
        return s;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeManagerRoot(ag* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Free();
        *(int*)s = 0;
    }

    [DebuggerStepThrough]
    internal static unsafe ag* SetManagerRoot(ag* s, ObneVik.ECFieldManager _Val)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Target = _Val;
        return s;
    }

    /// <summary>
    /// Casts the handle's target to ECFieldManager; a root whose Target was never set gives null.
    /// </summary>
    internal static unsafe ObneVik.ECFieldManager GetManager(ag* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        return (ObneVik.ECFieldManager)gchandle.Target;
    }

    /// <summary>
    /// Copies a null-terminated string, with kd(_Ptr) supplying the count that fe receives.
    /// </summary>
    internal static unsafe std.h* Assign(std.h* s, char* _Ptr)
    {
        return fe(s, _Ptr, kd(_Ptr));
    }

    /// <summary>
    /// Fills a two-word result. The second word points one past the last char (Begin plus size * 2
    /// bytes) and the first is set to -2. Example: size 5 with Begin at address A gives A+10.
    /// </summary>
    internal static unsafe std.j* End(std.h* s, std.j* result)
    {
        char* end = (char*)(*(int*)((nint)s + 20) * 2 + (nint)Begin(s));
        *(int*)((nint)result + 4) = (int)end;
        *(int*)result = -2;
        return result;
    }

    /// <summary>
    /// True when _Ptr lies in the used part of the buffer, from Begin up to but not including Begin
    /// + 2 * size. A pointer into spare capacity counts as outside. Example: with size 4 at A, A+6
    /// is inside and A+8 is not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool Inside(std.h* s, char* _Ptr)
    {
        if ((nuint)(nint)_Ptr >= (nuint)(nint)Begin(s) && (nuint)(*(int*)((nint)s + 20) * 2 + (nint)Begin(s)) > (nuint)(nint)_Ptr)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ScopedString layout read here: a byte flag at offset 4, a string root at 8 and a cached ANSI
    /// block at 12. A nonzero flag gives IntPtr.Zero. Otherwise the managed string is converted
    /// once and the cached block is returned on later calls, so a later change to the string root
    /// is not reflected.
    /// </summary>
    internal static unsafe nint GetAnsiString(Bentley.Interop.ScopedString* s)
    {
        if (*(byte*)((nint)s + 4) != 0)
        {
            return System.IntPtr.Zero;
        }
        if (0 == *(int*)((nint)s + 12))
        {
            System.IntPtr ansiText = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(GetStringRoot((aj*)((nint)s + 8)));
            *(int*)((nint)s + 12) = (int)ansiText;
        }
        return *(int*)((nint)s + 12);
    }

    /// <summary>
    /// Pointer form of GetAnsiString. It repeats the flag test, so a set flag gives null.
    /// </summary>
    internal static unsafe sbyte* GetAnsiPointer(Bentley.Interop.ScopedString* s)
    {
        if (*(byte*)((nint)s + 4) != 0)
        {
            return null;
        }
        System.IntPtr ansiText = GetAnsiString(s);
        return (sbyte*)ansiText.ToPointer();
    }

    /// <summary>
    /// Same root pattern for a string. ConstructLanguageSupport and DestroyLanguageSupport pair
    /// these on a b.LanguageSupport, whose root holds the current load-failure message.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe aj* AllocStringRoot(aj* s)
    {
        System.IntPtr handle = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(int*)s = (int)handle;
        return s;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeStringRoot(aj* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Free();
        *(int*)s = 0;
    }

    [DebuggerStepThrough]
    internal static unsafe aj* SetStringRoot(aj* s, string _Val)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        gchandle.Target = _Val;
        return s;
    }

    /// <summary>
    /// Gives null when no string has been set on the root.
    /// </summary>
    internal static unsafe string GetStringRoot(aj* s)
    {
        System.IntPtr handlePointer = new System.IntPtr(*(int*)s);
        System.Runtime.InteropServices.GCHandle gchandle = (System.Runtime.InteropServices.GCHandle)handlePointer;
        return (string)gchandle.Target;
    }

    /// <summary>
    /// Checks the recorded native entry reasons. It returns true when __native_dllmain_reason is
    /// uint.MaxValue or when __native_vcclrit_reason is not. Otherwise it is true only if the
    /// DllMain reason is neither 0 (process detach) nor 1 (process attach), so reason 1 gives false
    /// and reason 2 gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeModuleState()
    {
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }
        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Returns 0 for every cookie.
    /// </summary>
    internal static unsafe int CheckManagedAppExit(void* cookie)
    {
        System.GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||. The result is true either when hy() holds and dx is clear,
    /// or when hz() holds, dz is clear and __native_startup_state still has its default value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunStartup()
    {
        return hy() && !dx || hz() && !dz && __native_startup_state == default(__enative_startup_state);
    }

    /// <summary>
    /// The Reset methods each write one fixed-address static back to 0, false or
    /// default(b.Progress.State).
    /// </summary>
    internal static void ResetModuleInitialized()
    {
        moduleInitialized = 0;
    }

    internal static void ResetProcessExitHandled()
    {
        processExitHandled = 0;
    }

    internal static void ResetDirtySourceReady()
    {
        dirtySourceReady = false;
    }

    internal static void ResetProgressSupportState()
    {
        progressSupportState = default(b.Progress.State);
    }

    internal static void ResetGenSourceState()
    {
        genSourceState = default(b.Progress.State);
    }

    internal static void ResetExportState()
    {
        exportState = default(b.Progress.State);
    }

    internal static void ResetVbaState()
    {
        vbaState = default(b.Progress.State);
    }

    /// <summary>
    /// The message is stored before ib runs, so the string root names this stage if ib throws.
    /// </summary>
    internal static unsafe void InitializeDefaultDomain(b.LanguageSupport* s)
    {
        SetStringRoot((aj*)s, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        ib();
    }

    [DebuggerStepThrough]
    internal static unsafe void RegisterExitEvents(b.LanguageSupport* s)
    {
        // The message is replaced before registering, so a failure in kp is reported with the text
        // for this stage.
        SetStringRoot((aj*)s, "The C++ module failed to load during registration for the unload events.\n");
        kp(new System.EventHandler(OnProcessExit));
    }

    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Calls _exit_callback and clears dx. When ed is set it runs _cexit, resets
    /// __native_startup_state and clears ed; dz is cleared last. The result is 0 for every cookie.
    /// </summary>
    internal static unsafe int ExitCallback(void* cookie)
    {
        _exit_callback();
        dx = false;
        if (ed)
        {
            _cexit();
            __native_startup_state = default(__enative_startup_state);
            ed = false;
        }
        dz = false;
        return 0;
    }

    /// <summary>
    /// Runs only when moduleInitialized is nonzero, and the exchange on processExitHandled lets
    /// just the first call through. It decrements ea, runs _app_exit_callback, and calls iw only if
    /// that decrement reached 0. With ea at 2, one exit leaves 1 and skips iw.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnProcessExit(object source, EventArgs arguments)
    {
        if (moduleInitialized != 0 && System.Threading.Interlocked.Exchange(ref processExitHandled, 1) == 0)
        {
            // The outcome of the decrement is captured before the callback runs, so whether iw
            // runs does not depend on anything the callback changes.
            bool lastReference = System.Threading.Interlocked.Decrement(ref ea) == 0;
            _app_exit_callback();
            if (lastReference)
            {
                iw();
            }
        }
    }

    /// <summary>
    /// Undoes one counted start: it decrements ea, runs the app exit callback and calls iw when the
    /// count reaches 0. Any failure during this cleanup goes to ko with innerException, as the
    /// Exception or as null for a throw that is not an Exception. SafeExit itself does not rethrow.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void SafeExit(b.LanguageSupport* s, Exception innerException)
    {
        try
        {
            bool lastReference = System.Threading.Interlocked.Decrement(ref ea) == 0;
            RunAppExitCallback();
            if (lastReference)
            {
                iw();
            }
        }
        catch (Exception ex)
        {
            ko(innerException, ex);
        }
        catch
        {
            ko(innerException, null);
        }
    }

    /// <summary>
    /// Sets the generic load-failure message, increments ea, then calls it. The increment sits in
    /// the finally of an empty try inside a prepared constrained region, so a thread abort cannot
    /// land between the increment and setting counted.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void DoStartup(b.LanguageSupport* s)
    {
        bool counted = false;
        System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetStringRoot((aj*)s, "The C++ module failed to load.\n");
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                System.Threading.Interlocked.Increment(ref ea);
                counted = true;
            }
            it(s);
        }
        catch (Exception ex)
        {
            // counted tells the handler whether ea was raised; only then does SafeExit undo it.
            // The root is read at report time, so a message set after the generic one is the one
            // reported.
            if (counted)
            {
                SafeExit(s, ex);
            }
            km(GetStringRoot((aj*)s), ex);
        }
        catch
        {
            if (counted)
            {
                SafeExit(s, null);
            }
            km(GetStringRoot((aj*)s), (Exception)null);
        }
    }

    /// <summary>
    /// Places the string root in the first word of the LanguageSupport memory.
    /// DestroyLanguageSupport frees it, so the two calls must pair.
    /// </summary>
    internal static unsafe b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* s)
    {
        AllocStringRoot((aj*)s);
        return s;
    }

    internal static unsafe void DestroyLanguageSupport(b.LanguageSupport* s)
    {
        FreeStringRoot((aj*)s);
    }

    /// <summary>
    /// Rebuilds the GCHandle from domainHandle and returns it boxed, or returns null while
    /// domainHandle is null, the state AttachDomain leaves it in.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe System.ValueType GetDomainHandle()
    {
        if (domainHandle != null)
        {
            System.IntPtr handlePointer = new System.IntPtr(domainHandle);
            return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(handlePointer);
        }
        return null;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDomainInitialized()
    {
        return jf() != null;
    }

    /// <summary>
    /// When jf() is null, it passes a new object to je and restarts the count at 0 before the
    /// increment, so the first attach leaves domainRefCount at 1. The updates are plain reads and
    /// writes, so attach and detach must not run concurrently.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void AttachDomain()
    {
        if (!IsDomainInitialized())
        {
            object obj = new object();
            domainHandle = null;
            je(obj);
            domainRefCount = 0;
        }
        domainRefCount = domainRefCount + 1;
    }

    /// <summary>
    /// Attaches, then reports whether jf() now returns non-null. The count is raised even when the
    /// result is false.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AttachAndCheckDomain()
    {
        AttachDomain();
        return IsDomainInitialized();
    }

    /// <summary>
    /// Calls jg exactly when the count reaches 0. A detach without a matching attach drives the
    /// count negative, and jg is then not reached.
    /// </summary>
    [DebuggerStepThrough]
    internal static void DetachDomain()
    {
        domainRefCount = domainRefCount - 1;
        if (domainRefCount == 0)
        {
            jg();
        }
    }

    /// <summary>
    /// After a successful attach, allocates a 128-byte unmanaged list, stores its encoded address
    /// in both ei and ej, sets eh to 32 and returns 1. Otherwise it returns 0 and leaves those
    /// three unchanged. 32 entries of 4 bytes fill 128 bytes in a 32-bit process.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (AttachAndCheckDomain())
        {
            System.IntPtr exitList = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            ei = (delegate*<void>*)_encode_pointer(exitList.ToPointer());
            ej = ei;
            eh = 32u;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same list setup for the app-domain fields declared at the top, but this one returns 1 even
    /// when the attach check fails.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain()
    {
        if (AttachAndCheckDomain())
        {
            System.IntPtr exitList = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(exitList.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Takes the module that contains b.ThisModule, which is the module whose tokens ResolveMethod
    /// resolves.
    /// </summary>
    [DebuggerStepThrough]
    internal static System.ModuleHandle GetThisModuleHandle()
    {
        return typeof(b.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the pointer value as a 32-bit metadata token, resolves it against this module and
    /// returns the method's native entry point. A value that is not a method token of this module
    /// makes ResolveMethodHandle throw.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethod(delegate*<void*> methodToken)
    {
        System.IntPtr functionPointer;
        System.RuntimeMethodHandle methodHandle;
        System.ModuleHandle moduleHandle = GetThisModuleHandle();
        methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
        functionPointer = methodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
