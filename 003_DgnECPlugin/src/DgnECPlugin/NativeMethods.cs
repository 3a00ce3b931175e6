using System;
using System.Runtime.InteropServices;
using Bentley.ECSystem.Repository;
using Bentley.Ustn;

namespace Bentley.DGNECPlugin
    {
    // The plugin's own native glue (DgnECPlugin's mixed-mode layer): the change-track callbacks handed to
    // MicroStation (kept by the host stand-in), the repository of a cache, and the MicroStation functions EventManager
    // calls through it.
    internal static unsafe class NativeMethods
        {
        const string Ustation = "ustation.dll";

        delegate void ElementChangeCallbackFunc (msElementDescr* newDescr, msElementDescr* oldDescr, changeTrackInfo* undoInfoP, int* cantBeUndoneFlag);
        delegate void XAttributeChangeCallbackFunc (Bentley.Ustn.Element.XAttributeHandle* xAttr, changeTrackInfo* infoP, int* cantBeUndoneFlag);
        delegate void ElementUndoRedoCallbackFunc (msElementDescr* afterUndoRedo, msElementDescr* beforeUndoRedo, CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source);
        delegate void XAttributeUndoRedoCallbackFunc (Bentley.Ustn.Element.XAttributeHandle* xAttr, CHANGE_TRACK_Action action, int isUndo, changeTrackInfo* info, CHANGE_TRACK_Source source);
        delegate void ChangeTrackMarkFunc ();
        delegate void ChangeTrackUndoRedoFinishedFunc (int isUndo);

        // the delegates stay referenced for as long as MicroStation holds their pointers; they are the plugin's
        // change-track callbacks (EventCallbacks), which hand the changes to the EventManager
        static readonly ElementChangeCallbackFunc s_elementChange = EventCallbacks.ChangeTrackBeforeORAfterChangeCallback;
        static readonly XAttributeChangeCallbackFunc s_xAttributeChange = EventCallbacks.ChangeTrackBeforeORAfterXAttributeChangeCallback;
        static readonly ElementUndoRedoCallbackFunc s_elementUndoRedo = EventCallbacks.ChangeTrackAfterUndoRedoCallback;
        static readonly XAttributeUndoRedoCallbackFunc s_xAttributeUndoRedo = EventCallbacks.ChangeTrackAfterXAttributeUndoRedoCallback;
        static readonly ChangeTrackMarkFunc s_mark = EventCallbacks.ChangeTrackMarkCallback;
        static readonly ChangeTrackUndoRedoFinishedFunc s_undoRedoFinished = EventCallbacks.ChangeTrackUndoRedoFinishedCallback;

        /// <summary>
        /// Each pointer stays callable because its delegate is held in a static readonly field for
        /// the life of the process.
        /// </summary>
        internal static IntPtr ElementChangeCallbackPtr { get { return Marshal.GetFunctionPointerForDelegate (s_elementChange); } }
        internal static IntPtr XAttributeChangeCallbackPtr { get { return Marshal.GetFunctionPointerForDelegate (s_xAttributeChange); } }
        internal static IntPtr ElementUndoRedoCallbackPtr { get { return Marshal.GetFunctionPointerForDelegate (s_elementUndoRedo); } }
        internal static IntPtr XAttributeUndoRedoCallbackPtr { get { return Marshal.GetFunctionPointerForDelegate (s_xAttributeUndoRedo); } }
        internal static IntPtr ChangeTrackMarkPtr { get { return Marshal.GetFunctionPointerForDelegate (s_mark); } }
        internal static IntPtr ChangeTrackUndoRedoFinishedPtr { get { return Marshal.GetFunctionPointerForDelegate (s_undoRedoFinished); } }

        // the host stand-in keeps the MDL descriptor current and the change-track callbacks MicroStation would call
        static global::mdlDesc* s_currentMdlDesc;
        /// <summary>
        /// One callback per kind. Registering a kind again replaces the earlier one.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<CHANGE_TRACK_Callbacks, IntPtr> s_changeTrackFunctions = new System.Collections.Generic.Dictionary<CHANGE_TRACK_Callbacks, IntPtr> ();

        /// <summary>Makes the descriptor the current one; returns the one it replaces.</summary>
        internal static global::mdlDesc* mdlSystem_setCurrMdlDesc (global::mdlDesc* mdlDesc)
            {
            // Returning the previous descriptor lets the caller restore it. It is null before the
            // first call.
            global::mdlDesc* previous = s_currentMdlDesc;
            s_currentMdlDesc = mdlDesc;
            return previous;
            }

        /// <summary>Registers a change-track callback; 0 on success.</summary>
        internal static int mdlChangeTrack_setFunction (CHANGE_TRACK_Callbacks callbackType, void* function)
            {
            // A null function is stored as IntPtr.Zero, which GetChangeTrackFunction reports the
            // same as no registration.
            s_changeTrackFunctions[callbackType] = (IntPtr)function;
            return 0;
            }

        /// <summary>The change-track callback registered for the kind; IntPtr.Zero when none is.</summary>
        internal static IntPtr GetChangeTrackFunction (CHANGE_TRACK_Callbacks callbackType)
            {
            IntPtr function;
            return s_changeTrackFunctions.TryGetValue (callbackType, out function) ? function : IntPtr.Zero;
            }

        internal static DgnModelRef* mdlModelRef_getActive () { return global::Module1.mdlModelRef_getActive (); }
        internal static Bentley.DgnCache* mdlModelRef_getCache (DgnModelRef* modelRef) { return global::Module1.mdlModelRef_getCache (modelRef); }
        internal static Bentley.DgnCache* elementRef_getCache (Bentley.IElementRef* elementRef) { return global::Module1.elementRef_getCache (elementRef); }

        /// <summary>The repository of the file that holds the cache (kept on the file's non-model cache); null when none is open.</summary>
        internal static DgnECRepository ManagerFromCacheID (Bentley.DgnCache* cache)
            {
            if (null == cache)
                return null;
            // The repository hangs off the file's non-model cache, so every model cache of one
            // file leads to the same repository.
            return DgnCacheInfo.GetOrCreate (global::Module1.dgnFileObj_getNonModelCache (global::Module1.dgnCache_getDgnFile (cache))).OwningDgnECRepository;
            }

        /// <summary>Whether the connection is a DGN EC connection, and whether its root model is read-only.</summary>
        internal static bool GetRepositoryConnection (RepositoryConnection connection, out bool isReadOnly)
            {
            // A null or non-DGN connection gives false, with isReadOnly false.
            DgnRepositoryConnection dgnConnection = null == connection ? null : Utils.GetDgnRepositoryConnection (connection);
            isReadOnly = null != dgnConnection && dgnConnection.IsRootModelReadOnly;
            return null != dgnConnection;
            }
            /// <summary>
        /// Brings the open DgnEC connections up to date after a host event: before a reference is detached their
        /// extensions are told; after a change they refresh their schemas and persistence strategies.
        /// </summary>
        internal static void SyncRepositoryConnections (bool refresh, EventType eventType, EventArgs eventArgs)
            {
            System.Collections.Generic.ICollection<RepositoryConnection> connections = DgnECRepositoryConnectionProvider.GetInstance ().GetAllOpenConnections (null);
            if (null == connections)
                return;
            // The connections are copied first, so that changes the calls below make to the open
            // connections do not disturb the loop.
            foreach (RepositoryConnection connection in new System.Collections.Generic.List<RepositoryConnection> (connections))
                {
                DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
                if (null == dgnConnection)
                    continue;
                // A connection is told of the detach before it is refreshed, and it is told even
                // when refresh is false.
                if (EventType.DetachReferenceEvent == eventType)
                    {
                    Bentley.MicroStation.AddIn.ReferenceDetachedEventArgs detached = eventArgs as Bentley.MicroStation.AddIn.ReferenceDetachedEventArgs;
                    // Arguments of another type do not reach the detach notification.
                    if (null != detached)
                        dgnConnection.OnRefrenceDetaching (detached);
                    }
                if (refresh)
                    dgnConnection.UpdatePersistenceStrategiesAndSchemas (eventType, eventArgs);
                }
            }

        delegate int LocateCallbackFunc (SelectionSetAction* action, uint filePos, DgnModelRef* modelRef);
        /// <summary>
        /// Held in a static field so the delegate outlives the pointer given to MicroStation.
        /// </summary>
        static readonly LocateCallbackFunc s_locate = Utils.OnChangeSelectionSetCallback;

        /// <summary>The callback handed to MicroStation's locate (DgnTreeSupplier): a change of the selection set is passed
        /// on to the DGN trees (Utils.OnChangeSelectionSetCallback), which follow the graphical selection.</summary>
        internal static void* LocateCallback { get { return Marshal.GetFunctionPointerForDelegate (s_locate).ToPointer (); } }

        internal static int mdlLocate_setFunction (MDL_LOCATE_Callbacks callbackType, void* function)
            {
            // The enum value is passed on as its number.
            return global::Module1.mdlLocate_setFunction ((int)callbackType, function);
            }
        }

    /// <summary>
    /// The kinds of locate callbacks MicroStation takes (mdlLocate_setFunction).
    /// </summary>
    internal enum MDL_LOCATE_Callbacks
        {
        /// <summary>
        /// These numbers are passed to MicroStation unchanged.
        /// </summary>
        MDL_LOCATE_PREGLOBAL = 1,
        MDL_LOCATE_POSTLOCATE = 2,
        MDL_LOCATE_row = 3,
        }
    }
