/*
 * Static helpers that reach native structures through raw pointers and fixed byte offsets. They
 * wrap string and XAttribute iterator primitives and walk the parsed path entries stored inside a
 * relationship block instance. They also keep a managed relation block cache in step with
 * XAttribute add and delete transactions. OnAdded, OnDeleted and OnOperation receive a pointer to
 * the handler's embedded transaction part, step back to the handler and share its cache root and
 * old-descriptor root. OnDeleted fills that root on undo and OnOperation consumes and clears it;
 * all three ignore redo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.Ustn;
using Bentley.Ustn.Element;

using Bentley.DGNECPlugin;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.ECObjects.Schema;

using IElementRef = Bentley.IElementRef;
using WString = Bentley.WString;
using ElementRefAppData = Bentley.ElementRefAppData;
using HeapZone = Bentley.HeapZone;
using ElemRefChangeReason = Bentley.ElemRefChangeReason;
using DirectedRelationship = Bentley.DirectedRelationship;

internal partial class Module1
    {
    /// <summary>
    /// Byte offset of the character count inside the WString layout; c_str reads it only when the
    /// caller passes no buffer size.
    /// </summary>
    private const int WStringLengthOffset = 20;
    /// <summary>
    /// Offset of the current read pointer inside AbstractDataInternalizer; getByteCursor only reads
    /// it, while getCharCursor reads it and writes back the advanced position.
    /// </summary>
    private const int InternalizerCursorOffset = 8;
    /// <summary>
    /// Offset of the IElementRef pointer stored inside an XAttributeHandle, used by the extract
    /// overloads and by GetCache to find the owning element.
    /// </summary>
    private const int XAttributeHandleElementRefOffset = 16;
    /// <summary>
    /// Offset of the registry root slot inside RelationshipData, shared by the cache registration,
    /// refresh and unload callbacks.
    /// </summary>
    private const int RelationshipDataRootOffset = 4;

    /// <summary>
    /// Layout of ECRelationshipBlockXAttributeInstance: the entry count is one byte at 1888,
    /// entries are 88 bytes apart, and entry i has its path at 128+i*88, its home model id at
    /// 160+i*88 and its 64-bit order id at 168+i*88; for example, entry 2 has its path at 304 and
    /// its order id at 344.
    /// </summary>
    private const int ParsedBlockCountOffset = 1888;
    private const int PathEntrySize = 88;
    private const int PathArrayOffset = 128;
    private const int HomeModelIdOffset = 160;
    private const int OrderIdOffset = 168;

    /// <summary>
    /// Layout of ECRelationshipBlockXAttributeHandler: the transaction-handler part sits at 8,
    /// GCHandle slots for the parsed-block list and the old descriptor list at 20 and 24, the
    /// master-instance flag byte at 28 and the cache root at 32.
    /// </summary>
    private const int TransactionHandlerOffset = 8;
    private const int ParsedBlocksOffset = 20;
    private const int OldPepsOffset = 24;
    private const int MasterInstanceOffset = 28;
    private const int CacheOffset = 32;

    /// <summary>
    /// The 16-bit flags word at offset 4 of the XAttribute data holds the master-instance flag in
    /// bit 5 and the duplicated flag in bit 6; a word of 0x0060 makes both tests true.
    /// </summary>
    private const int HeaderFlagsOffset = 4;
    private const int MasterInstanceBit = 5;
    private const int DuplicatedBit = 6;

    /// <summary>
    /// Builds the iterator in place in caller-owned storage by treating it as an XAttributeHandle,
    /// and hands back the same pointer so the call can be chained.
    /// </summary>
    internal static unsafe XAttributeIter* construct(XAttributeIter* c, IElementRef* elRef, XAttributeHandlerId handler, UInt32 id)
        {
        XAttributeHandle_Construct((XAttributeHandle*)c, elRef, handler, id);
        return c;
        }

    /// <summary>
    /// operator_valid runs on the iterator before the handler and id are compared, so the
    /// comparison always sees a validated handle.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool compare_not(XAttributeIter* c, XAttributeHandlerId handler, UInt32 id)
        {
        operator_valid(c);
        return operator_not_equal(c, handler, id);
        }

    internal static unsafe void post_increment(XAttributeIter* c)
        {
        post_increment((XAttributeHandle*)c);
        }

    /// <summary>
    /// Does nothing with either pointer; no memory is released here.
    /// </summary>
    internal static unsafe void delete(void* c, void* e)
        {
        }

    /// <summary>
    /// Constructs an empty string in caller-owned storage and returns that storage.
    /// </summary>
    internal static unsafe WString* construct_default(WString* c)
        {
        basic_string_construct((std.basic_string*)c);
        return c;
        }

    /// <summary>
    /// Constructs the string in place from the null-terminated wide input.
    /// </summary>
    internal static unsafe WString* construct_wstrInit(WString* c, char* @in)
        {
        basic_string_construct((std.basic_string*)c, @in);
        return c;
        }

    /// <summary>
    /// Converts the wide string into the narrow buffer. With bufSize 0, the limit is taken from the
    /// stored length as length*2+2 bytes, leaving room for a terminator; a length of 10 gives 22.
    /// </summary>
    internal static unsafe sbyte* c_str(WString* c, sbyte* buf, int bufSize)
        {
        UInt32 maxOutBytes;
        if (bufSize == 0)
            maxOutBytes = (UInt32)(*(int*)((byte*)c + WStringLengthOffset) * sizeof(char) + sizeof(char));
        else
            maxOutBytes = (UInt32)bufSize;

        char* str = c_str((std.basic_string*)c);
        return MSWCharToChar(buf, str, maxOutBytes);
        }

    /// <summary>
    /// Releases the string's storage through the tidy routine; the WString needs constructing again
    /// before reuse.
    /// </summary>
    internal static unsafe void destroy(WString* c)
        {
        basic_string_tidy((std.basic_string*)c, true, 0u);
        }

    /// <summary>
    /// The first int of SModel is passed as the model reference whose file name is written into
    /// sBuf.
    /// </summary>
    internal static unsafe int GetModelFileName(SModel* c, sbyte* sBuf, int nBufSize)
        {
        return mdlModelRef_getFileName(*(int*)c, sBuf, nBufSize);
        }

    /// <summary>
    /// These ElementRefAppData queries ignore their argument and return fixed answers: a null
    /// address here and false from the four bool queries below.
    /// </summary>
    internal static unsafe char* getXAddress(ElementRefAppData* c)
        {
        return null;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isCacheEntry(ElementRefAppData* c)
        {
        return false;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isCacheEntry_1(ElementRefAppData* c)
        {
        return false;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool getXUpdateFrequency(ElementRefAppData* c)
        {
        return false;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isReloadable(ElementRefAppData* c)
        {
        return false;
        }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool isReloadable_1(ElementRefAppData* c)
        {
        return false;
        }

    /// <summary>
    /// Peeks at the read position without moving it.
    /// </summary>
    internal static unsafe byte* getByteCursor(AbstractDataInternalizer* c)
        {
        return *(byte**)((byte*)c + InternalizerCursorOffset);
        }

    /// <summary>
    /// Returns the null-terminated UTF-16 string at the read position and moves the cursor just
    /// past its terminator. For "ab" plus terminator, the cursor advances three characters, or six
    /// bytes.
    /// </summary>
    internal static unsafe char* getCharCursor(AbstractDataInternalizer* c)
        {
        char* src;
        char* memPos;
        memPos = *(char**)((byte*)c + InternalizerCursorOffset);
        src = memPos;
        UInt16 unicode;
        // src is incremented after each read, including the read of the zero, so the stored cursor
        // ends after the terminator rather than on it.
        do
            {
            unicode = *(UInt16*)(src);
            src++;
            }
        while (unicode != 0);
        *(char**)((byte*)c + InternalizerCursorOffset) = src;

        return memPos;
        }

    /// <summary>
    /// Copies the next string out of the stream; because getCharCursor advances the cursor, the
    /// following read starts after this string.
    /// </summary>
    internal static unsafe void exctractUnicodeString(AbstractDataInternalizer* c, WString* wstr)
        {
        char* src = getCharCursor(c);
        WString_assign((std.basic_string*)wstr, src);
        }

    /// <summary>
    /// Transaction notifications on this interface are accepted and ignored.
    /// </summary>
    internal static unsafe void OnTransaction(IXAttributeTransactionHandler* c, IElementRef* elRef, XAttributeHandlerId handlerID, UInt32 xAttrID, TransactionType type)
        {
        }

    /// <summary>
    /// Zeroes selected header fields, including the parsed-entry count, so the per-entry loops
    /// below see no entries until parsing fills them. Bytes not listed here keep their previous
    /// contents.
    /// </summary>
    internal static unsafe void Initialize(ECRelationshipBlockXAttributeInstance* c)
        {
        byte* p = (byte*)c;
        *(sbyte*)(p + 8) = 0;
        *(int*)(p + 12) = 0;
        *(int*)(p + 20) = 0;
        *(int*)(p + 24) = 0;
        *(int*)(p + 84) = 0;
        *(int*)(p + 88) = 0;
        *(sbyte*)(p + 92) = 0;
        *(sbyte*)(p + ParsedBlockCountOffset) = 0;
        }

    /// <summary>
    /// Position 0 and a count of UInt32.MaxValue copy the whole of other, from its start to its
    /// end.
    /// </summary>
    internal static unsafe WString* assign(WString* c, WString* other)
        {
        WString_assign((std.basic_string*)c, (std.basic_string*)other, 0u, UInt32.MaxValue);
        return c;
        }

    /// <summary>
    /// Maps the integer code at the start of changeTrackInfo to a change-set state, with two codes
    /// each for deleted and new and four codes for modified. Any other code returns the default
    /// enum value.
    /// </summary>
    internal static unsafe Bentley.EC.Persistence.ChangeSetElementState GetChangeSetElementState(changeTrackInfo* infoP)
        {
        Bentley.EC.Persistence.ChangeSetElementState state = default(Bentley.EC.Persistence.ChangeSetElementState);
        switch (*(int*)infoP)
            {
            case 1:
            case 12:
                state = Bentley.EC.Persistence.ChangeSetElementState.Deleted;
                break;
            case 2:
            case 11:
                state = Bentley.EC.Persistence.ChangeSetElementState.New;
                break;
            case 3:
            case 4:
            case 13:
            case 14:
                state = Bentley.EC.Persistence.ChangeSetElementState.Modified;
                break;
            }
        return state;
        }

    /// <summary>
    /// Resolves the reference-file info of the related element's model and binds the path to the
    /// element through that reference.
    /// </summary>
    internal static unsafe void InitializePath(PersistentElementPath* path, DgnModelRef* relatedElementModel, IElementRef* relatedElementRef)
        {
        referenceFile* refFile = mdlRefFile_getInfo(relatedElementModel);
        PersistentElementPath_Initialize(path, relatedElementRef, refFile, false, true);
        }

    /// <summary>
    /// Copies each parsed entry's path with NoTransform and always returns 0.
    /// </summary>
    internal static unsafe int OnCopy(ECRelationshipBlockXAttributeInstance* c, ElemHandle* eh, copyContext* cc)
        {
        byte i = 0;
        // The count is checked first because the do-while would otherwise process entry 0 even
        // when there are no entries; the byte counter matches the one-byte count.
        if (*((byte*)c + ParsedBlockCountOffset) > 0)
            {
            do
                {
                PersistentElementPath* path = (PersistentElementPath*)((byte*)c + i * PathEntrySize + PathArrayOffset);
                PersistentElementPath_OnCopy(path, eh, cc, PersistentElementPath.CopyOption.NoTransform);
                i++;
                }
            while (i < *((byte*)c + ParsedBlockCountOffset));
            }
        return 0;
        }

    /// <summary>
    /// Copies only the paths that are already loaded, and returns true when at least one was
    /// copied.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OnDgnECCopy(ECRelationshipBlockXAttributeInstance* c, ElemHandle* eh)
        {
        byte i = 0;
        bool needProperXAttributes = false;
        if (*((byte*)c + ParsedBlockCountOffset) > 0)
            {
            do
                {
                PersistentElementPath* path = (PersistentElementPath*)((byte*)c + i * PathEntrySize + PathArrayOffset);
                if (PersistentElementPath_IsLoaded(path))
                    {
                    needProperXAttributes = true;
                    PersistentElementPath_OnCopy(path, eh, false, true, PersistentElementPath.CopyOption.Input);
                    }
                i++;
                }
            while (i < *((byte*)c + ParsedBlockCountOffset));
            }
        return needProperXAttributes;
        }

    /// <summary>
    /// Applies the element and model id remapping to every parsed path.
    /// </summary>
    internal static unsafe void OnDgnECTransform(ECRelationshipBlockXAttributeInstance* c, Bentley.DgnHistory.ElementAndModelIdRemapping* remapTable, ElemHandle* eh)
        {
        byte i = 0;
        if (*((byte*)c + ParsedBlockCountOffset) > 0)
            {
            do
                {
                PersistentElementPath_OnTransform((PersistentElementPath*)((byte*)c + i * PathEntrySize + PathArrayOffset), remapTable, eh);
                i++;
                }
            while (i < *((byte*)c + ParsedBlockCountOffset));
            }
        }

    /// <summary>
    /// Uses the home model id only when Utils reports it as defined; otherwise the element's own
    /// model is returned. The lookup result may be null, which the caller checks.
    /// </summary>
    internal static unsafe DgnModelRef* GetModel(int homeModelID, DgnModelRef* elementModel)
        {
        DgnModelRef* model = elementModel;
        if (Utils.IsHomeModelIDDefined(homeModelID))
            model = Utils.GetModelById(homeModelID, elementModel);
        return model;
        }

    /// <summary>
    /// For each path not yet loaded, asks it to add the attachments it needs to refs, resolved
    /// against the entry's home model. Returns true if any entry was unloaded, even when its model
    /// could not be found and no query ran.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OnDgnECQueryModels(ECRelationshipBlockXAttributeInstance* c, std.AttachmentList* refs, DgnModelRef* homeModel)
        {
        bool asked = false;
        byte i = 0;
        if (*((byte*)c + ParsedBlockCountOffset) > 0)
            {
            do
                {
                byte* entry = (byte*)c + i * PathEntrySize;
                PersistentElementPath* path = (PersistentElementPath*)(entry + PathArrayOffset);
                if (!PersistentElementPath_IsLoaded(path))
                    {
                    DgnModelRef* model = GetModel(*(int*)(entry + HomeModelIdOffset), homeModel);
                    if (null != model)
                        PersistentElementPath_OnQuery(path, refs, model);
                    asked = true;
                    }
                i++;
                }
            while (i < *((byte*)c + ParsedBlockCountOffset));
            }
        return asked;
        }

    /// <summary>
    /// Reads the element reference from the handle and forwards the handle's id and size with
    /// onlyHeader false.
    /// </summary>
    internal static unsafe int OnXAttributeExtractSource(ECRelationshipBlockXAttributeInstance* c, XAttributeHandle* curr, AbstractDataInternalizer* source)
        {
        IElementRef* elRef = *(IElementRef**)((byte*)curr + XAttributeHandleElementRefOffset);
        return OnXAttributeExtractSource(c, elRef, source, XAttributeHandle_GetId(curr), XAttributeHandle_GetSize(curr), false);
        }

    /// <summary>
    /// Same as the overload above, but passes skipSchemaLoading through.
    /// </summary>
    internal static unsafe int OnXAttributeExtractSource(ECRelationshipBlockXAttributeInstance* c, XAttributeHandle* curr, AbstractDataInternalizer* source, [MarshalAs(UnmanagedType.U1)] bool skipSchemaLoading)
        {
        IElementRef* elRef = *(IElementRef**)((byte*)curr + XAttributeHandleElementRefOffset);
        return OnXAttributeExtractSource(c, elRef, source, XAttributeHandle_GetId(curr), XAttributeHandle_GetSize(curr), false, skipSchemaLoading);
        }

    /// <summary>
    /// Forwards with skipSchemaLoading false.
    /// </summary>
    internal static unsafe int OnXAttributeExtractSource(ECRelationshipBlockXAttributeInstance* c, IElementRef* elRef, AbstractDataInternalizer* source, UInt32 id, UInt32 size, [MarshalAs(UnmanagedType.U1)] bool onlyHeader)
        {
        return OnXAttributeExtractSource(c, elRef, source, id, size, onlyHeader, false);
        }

    /// <summary>
    /// Replaces each entry's order id with its mapped value; with the map {5→2}, an order id of 5
    /// becomes 2. Every current id must be a key, because the Dictionary indexer throws
    /// KeyNotFoundException otherwise.
    /// </summary>
    internal static unsafe void ResetXAttributeOrderIds(ECRelationshipBlockXAttributeInstance* c, Dictionary<Int64, Int64> newOrderIdMap)
        {
        byte i = 0;
        if (*((byte*)c + ParsedBlockCountOffset) > 0)
            {
            do
                {
                Int64* current = (Int64*)((byte*)c + i * PathEntrySize + OrderIdOffset);
                *current = newOrderIdMap[*current];
                i++;
                }
            while (i < *((byte*)c + ParsedBlockCountOffset));
            }
        }

    /// <summary>
    /// Clears the registry root first. The 8-byte block is returned to the zone only when the cache
    /// is not being unloaded as a whole.
    /// </summary>
    internal static unsafe void OnCacheElemRefData(RelationshipData* c, IElementRef* host, [MarshalAs(UnmanagedType.U1)] bool unloadingCache, HeapZone* zone)
        {
        AssignRoot((RegistryRoot*)((byte*)c + RelationshipDataRootOffset), null);
        if (!unloadingCache)
            {
            HeapZone_Free(zone, c, 8u);
            }
        }

    /// <summary>
    /// The root slot holds a GCHandle value. It is turned back into the registry object, which is
    /// told the host element was refreshed. Always returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool OnRefreshElemRefData(RelationshipData* c, IElementRef* host, [MarshalAs(UnmanagedType.U1)] bool qvCacheDeleted, ElemRefChangeReason reason)
        {
        IntPtr dataToRefresh = new IntPtr(*(int*)((byte*)c + RelationshipDataRootOffset));
        var pFileToRegisterCache = (System.Runtime.InteropServices.GCHandle)dataToRefresh;
        ((RelationBlockSetCacheRegistry)pFileToRegisterCache.Target).RefreshesElementRef(host);
        return false;
        }

    /// <summary>
    /// Creates a fresh registry for the element and stores it in the root slot, replacing whatever
    /// the slot held.
    /// </summary>
    internal static unsafe void OnCacheRegistration(RelationshipData* c, IElementRef* elRef)
        {
        AssignRoot((RegistryRoot*)((byte*)c + RelationshipDataRootOffset), new RelationBlockSetCacheRegistry(elRef));
        }

    /// <summary>
    /// Returns the address of the embedded transaction-handler part, or null for a null handler;
    /// OnAdded, OnDeleted and OnOperation subtract the same offset to get back to the handler.
    /// </summary>
    internal static unsafe IXAttributeTransactionHandler* GetIXAttributeTransactionHandler(ECRelationshipBlockXAttributeHandler* c)
        {
        IXAttributeTransactionHandler* handler;
        if (c != null)
            handler = (IXAttributeTransactionHandler*)((byte*)c + TransactionHandlerOffset);
        else
            handler = null;
        return handler;
        }

    /// <summary>
    /// Reads bit 5 of the flags word in the XAttribute's data.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsMasterInstance(ECRelationshipBlockXAttributeHandler* c, XAttributeHandle* xa)
        {
        void* header = XAttributeHandle_GetData(xa);
        XAttributeHandle_GetSize(xa);
        return ((*(UInt16*)((byte*)header + HeaderFlagsOffset) >> MasterInstanceBit) & 0x0001) != 0;
        }

    /// <summary>
    /// Reads bit 6 of the same flags word.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsDuplicated(ECRelationshipBlockXAttributeHandler* c, XAttributeHandle* xa)
        {
        void* header = XAttributeHandle_GetData(xa);
        XAttributeHandle_GetSize(xa);
        return ((*(UInt16*)((byte*)header + HeaderFlagsOffset) >> DuplicatedBit) & 0x0001) != 0;
        }

    /// <summary>
    /// Asks the dependency handler manager first and returns any non-null answer, even an empty
    /// one. Only when it returns null is the handler registered for the relationship's schema
    /// consulted. Returns null if neither source applies.
    /// </summary>
    internal static unsafe IEnumerable<string> GetAllMissingTargetLocalKeys(ECRelationshipBlockXAttributeHandler* c, DirectedRelationship relationship, IEnumerable<string> targetLocalKeys, IElementRef* elRef)
        {
        IEnumerable<string> missingLocalKeys = ECXRelationshipDependencyHandlerManager.GetMissingLocalKeys(relationship, elRef, targetLocalKeys);
        if (null != missingLocalKeys)
            return missingLocalKeys;
        var checker = ECXRelationshipsManager.GetHandler(relationship.RelationshipClass.Schema);
        if (null != checker)
            {
            return checker.GetMissingLocalKeys(elRef, targetLocalKeys);
            }
        return null;
        }

    /// <summary>
    /// Checks a single key. Returns true as soon as either source yields at least one missing key.
    /// Unlike the method above, an empty result from the first source still falls through to the
    /// schema handler.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool HasLocalKeysThatNeedsLocalKeyReset(ECRelationshipBlockXAttributeHandler* c, DirectedRelationship relationship, IElementRef* elRef, string targetLocalKey)
        {
        List<string> targetLocalKeys = new List<string>();
        targetLocalKeys.Add(targetLocalKey);
        IEnumerable<string> missingLocalKeys = ECXRelationshipDependencyHandlerManager.GetMissingLocalKeys(relationship, elRef, targetLocalKeys);
        if (null != missingLocalKeys)
            {
            using (IEnumerator<string> enumerator = missingLocalKeys.GetEnumerator())
                {
                enumerator.Reset();
                if (enumerator.MoveNext())
                    {
                    return true;
                    }
                }
            }
        var checker = ECXRelationshipsManager.GetHandler(relationship.RelationshipClass.Schema);
        if (null != checker)
            {
            using (IEnumerator<string> enumerator = checker.GetMissingLocalKeys(elRef, targetLocalKeys).GetEnumerator())
                {
                enumerator.Reset();
                if (enumerator.MoveNext())
                    return true;
                }
            }
        return false;
        }

    /// <summary>
    /// Delegates to the cache held in the handler's cache root, so that root must already have been
    /// assigned, as OnAdded and OnDeleted do through GetCache before calling this.
    /// </summary>
    internal static unsafe List<PepDescriptor> GetAllPepStrings(ECRelationshipBlockXAttributeHandler* c, XAttributeHandle* xAttr, [MarshalAs(UnmanagedType.U1)] bool reassignAccessors)
        {
        return GetRootTarget((CacheRoot*)((byte*)c + CacheOffset)).GetAllPepStrings(xAttr, reassignAccessors);
        }

    /// <summary>
    /// Finds the element's registry, then finds or creates the block-set cache for the XAttribute's
    /// block-set id, loads its blocks, and finds or creates the block cache for the XAttribute id.
    /// Returns null when no block-set cache can be had or the work is cancelled.
    /// </summary>
    internal static unsafe RelationBlockCache GetCache(XAttributeHandle* xAttr)
        {
        RelationBlockSetCacheRegistry registry = null;
        RelationBlockSetCache blockSetCache = null;
        RelationBlockCache blockCache = null;
        try
            {
            registry = GetRegisteredRegistryFromIElementRef(*(IElementRef**)((byte*)xAttr + XAttributeHandleElementRefOffset));
            UInt32 blockSetId = GetBlockSetId(xAttr);
            blockSetCache = registry.GetRelationBlockSetCacheById(blockSetId);
            if (blockSetCache == null)
                blockSetCache = registry.AddBlockSetCache(xAttr);
            Utils.Assert(blockSetCache != null, "You may have your external schema missing");
            if (blockSetCache == null)
                return null;
            blockSetCache.LoadBlocksIfNotLoaded();
            blockCache = blockSetCache.GetRelationBlockCacheById(XAttributeHandle_GetId(xAttr));
            if (blockCache == null)
                blockCache = blockSetCache.AddBlockCache(xAttr);
            return blockCache;
            }
        catch (OperationCanceledException ex)
            {
            Utils.MessageCenterShow(11, Resources.GetLocalizedString(LocalizedStrings.ExceptionCannotReadItemsData), "");
            DgnECRepository.Log.error(ex.Message);
            DgnECRepository.Log.error(ex.StackTrace);
            return null;
            }
        }

    /// <summary>
    /// Splits two descriptor lists by Equals into added and deleted entries. For list [A,B] and
    /// listBefore [B,C], A is appended to listOfAdded and C to listOfDeleted. Output lists are
    /// appended to, not cleared, and each check costs one pass over the other list.
    /// </summary>
    internal static unsafe void CompareBeforeAndAfter(ECRelationshipBlockXAttributeHandler* instance, List<PepDescriptor> list, List<PepDescriptor> listBefore, List<PepDescriptor> listOfAdded, List<PepDescriptor> listOfDeleted)
        {
        foreach (var after in list)
            {
            bool found = false;
            foreach (var before in listBefore)
                {
                if (after.Equals(before))
                    {
                    found = true;
                    break;
                    }
                }
            if (!found)
                listOfAdded.Add(after);
            }

        foreach (var before in listBefore)
            {
            bool found = false;
            foreach (var after in list)
                {
                if (after.Equals(before))
                    {
                    found = true;
                    break;
                    }
                }
            if (!found)
                listOfDeleted.Add(before);
            }
        }

    /// <summary>
    /// c points at the handler's transaction part. On undo, every descriptor of the re-added
    /// XAttribute is withdrawn from the cache. On commit, they are recorded as additions.
    /// </summary>
    internal static unsafe void OnAdded(ECRelationshipBlockXAttributeHandler* c, XAttributeHandle* xAttr, TransactionType type)
        {
        if (TransactionType.OnRedo != type)
            {
            // Steps back from the embedded transaction part to the start of the handler, whose
            // cache, flag and list slots are addressed from there.
            byte* handlerBase = (byte*)c - TransactionHandlerOffset;
            ECRelationshipBlockXAttributeHandler* handler = (ECRelationshipBlockXAttributeHandler*)handlerBase;
            CacheRoot* cacheRoot = (CacheRoot*)(handlerBase + CacheOffset);
            // The cache root is refreshed on each call, so later steps and GetAllPepStrings work
            // on this XAttribute's block cache; a null result ends processing.
            AssignRoot(cacheRoot, GetCache(xAttr));
            if (GetRootTarget(cacheRoot) != null)
                {
                if (TransactionType.OnUndo == type)
                    {
                    List<PepDescriptor> addedPeps = GetAllPepStrings(handler, xAttr, true);
                    if (addedPeps.Count > 0)
                        {
                        RelationBlockCache cacheToUse = GetRootTarget(cacheRoot);
                        foreach (var pep in addedPeps)
                            {
                            RemoveSingleAdd(handler, xAttr, cacheToUse, pep);
                            }
                        }
                    }
                else if (TransactionType.OnCommit == type)
                    {
                    // A zero flag byte means an ordinary instance, whose own descriptors are
                    // recorded as additions.
                    if (*(handlerBase + MasterInstanceOffset) == 0)
                        {
                        List<PepDescriptor> peps = GetAllPepStrings(handler, xAttr, true);
                        RelationBlockCache cacheToUse = GetRootTarget(cacheRoot);
                        foreach (var pep in peps)
                            {
                            AddSingleAdd(handler, xAttr, cacheToUse, pep);
                            }
                        }
                    else
                        {
                        // For the master instance, the first parsed descriptor joins the block
                        // set, which requires the list to hold at least one entry. Every
                        // descriptor in the parsed-block list from slot 20 is then recorded, and
                        // the flag is cleared.
                        List<PepDescriptor> pepsParsed = GetAllPepStrings(handler, xAttr, true);
                        GetRootTarget(cacheRoot).RelationBlockSet.AddPep(pepsParsed[0]);
                        var parsedBlocks = (List<PepDescriptor>)GCHandle.FromIntPtr(new IntPtr(*(int*)(handlerBase + ParsedBlocksOffset))).Target;
                        Utils.Assert(null != parsedBlocks);
                        RelationBlockCache relationshipBlockCache = GetRootTarget(cacheRoot);
                        foreach (var pep in parsedBlocks)
                            {
                            AddSingleAdd(handler, xAttr, relationshipBlockCache, pep);
                            }
                        *(handlerBase + MasterInstanceOffset) = 0;
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Collects the XAttribute's descriptors without reassigning accessors. The old-descriptor root
    /// is cleared on each call and refilled only on undo, for OnOperation to consume; on commit
    /// each descriptor is recorded as a deletion.
    /// </summary>
    internal static unsafe void OnDeleted(ECRelationshipBlockXAttributeHandler* c, XAttributeHandle* xAttr, TransactionType type)
        {
        if (TransactionType.OnRedo != type)
            {
            byte* handlerBase = (byte*)c - TransactionHandlerOffset;
            ECRelationshipBlockXAttributeHandler* handler = (ECRelationshipBlockXAttributeHandler*)handlerBase;
            CacheRoot* cacheRoot = (CacheRoot*)(handlerBase + CacheOffset);
            PepListRoot* oldPepsRoot = (PepListRoot*)(handlerBase + OldPepsOffset);
            AssignRoot(cacheRoot, GetCache(xAttr));
            if (GetRootTarget(cacheRoot) != null)
                {
                List<PepDescriptor> deletedPeps = GetAllPepStrings(handler, xAttr, false);
                AssignRoot(oldPepsRoot, null);
                if (deletedPeps.Count != 0)
                    {
                    if (TransactionType.OnUndo == type)
                        {
                        AssignRoot(oldPepsRoot, deletedPeps);
                        }
                    if (TransactionType.OnCommit == type)
                        {
                        RelationBlockCache cacheToUse = GetRootTarget(cacheRoot);
                        foreach (var pep in deletedPeps)
                            {
                            AddSingleDelete(handler, xAttr, cacheToUse, pep);
                            }
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Uses the cache root as OnAdded or OnDeleted last left it, without reassigning it. It removes
    /// from the block set each descriptor saved by OnDeleted, or, when none are saved, calls
    /// RemoveBlock with a null descriptor.
    /// </summary>
    internal static unsafe void OnOperation(ECRelationshipBlockXAttributeHandler* instance, IElementRef* elRef, XAttributeHandlerId handlerID, UInt32 xAttrID, TransactionType type)
        {
        if (TransactionType.OnRedo != type)
            {
            byte* handlerBase = (byte*)instance - TransactionHandlerOffset;
            ECRelationshipBlockXAttributeHandler* handler = (ECRelationshipBlockXAttributeHandler*)handlerBase;
            CacheRoot* cacheRoot = (CacheRoot*)(handlerBase + CacheOffset);
            RelationBlockSetCacheRegistry relationshipBlockSetCacheRegistry = GetRegisteredRegistryFromIElementRef(elRef);
            bool deletedSomething = false;
            PepDescriptor endToRemove = null;
            // The old list is read before the cache check so both removal branches can use it; the
            // slot holds a GCHandle value.
            var oldPeps = (List<PepDescriptor>)GCHandle.FromIntPtr(new IntPtr(*(int*)(handlerBase + OldPepsOffset))).Target;
            if (GetRootTarget(cacheRoot) == null)
                return;
            if (null != oldPeps && oldPeps.Count >= 1)
                {
                foreach (var nextPep in oldPeps)
                    {
                    RelationBlockCache cache = GetRootTarget(cacheRoot);
                    if (GetRootTarget(cacheRoot).RelationBlockSet.RemoveBlock(cache, nextPep))
                        deletedSomething = true;
                    }
                }
            else
                {
                RelationBlockCache cache = GetRootTarget(cacheRoot);
                deletedSomething = GetRootTarget(cacheRoot).RelationBlockSet.RemoveBlock(cache, endToRemove);
                }
            // If anything was removed, undo restores each saved descriptor and clears the saved
            // list, and in every case the whole block set is dropped from the element's registry.
            if (deletedSomething)
                {
                if (TransactionType.OnUndo == type)
                    {
                    var pepsToRestore = (List<PepDescriptor>)GCHandle.FromIntPtr(new IntPtr(*(int*)(handlerBase + OldPepsOffset))).Target;
                    if (null != pepsToRestore)
                        {
                        RelationBlockCache cacheToUse = GetRootTarget(cacheRoot);
                        foreach (var pep in pepsToRestore)
                            {
                            UnRemoveBlockCache(handler, elRef, cacheToUse, pep);
                            }
                        AssignRoot((PepListRoot*)(handlerBase + OldPepsOffset), null);
                        }
                    }
                relationshipBlockSetCacheRegistry.RemoveBlockSet(GetRootTarget(cacheRoot).RelationBlockSet);
                }
            }
        }
    }
