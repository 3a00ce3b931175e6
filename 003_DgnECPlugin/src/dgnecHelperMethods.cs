/*
 * Static helpers for the DGN EC plugin: overloads that open a plugin repository connection, small
 * list and string lookups, extraction of native cache and model pointers from extended parameters,
 * and native callbacks for selection changes, counting and element dumping. Every connection
 * overload funnels into one full overload, which may add an extensions filter to the extended
 * parameters depending on an environment variable and on the active file. The callbacks take raw
 * pointers. The dump scan callback also recovers managed objects from GCHandle values stored in a
 * context struct, so those handles must still be allocated while the scan runs.
 */
using static Module1;
using Bentley.MicroStation.InteropServices;
using Bentley.Ustn.Element;

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Bentley.ECSystem;
using Bentley.ECSystem.Session;
using Bentley.ECSystem.Repository;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Persistence.Operations;
using Bentley.ECSystem.Operations;
using Bentley.ECPlugin.Common;
using Bentley.DGNECPlugin;
using Bentley.Ustn;
using Bentley.DGNECPlugin.MdlHelpers;
using Bentley.EC.Presentation;
using Bentley.ECSystem.Extensibility;
using ECQuery = Bentley.EC.Persistence.Query.ECQuery;
using WriteModifiers = Bentley.EC.Persistence.WriteModifiers;
using Bentley.Windowing;

