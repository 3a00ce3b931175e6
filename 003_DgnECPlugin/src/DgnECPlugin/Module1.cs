/*
 * Helpers that work on raw native structures through fixed byte offsets, together with managed
 * helpers for the DGN EC plugin. A wide-character string keeps a length at offset 20 and a value
 * at offset 24 that is 7 when empty; when that value is 8 or more, offset 4 holds a heap pointer,
 * and otherwise the characters sit inline at offset 4. Construction, assignment, erasure,
 * GrowString and TidyString all keep that rule. An element handle keeps its element ref at 0, its
 * model ref at 8, a descriptor pointer at 12 and flag bytes at 20 and 21, and InvalidateElemHandle
 * is the teardown every handle-like type shares. The managed part reads and clears geometry
 * property values, classifies operation sequences, builds the persistence policy, logs,
 * de-duplicates results and scans one element through the relevant persistence strategies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.Collections;
using Bentley.DGNECPlugin;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Operations;
using Bentley.EC.Persistence.Query;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Standards;
using Bentley.ECSystem.Operations;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;
using Bentley.Logging;
using Bentley.Ustn.Element;

internal partial class Module1
    {
    /// <summary>
    /// Passes the field 12 bytes into the logic_error, reinterpreted as std.g, to aib and returns
    /// aib's pointer unchanged.
    /// </summary>
    internal static unsafe sbyte* LogicErrorWhat(std.logic_error* c)
        {
        return aib((std.g*)((byte*)c + 12));
        }

    /// <summary>
    /// Lays out the scan parameters: the buffer size as an int at 0, zero at 4, the pointer
    /// returned by aii at 8 and eight zero bytes at 16.
    /// </summary>
    internal static unsafe Bentley.DGNECPlugin.MdlHelpers.ScanParameters* ConstructScanParameters(Bentley.DGNECPlugin.MdlHelpers.ScanParameters* c, int scanBufSize)
        {
        *(int*)c = scanBufSize;
        *(int*)((byte*)c + 4) = 0;
        uint byteCount;
        // Each entry takes 4 bytes, so the size is shifted left by 2, and anything above
        // 0x3FFFFFFF would overflow 32 bits. A negative size becomes a huge uint here and also
        // takes the uint.MaxValue branch. For example, 1000 requests 4000 bytes, while -1 reads as
        // 0xFFFFFFFF and requests uint.MaxValue.
        if ((uint)scanBufSize <= 0x3FFFFFFFu)
            byteCount = (uint)scanBufSize << 2;
        else
            byteCount = uint.MaxValue;
        *(void**)((byte*)c + 8) = aii(byteCount);
        *(long*)((byte*)c + 16) = 0L;
        return c;
        }

    /// <summary>
    /// The target is first put into the empty inline state (7 at offset 24, then pe with 0), so
    /// AssignString sees no heap buffer to reuse.
    /// </summary>
    internal static unsafe std.ab* ConstructStringCopy(std.ab* c, std.ab* _Right)
        {
        *(int*)((byte*)c + 24) = 7;
        pe(c, 0u);
        // A count of uint.MaxValue is clamped inside AssignString to the length of _Right, so the
        // whole source is copied.
        AssignString(c, _Right, 0u, uint.MaxValue);
        return c;
        }

    /// <summary>
    /// Destroy the string
    /// </summary>
    internal static unsafe void DestroyString(std.ab* c)
        {
        // Passing true with zero frees any heap buffer and leaves the string empty, using the
        // inline area.
        TidyString(c, true, 0u);
        }

    /// <summary>
    /// Copies at most _Count characters of _Right, starting at _Roff, into c, and returns c so
    /// calls can be chained.
    /// </summary>
    internal static unsafe std.ab* AssignString(std.ab* c, std.ab* _Right, uint _Roff, uint _Count)
        {
        // An offset past the length of _Right goes to aid. An offset equal to the length is
        // allowed and copies nothing.
        if (*(uint*)((byte*)_Right + 20) < _Roff)
            aid();

        // The count is clamped to what is left after the offset. For a source of length 10 with
        // _Roff 3 and _Count 4, count is min(7, 4) = 4.
        uint count = *(uint*)((byte*)_Right + 20) - _Roff;
        if (_Count < count)
            count = _Count;

        // Self-assignment would copy within one buffer, so the wanted span is cut out by erasing.
        // The tail is erased first: erasing the head first would shift the characters and make
        // count + _Roff point at the wrong place. For length 10, offset 3 and count 4, the string
        // becomes length 7 and then keeps the original characters 3 to 6.
        if (c == _Right)
            {
            EraseString(c, count + _Roff, uint.MaxValue);
            EraseString(c, 0u, _Roff);
            }
        else if (GrowString(c, count, false))
            {
            // The value at offset 24 is passed as the destination size, and pe then receives the
            // copied count.
            ahx(GetStringPointer(c), *(uint*)((byte*)c + 24), GetConstStringPointer(_Right) + _Roff, count);
            pe(c, count);
            }
        return c;
        }

    /// <summary>
    /// Check for grow
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GrowString(std.ab* c, uint _Newsize, [MarshalAs(UnmanagedType.U1)] bool _Trim)
        {
        // Requests above 2147483646 characters go to aic before any storage is touched.
        if (2147483646u < _Newsize)
            aic();

        // A request larger than the value at offset 24 goes to pj along with the current length
        // from offset 20.
        if (*(uint*)((byte*)c + 24) < _Newsize)
            {
            pj(c, _Newsize, *(uint*)((byte*)c + 20));
            }
        else if (_Trim && _Newsize < 8u)
            {
            // When trimming to fewer than 8 characters, TidyString keeps min(new size, current
            // length) characters and moves them back inline. For length 5 and a new size of 3, it
            // keeps 3.
            uint size = *(uint*)((byte*)c + 20);
            TidyString(c, true, _Newsize < size ? _Newsize : size);
            }
        else if (_Newsize == 0u)
            {
            // A zero request with no growth or trim still calls pe with 0, so AssignString can
            // skip its own copy for an empty range.
            pe(c, 0u);
            }
        // True only for a nonzero size; AssignString copies only when this returns true.
        return 0u < _Newsize;
        }

    /// <summary>
    /// When _Built is set and the string uses heap storage, copies up to _Newsize characters back
    /// inline, frees the heap block, sets offset 24 to 7 and calls pe with _Newsize. If the string
    /// is not on the heap, only the last two steps run.
    /// </summary>
    internal static unsafe void TidyString(std.ab* c, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
        {
        if (_Built && 8u <= *(uint*)((byte*)c + 24))
            {
            // The heap pointer is stored at offset 4, where the inline characters also go, so it
            // is read into heapPointer before the copy overwrites that slot.
            char** buffer = (char**)((byte*)c + 4);
            char* heapPointer = *buffer;
            // The destination is the inline area at offset 4, with size 8. Nothing is copied when
            // _Newsize is zero.
            if (0u < _Newsize)
                ahx((char*)buffer, 8u, heapPointer, _Newsize);
            memutil_free(heapPointer);
            }
        *(int*)((byte*)c + 24) = 7;
        pe(c, _Newsize);
        }

    /// <summary>
    /// Determine where string currently resides
    /// </summary>
    internal static unsafe char* GetStringPointer(std.ab* c)
        {
        // A value of 8 or more at offset 24 means offset 4 holds a heap pointer; otherwise the
        // characters start at offset 4 itself.
        if (8u <= *(uint*)((byte*)c + 24))
            return *(char**)((byte*)c + 4);
        return (char*)((byte*)c + 4);
        }

    /// <summary>
    /// Uses the same rule as GetStringPointer for reading, and must stay in step with TidyString
    /// and GrowString.
    /// </summary>
    internal static unsafe char* GetConstStringPointer(std.ab* c)
        {
        if (8u <= *(uint*)((byte*)c + 24))
            return *(char**)((byte*)c + 4);
        return (char*)((byte*)c + 4);
        }

    /// <summary>
    /// Removes at most _Count characters starting at _Off, sending an offset past the length to
    /// aid.
    /// </summary>
    internal static unsafe std.ab* EraseString(std.ab* c, uint _Off, uint _Count)
        {
        if (*(uint*)((byte*)c + 20) < _Off)
            aid();

        // The count is clamped to the characters after the offset. For length 10, offset 7 and
        // count uint.MaxValue, 3 characters are erased.
        uint remaining = *(uint*)((byte*)c + 20) - _Off;
        if (remaining < _Count)
            _Count = remaining;

        if (0u < _Count)
            {
            // The characters after the erased span are shifted down to _Off, where source and
            // destination overlap, which is why MoveChars is used. For length 10, offset 2 and
            // count 3, five characters move from index 5 to 2, and pe receives 7.
            MoveChars(GetStringPointer(c) + _Off, *(uint*)((byte*)c + 24) - _Off, GetStringPointer(c) + (_Off + _Count), remaining - _Count);
            pe(c, *(uint*)((byte*)c + 20) - _Count);
            }
        return c;
        }

    /// <summary>
    /// The WString is reinterpreted with the std.ab layout, so it is copy-constructed by the same
    /// string routines.
    /// </summary>
    internal static unsafe Bentley.WString* ConstructWStringCopy(Bentley.WString* c, Bentley.WString* e)
        {
        ConstructStringCopy((std.ab*)c, (std.ab*)e);
        return c;
        }

    /// <summary>
    /// Requests two bytes per character from memutil_malloc with a fixed tag value.
    /// </summary>
    internal static unsafe char* AllocateChars(Bentley.Memory.ae* c, uint _Count)
        {
        return (char*)memutil_malloc(_Count << 1, 1299005804);
        }

    /// <summary>
    /// Copy
    /// </summary>
    internal static unsafe char* CopyChars(char* _First1, uint _Size, char* _First2, uint _Count)
        {
        // Forwards to ahx with the same argument order: destination, destination size, source,
        // count.
        return ahx(_First1, _Size, _First2, _Count);
        }

    internal static unsafe char* MoveChars(char* _First1, uint _Size, char* _First2, uint _Count)
        {
        // Forwards to ahy in the same argument order as CopyChars.
        return ahy(_First1, _Size, _First2, _Count);
        }

    /// <summary>
    /// The descriptor pointer at offset 12 is handed to mdlElmdscr_freeAll only when the byte at 21
    /// is nonzero, and that byte is then cleared. The pointer itself is set to null in either case.
    /// </summary>
    internal static unsafe void FreeElemHandleDescriptor(ElemHandle* c)
        {
        msElementDescr** descriptor = (msElementDescr**)((byte*)c + 12);
        if (*descriptor != null)
            {
            if (*((byte*)c + 21) != 0)
                {
                mdlElmdscr_freeAll(descriptor);
                *((byte*)c + 21) = 0;
                }
            *descriptor = null;
            }
        }

    /// <summary>
    /// Tears the handle down in a fixed order: the descriptor is released first, then aiq runs only
    /// when the int at offset 4 is nonzero, and pq runs last.
    /// </summary>
    internal static unsafe void InvalidateElemHandle(ElemHandle* c)
        {
        FreeElemHandleDescriptor(c);
        if (*(int*)((byte*)c + 4) != 0)
            aiq(c);
        pq(c);
        }

    /// <summary>
    /// Construct ElementHandle from ElementRef in an attachment
    /// </summary>
    /// <param name="elRef">(See Summary)</param>
    /// <param name="modelRef">The dgn-attachment that elRef lives in.</param>
    internal static unsafe void InitElemHandle(ElemHandle* c, Bentley.IElementRef* elRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
        *(Bentley.IElementRef**)c = elRef;
        *(int*)((byte*)c + 4) = 0;
        *(Bentley.Ustn.DgnModelRef**)((byte*)c + 8) = modelRef;
        *(int*)((byte*)c + 12) = 0;
        *((byte*)c + 20) = (byte)(null != elRef ? 1 : 0);
        *((byte*)c + 21) = 0;
        *(int*)((byte*)c + 16) = 0;
        }

    /// <summary>
    /// Destruction is invalidation; no other cleanup happens here.
    /// </summary>
    internal static unsafe void DestroyElemHandle(ElemHandle* c)
        {
        InvalidateElemHandle(c);
        }

    /// <summary>
    /// Lets a caller construct in place and use the returned pointer directly.
    /// </summary>
    internal static unsafe ElemHandle* ConstructElemHandle(ElemHandle* c, Bentley.IElementRef* elRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
        InitElemHandle(c, elRef, modelRef);
        return c;
        }

    /// <summary>
    /// Copy Another ElementHandle
    /// </summary>
    internal static unsafe ElemHandle* AssignElemHandle(ElemHandle* c, ElemHandle* from)
        {
        // Without this check, invalidating c would also clear the source before aij reads it.
        if (c == from)
            return c;
        InvalidateElemHandle(c);
        return aij(c, from);
        }

    /// <summary>
    /// Reads offset 0, where InitElemHandle stores the element ref.
    /// </summary>
    internal static unsafe Bentley.IElementRef* GetElemHandleElementRef(ElemHandle* c)
        {
        return *(Bentley.IElementRef**)c;
        }

    /// <summary>
    /// Reads offset 8, where InitElemHandle stores the model ref.
    /// </summary>
    internal static unsafe Bentley.Ustn.DgnModelRef* GetElemHandleModelRef(ElemHandle* c)
        {
        return *(Bentley.Ustn.DgnModelRef**)((byte*)c + 8);
        }

    /// <summary>
    /// Test NULL/VOID
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsElemHandleValid(ElemHandle* c)
        {
        // True when either the element ref slot at 0 or the descriptor slot at 12 is nonzero.
        return 0 != *(int*)c || 0 != *(int*)((byte*)c + 12);
        }

    /// <summary>
    /// Starting with a null ref and a null model leaves the byte at offset 20 at 0.
    /// </summary>
    internal static unsafe EditElemHandle* ConstructEditElemHandle(EditElemHandle* c)
        {
        InitElemHandle((ElemHandle*)c, null, null);
        return c;
        }

    /// <summary>
    /// Same initialization as ConstructElemHandle, since the edit handle begins with the ElemHandle
    /// layout.
    /// </summary>
    internal static unsafe EditElemHandle* ConstructEditElemHandle(EditElemHandle* c, Bentley.IElementRef* elRef, Bentley.Ustn.DgnModelRef* modelRef)
        {
        InitElemHandle((ElemHandle*)c, elRef, modelRef);
        return c;
        }

    /// <summary>
    /// The iterator begins with the ElemHandle layout, so it shares the handle teardown.
    /// </summary>
    internal static unsafe void DestroyChildElemIter(ChildElemIter* c)
        {
        InvalidateElemHandle((ElemHandle*)c);
        }

    /// <summary>
    /// Same teardown as DestroyElemHandle, through the ElemHandle layout.
    /// </summary>
    internal static unsafe void DestroyEditElemHandle(EditElemHandle* c)
        {
        InvalidateElemHandle((ElemHandle*)c);
        }

    /// <summary>
    /// The dependent element's ref is stored at offset 4.
    /// </summary>
    internal static unsafe Bentley.IElementRef* GetDependentElementRef(Bentley.DependentElm* c)
        {
        return *(Bentley.IElementRef**)((byte*)c + 4);
        }

    /// <summary>
    /// Returns null when the instance's class has no geometry property name; otherwise returns that
    /// property's value.
    /// </summary>
    internal static Bentley.ECObjects.Instance.IECPropertyValue GetECPropertyValue(Bentley.ECObjects.Instance.IECInstance instance)
        {
        string geometryPropertyName = DGNPersistedGeometry.GetNameOfGeometryProperty(instance.ClassDefinition);
        if (null == geometryPropertyName)
            {
            return null;
            }

        return instance.GetPropertyValue(geometryPropertyName);
        }

    /// <summary>
    /// Tries a non-null geometry value first, then a lightweight value's native object. Anything
    /// else, including a null input, yields null.
    /// </summary>
    internal static Bentley.Geometry.Common.IGeometry GetElementGeometryFromECInstancePropertyValue(
        Bentley.ECObjects.Instance.IECPropertyValue propValue
        )
        {
        if (null == propValue)
            {
            return null;
            }

        Bentley.ECObjects.Instance.IECGeometryValue geometryValue = propValue as Bentley.ECObjects.Instance.IECGeometryValue;
        // A geometry value whose IsNull is true does not return here; it falls through to the
        // lightweight check.
        if (null != geometryValue && !geometryValue.IsNull)
            {
            return ((Bentley.ECObjects.Instance.IECGeometryPropertyValueProvider)geometryValue).GeometryValue;
            }

        Bentley.ECObjects.Lightweight.LightweightValue lightweightValue = propValue as Bentley.ECObjects.Lightweight.LightweightValue;
        if (null != lightweightValue && null != lightweightValue.NativeValue)
            {
            // The as-cast gives null when the native object is not an IGeometry.
            return lightweightValue.NativeValue as Bentley.Geometry.Common.IGeometry;
            }

        return null;
        }

    /// <summary>
    /// A lightweight value is cleared by dropping its native object; any other value is set to
    /// null, and a null argument is ignored.
    /// </summary>
    internal static void ClearPropertyValue(Bentley.ECObjects.Instance.IECPropertyValue propValue)
        {
        if (null == propValue)
            {
            return;
            }

        Bentley.ECObjects.Lightweight.LightweightValue lightweightValue = propValue as Bentley.ECObjects.Lightweight.LightweightValue;
        if (null != lightweightValue)
            {
            lightweightValue.NativeValue = null;
            }
        else
            {
            propValue.SetToNull();
            }
        }

    internal static unsafe void CopyElementGeometryToInstance(DgnRepositoryConnection connection, Bentley.ECObjects.Instance.IECInstance instance, Bentley.IElementRef* elemRef)
        {
        string geometryPropertyName = DGNPersistedGeometry.GetNameOfGeometryProperty(instance.ClassDefinition);
        if (null == geometryPropertyName)
            {
            return;
            }

        // The explicit cast throws InvalidCastException when the property value does not implement
        // IECGeometryValue. The stored geometry comes from qj for this element.
        IECGeometryValue geometryValue = (Bentley.ECObjects.Instance.IECGeometryValue) instance[geometryPropertyName];
        ((Bentley.ECObjects.Instance.IECGeometryPropertyValueProvider)geometryValue).GeometryValue = qj(connection, elemRef);
        }

    internal static unsafe ChildElemIter* AssignChildElemIter(ChildElemIter* c, ChildElemIter* e)
        {
        // After the handle part is assigned, the extra byte at offset 24 is copied too.
        AssignElemHandle((ElemHandle*)c, (ElemHandle*)e);
        *((byte*)c + 24) = *((byte*)e + 24);
        return c;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDirectedRelationshipSilenced(DirectedRelationship directedRelationship)
        {
        bool unused;
        // Only qm's return value matters here; its out value is discarded.
        return qm(directedRelationship, out unused);
        }

    /// <summary>
    /// The first operation that matches one of the five persistence types decides the result, and
    /// the checks run in the order shown. For example, the sequence [other, Update, Insert] yields
    /// PersistenceOperation.Update. An empty sequence, or one with no match, yields null.
    /// </summary>
    internal static Bentley.ECSystem.Operations.ECOperation GetPersistenceOperation(IList<Bentley.ECSystem.Operations.ECOperation> operationSequence)
        {
        foreach (var operation in operationSequence)
            {
            if (null != operation as Bentley.EC.Persistence.Operations.InsertOperation)
                {
                return PersistenceOperation.Insert;
                }
            if (null != operation as Bentley.EC.Persistence.Operations.UpdateOperation)
                {
                return PersistenceOperation.Update;
                }
            if (null != operation as Bentley.EC.Persistence.Operations.DeleteOperation)
                {
                return PersistenceOperation.Delete;
                }
            if (null != operation as Bentley.EC.Persistence.Operations.InsertOrUpdateOperation)
                {
                return PersistenceOperation.InsertOrUpdate;
                }
            if (null != operation as Bentley.EC.Persistence.Operations.ReplaceOperation)
                {
                return PersistenceOperation.Replace;
                }

            }
        // Nothing to do.
        return null;
        }

    internal static string GetECOperationTypeAsAString(ECOperation operation)
        {
        // Uses the runtime type's simple name, without its namespace.
        return operation.GetType().Name;
        }

    /// <summary>
    /// When the id has the persistent form, replaces it with a new GUID string and logs a warning.
    /// </summary>
    internal static void FixInvalidInstanceId(IECInstance instance, Bentley.ECSystem.Operations.ECOperation operation)
        {
        if (Utils.IsPersistentId(instance.InstanceId))
            {
            Guid tempGuid = Guid.NewGuid();
            string newInstanceId = tempGuid.ToString();

            // The message is built only when warning logging is enabled.
            if (DgnECRepository.Log.isSeverityEnabled(SEVERITY.LOG_WARNING))
                {
                string message = "While pre-processing for a " + GetECOperationTypeAsAString(operation) +
                    " on ECInstance " + instance.ToString() + "'s InstanceId is being reset to a new guid: " + newInstanceId + ".\n" +
                    "The original instanceId indicates that it is an existing ECInstance, but no MSElement can be found at that location.\n" +
                    "There is a risk that one will ACCIDENTIALLY match, because PersistentElementPaths are very predictable.\n"
                    ;
                DgnECRepository.Log.warning(message);
                }

            instance.InstanceId = newInstanceId;
            }
        }

    /// <summary>
    /// Works as a per-instance callback: it removes the instance's local key from the dictionary
    /// passed as an object and always returns false. Any other object type makes the as-cast null,
    /// and ContainsKey then throws.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool RemoveLocalKeyFromList(InstanceArgs instanceArgs, LoadModifiers unused3, object localKeyListObj)
        {
        string localKey = instanceArgs.LocalKey;
        Dictionary<string, object> localKeyList = localKeyListObj as Dictionary<string, object>;
        if (localKeyList.ContainsKey(localKey))
            {
            localKeyList.Remove(localKey);
            }
        return false;
        }

    /// <summary>
    /// Throws on a null connection and returns false for another plugin. For a DGN connection it
    /// throws ClosedRepositoryException when the closed flag is present and true, and otherwise
    /// returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDgnRepositoryConnection(RepositoryConnection connection)
        {
        if (null == connection)
            {
            throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
            }
        if (connection.RepositoryIdentifier.ECPluginID != "Bentley.DGNECPlugin")
            {
            return false;
            }
        bool isClosed;
        if (NamedValueAccessor<RepositoryConnectionClosed, bool>.TryGetFrom(connection, out isClosed) && isClosed)
            {
            throw ThrowingPolicy.Apply(new ClosedRepositoryException(connection.Session, connection.RepositoryIdentifier, connection.ConnectionInfo));
            }
        return true;
        }

    /// <summary>
    /// Same check, except a closed DGN connection is reported through isClosed instead of a throw.
    /// For another plugin, isClosed is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDgnRepositoryConnection(RepositoryConnection connection, out bool isClosed)
        {
        if (null == connection)
            {
            throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
            }
        if (connection.RepositoryIdentifier.ECPluginID != "Bentley.DGNECPlugin")
            {
            isClosed = false;
            return false;
            }
        NamedValueAccessor<RepositoryConnectionClosed, bool>.TryGetFrom(connection, out isClosed);
        return true;
        }

    internal static PersistenceServicePolicy CreatePersistenceServicePolicy()
        {
        // One PolicyAssertion instance is shared by every capability assigned below.
        PersistenceServicePolicy policy = new PersistenceServicePolicy(default(Bentley.ECSystem.ECPolicyEnforcement));
        Bentley.ECSystem.PolicyAssertion supported = new Bentley.ECSystem.PolicyAssertion();
        policy.SchemaImport = supported;
        policy.SchemaUpdate = supported;
        policy.AssignsIDsOnInsert = supported;
        policy.RequiresOwnSchemas = supported;
        policy.Selectable = supported;
        policy.Insertable = supported;
        policy.Updateable = supported;
        policy.Deleteable = supported;
        policy.SelectablePolymorphically = supported;
        policy.SupportsMultipleSearchClasses = supported;
        policy.SupportsFilterExpressions = supported;
        policy.SupportsOrderedRelationships = supported;
        policy.Replaceable = supported;
        policy.SortableQueries = supported;
        policy.SupportsUnitExtensionSchemas = supported;

        // All four change-event capabilities are turned on.
        InstanceChangeEventsPolicyAssertion changeEvents = new InstanceChangeEventsPolicyAssertion(true);
        changeEvents.SupportsDependencyEvents = true;
        changeEvents.SupportsInstancesInEvents = true;
        changeEvents.SupportsResourceChangeEvents = true;
        changeEvents.SupportsUndoRedoEvents = true;
        policy.SupportsInstanceChangeEvents = changeEvents;

        // Supplemental schemas for custom purposes and units are imported; those for localization
        // and user are not.
        SupportsSupplementedSchemasPolicyAssertion supplementedSchemas = new SupportsSupplementedSchemasPolicyAssertion(true);
        supplementedSchemas.ImportsSupplementalSchemasForCustomPurposes = true;
        supplementedSchemas.ImportsSupplementalSchemasForLocalization = false;
        supplementedSchemas.ImportsSupplementalSchemasForUnits = true;
        supplementedSchemas.ImportsSupplementalSchemasForUser = false;
        policy.SupportsSupplementedSchemas = supplementedSchemas;
        return policy;
        }

    internal static void LogExecuteOperations(RepositoryConnection connection, Bentley.ECSystem.PageableContainer<IECInstance> container, string comments, IList<ECOperation> operationSequence)
        {
        // The whole string is built only when debug logging is enabled.
        if (DgnECRepository.Log.isSeverityEnabled(SEVERITY.LOG_DEBUG))
            {
            string operationNames = "";
            foreach (ECOperation operation in operationSequence)
                {
                if (operationNames.Length > 0)
                    operationNames += ", ";
                operationNames += operation.GetType().Name;
                if (operation.IgnoreIfNotSupported)
                    operationNames += " (IgnoreIfNotSupported)";
                }
            if (null == comments)
                comments = "";
            // Produces text such as "ExecuteOperations: note Insert, Update (IgnoreIfNotSupported)
            // on 3 ECInstances. Connection=...", with an empty comment when comments is null.
            DgnECRepository.Log.debug("ExecuteOperations: " + comments + " " + operationNames + " on " + container.Count +
                " ECInstances. Connection=" + connection.ToString());
            }
        }

    internal static unsafe ChangeSetElementState GetChangeSetElementState(changeTrackInfo* infoP)
        {
        ChangeSetElementState state = default(ChangeSetElementState);
        // Switches on the first int of the change-track info. Codes 1 and 12 map to Deleted, 2 and
        // 11 to New, and 3, 4, 13 and 14 to Modified. Any other code returns the enum's default
        // value.
        switch (*(int*)infoP)
            {
            case 1:
            case 12:
                state = ChangeSetElementState.Deleted;
                break;
            case 2:
            case 11:
                state = ChangeSetElementState.New;
                break;
            case 3:
            case 4:
            case 13:
            case 14:
                state = ChangeSetElementState.Modified;
                break;
            }
        return state;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool DoComplexOrShapesDiffer(msElementDescr* pNewElmDscr, msElementDescr* pOldElmDscr)
        {
        // A missing descriptor on either side always counts as a difference.
        if (null == pNewElmDscr || null == pOldElmDscr)
            return true;

        // Tests bit 0x2000 of the ushort at offset 42 in each descriptor. The two sides differ
        // whenever this bit disagrees.
        bool newIsComplex = (*(ushort*)((byte*)pNewElmDscr + 42) & 0x2000) != 0;
        bool oldIsComplex = (*(ushort*)((byte*)pOldElmDscr + 42) & 0x2000) != 0;

        if (!newIsComplex)
            {
            if (oldIsComplex)
                return true;
            // When neither descriptor has the bit, the element data at offset 40 is compared by
            // qz.
            return qz((msElementUnion*)((byte*)pNewElmDscr + 40), (msElementUnion*)((byte*)pOldElmDscr + 40));
            }

        if (!oldIsComplex)
            return true;

        bool differ = false;
        msElementDescr* oldChild = *(msElementDescr**)((byte*)pOldElmDscr + 12);
        msElementDescr* newChild = *(msElementDescr**)((byte*)pNewElmDscr + 12);
        // Walks both child lists from offset 12 in lockstep, following the next pointer at offset
        // 0. If either child list is empty, the loop is skipped and the result is false.
        if (null != oldChild && null != newChild)
            {
            while (true)
                {
                // The first child pair for which qz returns true ends the walk as different.
                if (qz((msElementUnion*)((byte*)newChild + 40), (msElementUnion*)((byte*)oldChild + 40)))
                    {
                    differ = true;
                    break;
                    }
                oldChild = *(msElementDescr**)oldChild;
                newChild = *(msElementDescr**)newChild;
                // Lists of unequal length also count as different: old ran out while new
                // continues, or the reverse.
                if (null == oldChild)
                    {
                    if (null != newChild)
                        differ = true;
                    break;
                    }
                if (null == newChild)
                    {
                    differ = true;
                    break;
                    }
                }
            }
        return differ;
        }

    internal static void PutECInstanceInResultSetIfItDoesntExist(IECInstance instance,
        Dictionary<string, IECInstance> instancesOfResults, ILogger logger)
        {
        try
            {
            // Add throws ArgumentException when the id is already present. A duplicate is logged
            // as an error and the first instance is kept; an ArgumentException for any other
            // reason is rethrown.
            instancesOfResults.Add(instance.InstanceId, instance);
            }
        catch (ArgumentException)
            {
            if (instancesOfResults.ContainsKey(instance.InstanceId))
                {
                string msg = "A duplicate instance " + instance.ToString() + " was encountered during a search of the design file.";
                logger.error(msg);
                }
            else
                throw;
            }
        }

    internal static ExecutionError CreateNotSupportedOperationError(IList<ECOperation> operationSequence, int indexIntoSequence)
        {
        var operation = operationSequence[indexIntoSequence];
        // The error keeps the operation's index in the sequence and names the operation's type in
        // the message.
        var opNotSupportedEx = new OperationNotSupportedException(string.Format("The operation '{0}' is not supported by the DgnECPlugin.", operation.GetType().Name), operationSequence, indexIntoSequence);
        return new ExecutionError(indexIntoSequence, opNotSupportedEx);
        }

    internal static ElementKey GetDependentKeyOfElementRefIfPossible(string instanceId, DgnRepositoryConnection connection)
        {
        ElementKey searchedKeyOfSearchedRoot = null;

        // Ids that are not fully qualified return null without a lookup.
        if (!Utils.IsFullyQualifiedInstanceId(instanceId))
            return null;

        // A failed lookup returns null instead of a partial key.
        if (!Utils.TryGetElementKey(connection, instanceId, out searchedKeyOfSearchedRoot))
            return null;
        return searchedKeyOfSearchedRoot;
        }

    /// <summary>
    /// Returns the one strategy shared by all instances, or null. Changes between consecutive
    /// instances are counted, so strategies A, A, B give 2 and A, B, A give 3. With validation off,
    /// it returns at the second change; with validation on, every instance is passed to
    /// GetMandatoryStrategyForInstance. An empty list trips the assert and then returns null.
    /// </summary>
    internal static PersistenceStrategy CalculateOptimizeStrategyOfInstancesToPersist(DgnECOperationsContext operationsContext, IList<IECInstance> instances, bool validateThatEveryInstanceIsHandledByAStrategy)
        {
        int numStrategies = 0;
        PersistenceStrategy strategy = null;
        foreach (var instance in instances)
            {
            PersistenceStrategy currentStrategy = operationsContext.DgnConnection.GetMandatoryStrategyForInstance(instance);
            if (strategy != currentStrategy)
                {
                strategy = currentStrategy;
                numStrategies++;
                if (!validateThatEveryInstanceIsHandledByAStrategy && numStrategies > 1)
                    // We know that it can not be single at this point.
                    return null;
                }
            }
        Utils.Assert(0 != numStrategies, "We should have thrown an exception in GetMandatoryStrategyForInstance " +
            "if there was no strategy for the instance");
        if (1 == numStrategies)
            {
            return strategy;
            }
        return null;
        }

    #region Scanner

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsElementRefValid(Bentley.IElementRef* elRef)
        {
        // An element ref is valid when elementRef_isElementDeleted reports zero.
        return elementRef_isElementDeleted(elRef) == 0;
        }

    /// <summary>
    /// Checks each relevant strategy that accepts the element, loads its matching instances, and
    /// adds those that pass the where clause to results. Results build up across strategies, and an
    /// instance loaded by two strategies is added twice.
    /// </summary>
    internal unsafe static void ScanForOneUnknownECInstance_Original(DgnECQueryEvaluator evaluator, ElementKey elementKey,
        bool classFiltering, List<IECInstance> results)
        {
        if (null == results)
            throw ThrowingPolicy.Apply(new ArgumentNullException("results"));

        if (!IsElementRefValid(elementKey.ElementRef))
            return;

        AnalyzedCriteria searchCriteria = evaluator.MainAnalyzedCriteria;

        IEnumerable<PersistenceStrategy> relevantStrategies = searchCriteria.RelevantStrategies;
        foreach (var strategy in relevantStrategies)
            {
            if (!strategy.IsAcceptableElement(evaluator.DgnConnection, elementKey.ElementModel, elementKey.ElementRef, evaluator.ExtendedParameters))
                continue;

            ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
            List<IECInstance> matchingECInstancesInQueriedType = ECInstancePersistenceManager.LoadECInstanceListOfSearchClasses(evaluator,
                searchCriteria, classFiltering, strategy, elementKey);

            if (null != matchingECInstancesInQueriedType && matchingECInstancesInQueriedType.Count > 0)
                {
                foreach (IECInstance instance in matchingECInstancesInQueriedType)
                    {
                    // Without class filtering, a single where criterion is assumed to be the
                    // instance id, which the load has already matched, so the instance is added
                    // without evaluation.
                    if (!classFiltering && evaluator.Query.WhereClause.Count == 1)
                        {
                        Utils.Assert(null != evaluator.Query.WhereClause[0] as ECInstanceIdExpression, "We assume the one criteria is InstanceId criteria.");
                        results.Add(instance);
                        continue;
                        }
                    if (evaluator.Query.WhereClause.Count == 0)
                        {
                        results.Add(instance);
                        continue;
                        }

                    // The where clause is evaluated with a fresh ElementKey attached, carrying the
                    // local key taken from the instance id.
                    ElementKey newElementKey = new ElementKey(evaluator.DgnConnection.RootDgnCache, elementKey.ElementRef, elementKey.ElementModel, Utils.GetLocalKey(instance.InstanceId));
                    NamedValueAccessor<ElementKeyAccessor, ElementKey>.SetIn(instance, newElementKey);

                    if (evaluator.EvaluateWhereCriteria(null, instance, evaluator.Query.WhereClause))
                        {
                        results.Add(instance);
                        }
                    // The ElementRefInfoAccessor value is removed after evaluation, whether or not
                    // the instance matched.
                    NamedValueAccessor<ElementRefInfoAccessor, ElementRefInfo>.RemoveFrom(instance);
                    }
                }
            }
        }


    /// <summary>
    /// Same strategy walk as ScanForOneUnknownECInstance_Original, but every loaded instance is
    /// added with no where-clause evaluation and no ElementKey attached.
    /// </summary>
    internal unsafe static void ScanForOneUnknownECInstance_OriginalCopy(DgnECQueryEvaluator evaluator, ElementKey elementKey,
        bool classFiltering, List<IECInstance> results)
        {
        if (null == results)
            throw ThrowingPolicy.Apply(new ArgumentNullException("results"));

        if (!IsElementRefValid(elementKey.ElementRef))
            return;

        AnalyzedCriteria searchCriteria = evaluator.MainAnalyzedCriteria;

        IEnumerable<PersistenceStrategy> relevantStrategies = searchCriteria.RelevantStrategies;
        foreach (var strategy in relevantStrategies)
            {
            if (!strategy.IsAcceptableElement(evaluator.DgnConnection, elementKey.ElementModel, elementKey.ElementRef, evaluator.ExtendedParameters))
                continue;

            ECInstancePersistenceManager manager = ECInstancePersistenceManager.Instance;
            List<IECInstance> matchingECInstancesInQueriedType = ECInstancePersistenceManager.LoadECInstanceListOfSearchClasses(evaluator,
                searchCriteria, classFiltering, strategy, elementKey);

            if (null != matchingECInstancesInQueriedType && matchingECInstancesInQueriedType.Count > 0)
                {
                results.AddRange(matchingECInstancesInQueriedType);
                }
            }
        }

    #endregion Scanner
    }
