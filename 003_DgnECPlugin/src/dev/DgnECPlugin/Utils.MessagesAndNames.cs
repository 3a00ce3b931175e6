using System;
using System.Globalization;
using Bentley.Collections;
using Bentley.Internal.MicroStation.Interop;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using static Module1;

namespace Bentley.DGNECPlugin
{
    // The members of Utils that its callers use and its other fragments lack.
    public sealed partial class Utils
    {
        internal const Bentley.Windowing.MessageCenterMessageType MessageWarning = Bentley.Windowing.MessageCenterMessageType.Warning;
        internal const Bentley.Windowing.MessageCenterMessageType MessageError = Bentley.Windowing.MessageCenterMessageType.Error;

        /// <summary>
        /// Shows a message (with its details) in the host's message center.
        /// </summary>
        internal static void MessageCenterShow (Bentley.Windowing.MessageCenterMessageType messageType, string message, string detailedMessage)
        {
            // The enum value is passed as its numeric priority.
            mdlOutput_messageCenter ((int)messageType, message, detailedMessage, 0);
        }

        /// <summary>
        /// Shows a message (with its details) in the host's message center, at the priority given as its number
        /// (10 error, 11 warning...).
        /// </summary>
        internal static void MessageCenterShow (int priority, string message, string detailedMessage)
        {
            mdlOutput_messageCenter (priority, message, detailedMessage, 0);
        }

        /// <summary>
        /// The value of a configuration variable, expanded; empty when it is not defined.
        /// </summary>
        internal static string GetConfigVariableValue (string name, int maxDepth)
        {
            // A variable that is not defined gives an empty string, never null.
            return MdlConfigVar.GetExpandedConfigVar (name) ?? string.Empty;
        }

        /// <summary>
        /// Whether the model id names a model (a PEP with no home model carries the invalid id).
        /// </summary>
        static internal bool IsModelIdDefined (int modelID)
        {
            return (modelID != InvalidModelId);
        }

        /// <summary>
        /// The full name of the file of the model.
        /// </summary>
        internal static unsafe string GetFileName (DgnModelRef* modelRef)
        {
            // The buffer holds 1024 chars. A nonzero status gives an empty string. new
            // string(char*) reads to the first null char, so the native call must terminate it.
            char* buffer = stackalloc char[1024];
            if (0 != mdlModelRef_getFileName (modelRef, buffer, 1024))
                return string.Empty;
            return new string (buffer);
        }

        /// <summary>
        /// The name of the model.
        /// </summary>
        internal static unsafe string GetModelName (DgnModelRef* modelRef)
        {
            // No size is passed, so the model name must fit in 512 chars including its terminator.
            char* buffer = stackalloc char[512];
            if (0 != mdlModelRef_getModelName (modelRef, buffer))
                return string.Empty;
            return new string (buffer);
        }

        /// <summary>
        /// The label of a connection on a model: its file's name and the model's name.
        /// </summary>
        internal static unsafe string GetModelDisplayLabel (DgnModelRef* modelRef)
        {
            // For example, a file ending in plan.dgn with model Default gives "plan.dgn, Default".
            return System.IO.Path.GetFileName (GetFileName (modelRef)) + ", " + GetModelName (modelRef);
        }

        /// <summary>
        /// The ECInstanceId of an element (and local key): the prefix, the element's path with its home model, and the local key.
        /// </summary>
        internal static unsafe string CreatePEPString (DgnRepositoryConnection dgnConnection, DgnModelRef* elementModelRef, IElementRef* elRef, string localKey)
        {
            // The model id is written in decimal and the element id in hex. For example, model 3
            // and element 0x1A2F give the prefix followed by "m3-1A2F".
            string pepString = DgnECPersistence.InstanceIdPrefix + "m" + mdlModelRef_getModelID (elementModelRef).ToString (CultureInfo.InvariantCulture) + "-" + elementRef_getElemID (elRef).ToString ("X", CultureInfo.InvariantCulture);
            // A null or empty local key adds no separator.
            if (string.IsNullOrEmpty (localKey))
                return pepString;
            return pepString + DgnECPersistence.LocalKeySeparator + localKey;
        }

        internal static unsafe string CreatePEPString (DgnRepositoryConnection dgnConnection, DgnModelRef* elementModelRef, IElementRef* elRef, int xAttributeId)
        {
            // The id is cast to uint, so a negative id wraps to a large value.
            return CreatePEPString (dgnConnection, elementModelRef, elRef, ECXAttributesManager.BuildLocalKey ((uint)xAttributeId));
        }