namespace Bentley.DGNECPlugin
    {
    public partial class Utils
        {
        internal unsafe static Bentley.ECSystem.Repository.RepositoryConnection                                    OpenConnection                          (Bentley.ECSystem.Session.ECSession session, string location, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool readOnly, PropertyEnablerSearchSupportOptions includePropertyEnablers, ReferenceModelScopeOptions referenceModelScopeOptions, Bentley.Collections.IExtendedParameters extendedParameters)
            {
            var connectionInfo                      = new DgnECConnectionOptions();

            // Enablers are discovered without loading their components, and change notifications
            // are switched off for this connection.
            connectionInfo.DiscoverComponentTypes   = DiscoverComponentTypesOptions.ENABLERS_DO_NOT_LOAD_COMPONENTS;
            connectionInfo.PropertyEnablerSearchSupport = includePropertyEnablers;
            connectionInfo.ReferenceModelScope      = referenceModelScopeOptions;
            connectionInfo.ChangeNotifications      = false;

            // Editing is allowed exactly when readOnly is false.
            connectionInfo.AllowEditing             = (false == readOnly) ? true : false;

            // The filter is enabled only when the variable parses as an integer equal to 1, for
            // example "1". An empty or unset value, "0", "2" or non-numeric text all leave it off.
            var varExtFilt                          = Bentley.Internal.MicroStation.Environment.ExpandVariable("ITEMS_KEYINS_USE_DEFAULT_EXTENSION_FILTER_FOR_IMODELS");
            int varExtFiltInt                       = 0; // False
            // Even a value of 1 has effect only if the file behind the active model reference is a
            // component model file.
            if (false == String.IsNullOrEmpty(varExtFilt) && int.TryParse(varExtFilt, out varExtFiltInt))
                {
                // Variable can be "0" or "1".  If "1", enable the attribute extensions filter.
                if (1 == varExtFiltInt && IsComponentModelFile (dgnCache_getDgnFile (mdlModelRef_getCache (mdlModelRef_getActive ()))))
                    {
                    var extensionsFilter                    = new string[] { "Bentley.DGNECPlugin.ECXAttributesExtension" };

                    // The extended parameter may or may not exist already.
                    if (null == extendedParameters)
                        extendedParameters                  = Bentley.Collections.ExtendedParameters.Create();
                    // When the caller supplied extended parameters, the entry is added to that
                    // same object, so the caller sees it after this call returns.
                    extendedParameters.Add ("ExtensionsFilter", extensionsFilter);
                    }
                }

            // The plugin name selects which repository connection service handles the open; the
            // options object and the possibly augmented extended parameters are passed through.
            return Bentley.ECSystem.Repository.RepositoryConnectionServiceFactory.GetService().Open (session, "Bentley.DGNECPlugin", location, connectionInfo.ConnectionInfoObject, extendedParameters);
            }

        internal static Bentley.ECSystem.Repository.RepositoryConnection            OpenConnection                          (ECSession session, string location,  [MarshalAs (UnmanagedType.U1)] bool readOnly, PropertyEnablerSearchSupportOptions includePropertyEnablers)
            {
            // Uses no reference model scope and no extended parameters.
            return OpenConnection (session, location, readOnly, includePropertyEnablers, ReferenceModelScopeOptions.None);
            }
        internal static Bentley.ECSystem.Repository.RepositoryConnection            OpenConnection                          ([MarshalAs (UnmanagedType.U1)] bool readOnly, ReferenceModelScopeOptions referenceModelScopeOptions)
            {
            // Each call creates a new session, builds the location from two empty strings, and
            // switches property enabler search on.
            ECSession session                       = SessionManager.CreateSession();
            string                  location        = ECRepositoryConnectionHelper.BuildLocation ("", "");
            return OpenConnection (session, location, readOnly, PropertyEnablerSearchSupportOptions.ON, referenceModelScopeOptions);
            }
        internal static Bentley.ECSystem.Repository.RepositoryConnection            OpenConnection                          (ECSession session, string location,  [MarshalAs (UnmanagedType.U1)] bool readOnly, PropertyEnablerSearchSupportOptions includePropertyEnablers, ReferenceModelScopeOptions referenceModelScopeOptions)
            {
            // Passes null extended parameters, which the full overload may replace with a new set
            // if the extensions filter applies.
            return OpenConnection (session, location, readOnly, includePropertyEnablers, referenceModelScopeOptions, null);
            }

        /// <summary>
        /// With fullTextSearch set, an entry must equal stringToFind ignoring case; otherwise it
        /// only has to start with it. For args {"Dump", "DumpAll"}, "dumpa" returns 1 as a prefix
        /// match but -1 as a full match. An empty list, or no match at all, returns -1.
        /// </summary>
        internal static int FirstIndexOf(IList<string> args, string stringToFind, [MarshalAs (UnmanagedType.U1)]bool fullTextSearch)
            {
            for (int i = 0; i < args.Count; ++i)
                {
                if (fullTextSearch)
                    {
                    if (String.Compare(stringToFind, args[i], StringComparison.InvariantCultureIgnoreCase) == 0)
                        return i;
                    continue;
                    }
                if (args[i].StartsWith (stringToFind, StringComparison.InvariantCultureIgnoreCase))
                    return i;
                }
            return -1;
            }
        /// <summary>
        /// A null array yields an empty list rather than null; otherwise elements are copied in
        /// order.
        /// </summary>
        internal static IList<string> GetListOfStrings (string[] values)
            {
            IList<string> result = new List<string>();
            if (null == values)
                return result;

            for (int i = 0; i < values.Length; ++i)
                result.Add (values[i]);

            return result;
            }
        /// <summary>
        /// Succeeds only when the parameters are non-null, contain the cache key, and hold a
        /// non-zero IntPtr. Any other case throws the exception returned by ThrowingPolicy.Apply.
        /// </summary>
        internal unsafe static DgnCache*         GetDgnCachePFromExtendedParameters          (Bentley.Collections.IExtendedParameters extendedParameters)
            {
            IntPtr              dgnCachePasIntPtr = new IntPtr();
            if (null != extendedParameters && extendedParameters.TryGetValueAs<IntPtr> (DgnECPersistence.ConnectionExtendedParameterKey_DgnCacheP_as_IntPtr, out dgnCachePasIntPtr) && IntPtr.Zero != dgnCachePasIntPtr)
                return (DgnCache*) dgnCachePasIntPtr.ToPointer ();
            throw Bentley.Exceptions.ThrowingPolicy.Apply (new Bentley.Exceptions.ProgrammerException ("Location string of '::DgnCacheP_as_IntPtr' requires " + "IExtendedParameters containing entry with key of 'DgnCacheP_as_IntPtr' and value that is an IntPtr holding a DgnCacheP"));
            }
        /// <summary>
        /// Same rules as the cache lookup above, using the model reference key instead.
        /// </summary>
        internal unsafe static DgnModelRef*      GetDgnModelRefPFromExtendedParameters       (Bentley.Collections.IExtendedParameters extendedParameters)
            {
            IntPtr              dgnModelRefPasIntPtr = new IntPtr();
            if (null != extendedParameters && extendedParameters.TryGetValueAs<IntPtr> (DgnECPersistence.ConnectionExtendedParameterKey_DgnModelRefP_as_IntPtr, out dgnModelRefPasIntPtr) && IntPtr.Zero != dgnModelRefPasIntPtr)
                return (DgnModelRef*) dgnModelRefPasIntPtr.ToPointer ();
            throw Bentley.Exceptions.ThrowingPolicy.Apply (new Bentley.Exceptions.ProgrammerException ("Location string of '::DgnModelRefP_as_IntPtr' requires " + "IExtendedParameters containing entry with key of 'DgnModelRefP_as_IntPtr' and value that is an IntPtr holding a DgnModelRefP"));
            }
        /// <summary>
        /// Only the first repository whose Location equals the given string is removed; if none
        /// matches, the list is left unchanged.
        /// </summary>
        internal static void            RemoveIndentifierForLocation                (List<RepositoryIdentifier> knownRepositories, string location)
            {
            RepositoryIdentifier    found = null;
            foreach (RepositoryIdentifier repository in knownRepositories)
                {
                if (repository.Location != location)
                    continue;
                found = repository;
                break;
                }
            // The removal happens after the loop because changing the list while foreach
            // enumerates it would invalidate the enumerator.
            if (null != found)
                knownRepositories.Remove (found);
            }
        /// <summary>
        /// Returns the first 32-bit value stored at the handle's address, widened to IntPtr; a zero
        /// input returns zero without dereferencing.
        /// </summary>
        internal unsafe static IntPtr                       GetIntPtrFromIntPtr                 (IntPtr elementHandleAsIntPtr)
            {
            // I want an IntPtr as output so we can pInvoke with null and not have to define the signature to take in the pointer directly.
            if (IntPtr.Zero == elementHandleAsIntPtr)
                return IntPtr.Zero;
            ElemHandle*     handle              = (ElemHandle*) elementHandleAsIntPtr.ToPointer();
            if (new IntPtr() != (IntPtr) handle)
                return (IntPtr) (*(int*) handle);
            return IntPtr.Zero;
            }
        [return: MarshalAs (UnmanagedType.U1)]
        internal static unsafe bool                         IsConnectionReadOnly                (RepositoryConnection connection)
            {
            var                             dgnRepositoryConnection         = Utils.GetDgnRepositoryConnection (connection);
            // Only a native result of exactly 1 counts as read-only; any other value returns
            // false.
            return (1 == dgnCache_isReadOnly (dgnRepositoryConnection.RootDgnCache) ? true : false);
            }
        [return: MarshalAs (UnmanagedType.U1)]
        internal static bool                       TypeHasDerivedType (System.Type generalType, string childTypeName)
            {
            // Compares full type names exactly. A null result from the extension directory, or no
            // matching name, returns false.
            System.Type[] derivedTypes = ExtensionDirectory.GetImplementationsOf (generalType);
            if (null == derivedTypes)
                return false;
            for (int i = 0; i < derivedTypes.Length; ++i)
                {
                if (derivedTypes[i].FullName == childTypeName)
                    return true;
                }
            return false;
            }
        /// <summary>
        /// CLEAR_ALL and REMOVE report a change with false, while PURGE_CONTENTS and
        /// PURGE_CONTENTS_LEAVE report it with true. Any other action triggers no notification, and
        /// the result is SUCCESS in every case.
        /// </summary>
        internal unsafe static int                         OnChangeSelectionSetCallback          (SelectionSetAction* actionP, uint filePos, DgnModelRef* modelRefP)
            {
            if (SelectionSetAction.CLEAR_ALL == *actionP || SelectionSetAction.REMOVE == *actionP)
                DgnTreeSupplier.GetInstance().GraphicalElementSelectionChanged (false);
            if (SelectionSetAction.PURGE_CONTENTS == *actionP || SelectionSetAction.PURGE_CONTENTS_LEAVE == *actionP)
                DgnTreeSupplier.GetInstance().GraphicalElementSelectionChanged (true);
            return (int) StatusInt.SUCCESS;
            }

        /// <summary>
        /// Acts as a counter: each call increments the int at commandTableEntryP when that pointer
        /// is non-null.
        /// </summary>
        static internal unsafe int                                      Utils_OnRsrcModH            (int fileP, int resourceType, int resourceId, void* commandTableEntryP, int numEntries, FileRscFlags* flags)
            {
            if (commandTableEntryP != null)
                (*(System.Int32*) commandTableEntryP)++;
            return (int) StatusInt.SUCCESS;
            }
        /// <summary>
        /// Passes the second 32-bit slot of the criteria struct, together with the model reference,
        /// to mdlScanCriteria_setModel and returns its status.
        /// </summary>
        static internal unsafe int                                      Utils_OnScanCriteriaRefsAll (CScanCriteria* criteria, DgnModelRef* dgnModelRefP)         { return mdlScanCriteria_setModel (((int*) criteria)[1], dgnModelRefP); }
        /// <summary>
        /// These four handlers ignore their arguments and return 0.
        /// </summary>
        static internal unsafe int                                      OnFonts                     (LevelId* levelIdP, void* o1, int* o2, int* o3, int* o4, bool* o5)                                             { return 0; }
        static internal unsafe int                                      OnOpFonts                   (LevelId* levelId, int pass, void* arg1, int* arg2, int* arg3, int* arg4)                                       { return 0; }
        static internal unsafe int                                      OnPatternDef                (int* patternEntryP, void* arg)                                                                                { return 0; }
        static internal unsafe int                                      OnOpCellDef                 (CellHeaderAnonymous* cellHeaderP, int pass, void* arg1, int* arg2, int* arg3, int* arg4, NamedElementList* l) { return 0; }
        static internal unsafe int                                      DumperScanCallback          (IElementRef* elementRef, DumperScanContext* dumperScanContext, scanCriteria* pScanCriteria)
            {
            const int designFileHeaderType = 9;
            // Records only the first design file header element seen, because later ones are
            // skipped once the static field is set.
            if (null == Dumper.s_designFileHeader && designFileHeaderType == elementRef_getElemType (elementRef))
                Dumper.s_designFileHeader = elementRef;

            // The context holds GCHandle values as IntPtrs; Target turns them back into the
            // managed scan helper and connection.
            var scanHelper = (ECDumperScanHelper) GCHandle.FromIntPtr (dumperScanContext->m_scanHelper).Target;
            var connection = (DgnRepositoryConnection) GCHandle.FromIntPtr (dumperScanContext->m_connection).Target;
            // Without an instance list the element is dumped; with one, its instances and
            // relationships are collected instead. Either way the helper's result is returned to
            // the scan.
            if (null == scanHelper.m_instanceList)
                return ECDumperScanHelper.ProcessElement (connection, elementRef, mdlScanCriteria_getModel (pScanCriteria), dumperScanContext->m_dumpInstances, dumperScanContext->m_elementInfoLevel, dumperScanContext->m_relationshipInfoLevel);
            return ECDumperScanHelper.ProcessElementForCollectingECInstancesAndRelationships (connection, elementRef, mdlScanCriteria_getModel (pScanCriteria), dumperScanContext->m_relationshipInfoLevel);
            }
        /// <summary>
        /// Increments the int pointed to by pCallerArg once per scanned element when it is
        /// non-null, and always returns 0.
        /// </summary>
        static internal unsafe int                                      CountCallbackFunc           (IElementRef* hElement, void* pCallerArg, scanCriteria* pScanCriteria)
            {
            if (null != pCallerArg)
                (*(int*) pCallerArg)++;
            return 0;
            }
        }
    }