        /// <summary>
        /// Reads the element path written by CreatePEPString (the element id, in hex) into path.
        /// </summary>
        internal static unsafe void PEPFromString (string pepString, PersistentElementPath* path)
        {
            // The whole string is parsed as hex digits. Anything else throws FormatException, and
            // a value above 64 bits throws OverflowException.
            mdlPersistentElementPath_fromElementId (path, ulong.Parse (pepString, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The element and model an ECInstanceId names, with its local key; false when it names none.
        /// </summary>
        internal static unsafe bool TryGetElementInfo (DgnRepositoryConnection dgnConnection, DgnModelRef* thisElementModel, string instanceId, out DgnModelRef* modelRef, out IElementRef* elementRef, out string localKey, bool onUndoRedo)
        {
            modelRef = null;
            elementRef = null;
            localKey = null;
            // Non-persistent ids return false with all outputs null.
            if (!IsPersistentId (instanceId))
                return false;

            // The local key is read from the full id before the path part is cut out.
            localKey = GetLocalKey (instanceId);
            string pepString = instanceId.Substring (DgnECPersistence.InstanceIdPrefix.Length);
            // Cuts off the local key. For example, "m3-1A2F", a separator and a key leave
            // "m3-1A2F" to parse.
            int separator = pepString.IndexOf (DgnECPersistence.LocalKeySeparator, StringComparison.Ordinal);
            if (separator >= 0)
                pepString = pepString.Substring (0, separator);

            PersistentElementPath path;
            int homeModelID;
            PEPFromStringWithHomeModelID (pepString, &path, &homeModelID);
            GetElementInfoFromPEP (dgnConnection, &path, thisElementModel, dgnCache_getDgnFile (dgnConnection.RootDgnCache), homeModelID, out modelRef, out elementRef, onUndoRedo);
            // Success depends only on an element being found; modelRef is set along with it.
            return null != elementRef;
        }

        /// <summary>
        /// Resolves an element path from its home model (the given model, else the model of that id, else the connection's root model).
        /// </summary>
        static unsafe void GetElementInfoFromPEP (DgnRepositoryConnection dgnConnection, PersistentElementPath* path, DgnModelRef* thisElementModel, DgnFile* homeFile, int homeModelID, out DgnModelRef* elementModel, out IElementRef* elementRef, bool onUndoRedo)
        {
            DgnModelRef* homeModel = thisElementModel;
            // The home model is chosen in this order: the given model, then the model of the id if
            // one is defined, then the root model.
            if (null == homeModel)
                homeModel = IsHomeModelIDDefined (homeModelID) ? GetDgnModelRefForModelID (dgnConnection, homeFile, homeModelID) : dgnConnection.RootModel;

            elementRef = pep_eval (path, mdlModelRef_getCache (homeModel));
            // A deleted element counts as not found, except during undo/redo.
            if (null != elementRef && !onUndoRedo && 0 != elementRef_isElementDeleted (elementRef))
                elementRef = null;
            // The model is null whenever the element is null.
            elementModel = (null == elementRef) ? null : homeModel;
        }

        /// <summary>
        /// The element an ECInstanceId names; false when it names none.
        /// </summary>
        internal static unsafe bool TryGetElementRef (DgnRepositoryConnection dgnConnection, string instanceId, out IElementRef* elementRef)
        {
            DgnModelRef* modelRef;
            string localKey;
            return TryGetElementInfo (dgnConnection, instanceId, out modelRef, out elementRef, out localKey);
        }

        /// <summary>
        /// Whether the connection's EC data may be exported: the file's rights allow it.
        /// </summary>
        internal static unsafe bool IsExportAllowed (DgnRepositoryConnection dgnConnection)
        {
            // Zero means the rights check passed for the export right.
            return 0 == mdlModelRef_checkAllRights (dgnConnection.RootModel, DGNFILE_RIGHT_Export, 0);
        }

        /// <summary>
        /// Whether the model is the connection's root model or one of its references.
        /// </summary>
        internal static unsafe bool IsModelHandeledByGivenConnection (DgnRepositoryConnection dgnConnection, DgnModelRef* modelRef)
        {
            // This is pointer equality with the root model, else membership among the root's
            // children.
            return dgnConnection.RootModel == modelRef || IsModelAChildOfRootModel (dgnConnection, modelRef);
        }

        /// <summary>
        /// Whether the file is a component model file (its non-model cache holds the component dictionary).
        /// </summary>
        internal static unsafe bool IsComponentModelFile (DgnFile* dgnFile)
        {
            return 0 != dgnFile_isComponentModelFile (dgnFile);
        }

        const uint DGNFILE_RIGHT_Export = 0x4;
    }
}
