/*
 * Static helpers that connect ECInstanceIds to DGN elements, models and caches. Persistent
 * instance ids are built from an element and model through CreatePEPString, and parsed back
 * through TryGetElementInfo, PEPFromString and the local-key helpers. Relationship ids are
 * four-part strings joined and split with DgnECPersistence.InstanceIdSeparatorInRelationshipId.
 * Further members locate models and caches by walking reference and parent chains, select
 * registered PersistenceStrategy objects, filter duplicate plugin extensions by assembly version,
 * and attach a DgnRepositoryConnection to a RepositoryConnection's extended data. A single static
 * logger, s_log, is shared by the Log property and the ambiguity warning.
 */
using static Module1;
using System;
using System.Collections.Generic;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECSystem.Repository;
using Bentley.EC.Persistence.Query;
using Bentley.Exceptions;
using Bentley.Logging;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
{
    public sealed partial class Utils
    {
        /// <summary>
        /// Sentinel that PEPFromStringWithHomeModelID writes before parsing; it stays in place when
        /// the string carries no model id, and IsHomeModelIDDefault tests for it.
        /// </summary>
        private const int InvalidModelId = -2;
        /// <summary>
        /// Model id that GetCacheByModelId maps to the file's non-model cache rather than a model
        /// cache.
        /// </summary>
        private const int NonModelId = -1;

        /// <summary>
        /// Private constructor, so the members in this part of the class are used only through the
        /// type.
        /// </summary>
        private Utils() { }

        /// <summary>
        /// Climbs mdlRefFile_getParent links until one returns null, so the result is the topmost
        /// reference in the attachment chain; a null input returns null.
        /// </summary>
        private static unsafe referenceFile* GetRootReference(referenceFile* @ref)
        {
            if (@ref == null)
                return null;

            while (true)
            {
                // Each step moves one level up; the loop ends at the first reference with no
                // parent.
                referenceFile* parentRef = mdlRefFile_getParent(@ref);
                if (parentRef == null)
                    break;

                @ref = parentRef;
            }

            return @ref;
        }

        /// <summary>
        /// Resolves the file that owns thisElementModel, then delegates to the fuller overload,
        /// keeping thisElementModel as the context model; a null model is rejected before any
        /// native call.
        /// </summary>
        static unsafe public void GetElementInfoFromPEP(DgnRepositoryConnection dgnConnection, PersistentElementPath* path, DgnModelRef* thisElementModel, int homeModelID, out DgnModelRef* elementModel, out IElementRef* elementRef)
        {
            if (null == thisElementModel)
                throw ThrowingPolicy.Apply(new System.ArgumentNullException("thisElementModel"));
            DgnFile* homeFile = dgnCache_getDgnFile(mdlModelRef_getCache(thisElementModel));

            Utils.GetElementInfoFromPEP(dgnConnection, path, thisElementModel, homeFile, homeModelID, out elementModel, out elementRef, false);
        }

        /// <summary>
        /// Same resolution when only the home file is known: a null context model is passed,
        /// together with the same false flag as the model-based overload.
        /// </summary>
        static unsafe public void GetElementInfoFromPEP(DgnRepositoryConnection dgnConnection, PersistentElementPath* path, DgnFile* homeFile, int homeModelID, out DgnModelRef* elementModel, out IElementRef* elementRef)
        {
            Utils.GetElementInfoFromPEP(dgnConnection, path, null, homeFile, homeModelID, out elementModel, out elementRef, false);
        }

        /// <summary>
        /// Delegates with no extra context and false in the last position, which TryGetElementKey
        /// fills with its onUndoredo argument.
        /// </summary>
        static unsafe public bool TryGetElementInfo(DgnRepositoryConnection dgnConnection, string instanceId, out DgnModelRef* modelRef, out IElementRef* elementRef, out string localKey)
        {
            return Utils.TryGetElementInfo(dgnConnection, null, instanceId, out modelRef, out elementRef, out localKey, false);
        }

        /// <summary>
        /// Returns the cache of the root model at the top of the reference chain when modelRef
        /// belongs to a reference attachment; otherwise returns modelRef's own cache.
        /// </summary>
        internal static unsafe DgnCache* GetRootCache(DgnModelRef* modelRef)
        {
            if (null == modelRef)
                return null;

            referenceFile* root;
            referenceFile* fileInfo = mdlRefFile_getInfo(modelRef);
            // Root lookup runs only when reference-file info exists; a model with no such info
            // falls through to its own cache.
            if (null != fileInfo && null != (root = GetRootReference(fileInfo)))
            {
                DgnModelRef* rootModel;
                rootModel = mdlRefFile_getModelRef(root);
                // A root reference with no model ref gives null rather than falling back to
                // modelRef's cache.
                if (null == rootModel)
                    return null;
                return mdlModelRef_getCache(rootModel);
            }
            return mdlModelRef_getCache(modelRef);
        }

        internal static ILogger Log
        {
            get { return s_log; }
        }

        /// <summary>
        /// Resolves the PEP to an element first and builds the id from that element and localKey; a
        /// PEP that resolves to no element gives null instead of an id.
        /// </summary>
        internal static unsafe string CreateInstanceIdFromPEP(DgnRepositoryConnection dgnConnection, PersistentElementPath* path, DgnFile* homeFile, int homeModelID, string localKey)
        {
            IElementRef* elementRef;
            DgnModelRef* elementModel;
            GetElementInfoFromPEP(dgnConnection, path, homeFile, homeModelID, out elementModel, out elementRef);
            if (null == elementRef)
                return null;
            return CreatePEPString(dgnConnection, elementModel, elementRef, localKey);
        }

        /// <summary>
        /// Builds an id whose local key is the XAttribute id; zero is rejected, and the uint is
        /// cast to int for the integer-key overload of CreatePEPString.
        /// </summary>
        internal static unsafe string CreateInstanceIdFromECXAttrId(DgnRepositoryConnection dgnConnection, IElementRef* elRef, DgnModelRef* elementModelRef, uint attrId)
        {
            if (0 == attrId)
                throw ThrowingPolicy.Apply(new System.ArgumentNullException("attrId"));

            return CreatePEPString(dgnConnection, elementModelRef, elRef, (int)attrId);
        }

        /// <summary>
        /// Accepts either a bare PEP string or one with a model-id chunk before a single '-'.
        /// Example: "X7-&lt;pep&gt;" splits into two chunks, the first character of "X7" is
        /// dropped, 7 is written to modelID, and "&lt;pep&gt;" is parsed. A string with no dash
        /// parses whole and leaves modelID at InvalidModelId. Any other chunk count touches neither
        /// path nor the sentinel.
        /// </summary>
        internal static unsafe void PEPFromStringWithHomeModelID(string pepString, PersistentElementPath* path, int* modelID)
        {
            string[] pathChunks = pepString.Split(new char[] { '-' });

            *modelID = InvalidModelId;

            // uint.Parse throws on non-numeric text, so a malformed model chunk raises a
            // FormatException instead of returning the sentinel.
            switch (pathChunks.Length)
            {
                case 1:
                    {
                        PEPFromString(pepString, path);
                        break;
                    }

                case 2:
                    {
                        // has ModelID
                        *modelID = (int)uint.Parse(pathChunks[0].Substring(1), System.Globalization.CultureInfo.InvariantCulture);
                        PEPFromString(pathChunks[1], path);
                        break;
                    }
            }
        }


        /// <summary>
        /// Gets a new element handle for the element with the specified ECInstanceId.
        /// </summary>
        /// <param name="connection">The repository connection containing the element's ECInstance.</param>
        /// <param name="instanceId">The ECInstanceId of the element.</param>
        /// <returns>The element handle.</returns>
        internal static unsafe IntPtr TryGetElementHandle_as_IntPtr(DgnRepositoryConnection connection, string instanceId)
        {
            // Non-persistent ids return IntPtr.Zero before any lookup.
            if (!IsPersistentId(instanceId))
                return IntPtr.Zero;

            DgnModelRef* modelRef = null;
            IElementRef* elementRef = null;
            string localKey;
            if (!TryGetElementInfo(connection, instanceId, out modelRef, out elementRef, out localKey))
                return IntPtr.Zero;

            // Both the element and its model must have been resolved; otherwise no handle is
            // allocated.
            if (null != elementRef && null != modelRef)
            {
                // Allocates 24 bytes on the native heap and builds the ElemHandle in place; the
                // caller owns the returned pointer.
                ElemHandle* elemHandle = (ElemHandle*)HeapWrapper.New(24u);

                try
                {
                    if (null != elemHandle)
                    {
                        elemHandle_constructor(elemHandle, elementRef, modelRef);
                        return new IntPtr(elemHandle);
                    }
                    else
                        return IntPtr.Zero;
                }
                catch (Exception)
                {
                    // If construction throws, the block is released before the exception is
                    // rethrown, so a failed call leaves no allocation behind.
                    HeapWrapper.Delete(elemHandle);
                    throw;
                }
            }

            return IntPtr.Zero;
        }


        /// <summary>
        /// This function returns a partial PEP id
        /// </summary>
        /// <param name="elementRef"></param>
        /// <param name="elementModelRef"></param>
        /// <param name="dgnConnection"></param>
        /// <returns></returns>
        internal static unsafe string CreatePartialInstanceId(DgnRepositoryConnection dgnConnection, DgnModelRef* elementModelRef, IElementRef* elRef)
        {
            // An empty local key makes CreatePEPString produce the element-only part of the id.
            return CreatePEPString(dgnConnection, elementModelRef, elRef, string.Empty);
        }

        /// <summary>
        /// This function returns a partial PEP id
        /// </summary>
        /// <param name="elementDgnModelRefP_as_IntPtr"></param>
        /// <param name="elementID"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        internal static unsafe string CreatePartialInstanceId(RepositoryConnection connection, IntPtr elementDgnModelRefP_as_IntPtr, ulong elementID)
        {
            // Resolves the element by id in the cache of the given model; the same pointer is then
            // used as the element's model.
            IElementRef* elementRef = dgnCache_getElemByID(mdlModelRef_getCache((DgnModelRef*)elementDgnModelRefP_as_IntPtr.ToPointer()), elementID, null, false);
            DgnModelRef* elementModelRef = (DgnModelRef*)elementDgnModelRefP_as_IntPtr.ToPointer();

            return CreatePartialInstanceId(GetDgnRepositoryConnection(connection), elementModelRef, elementRef);
        }

        /// <summary>
        /// Creates the ECInstanceId of the element with the specified local key.
        /// </summary>
        /// <param name="elRef"></param>
        /// <param name="elementModelRef"></param>
        /// <param name="dgnConnection"></param>
        /// <param name="localKey"></param>
        /// <returns></returns>
        public static unsafe string CreateInstanceId(DgnRepositoryConnection dgnConnection, DgnModelRef* elementModelRef, IElementRef* elRef, string localKey)
        {
            // Public entry that passes its arguments directly to CreatePEPString.
            return CreatePEPString(dgnConnection, elementModelRef, elRef, localKey);
        }

        /// <summary>
        /// Creates the ECInstanceId of the element with the specified id and local key.
        /// </summary>
        /// <param name="elementModelRef_as_IntPtr"></param>
        /// <param name="elementID"></param>
        /// <param name="connection"></param>
        /// <param name="localKey"></param>
        /// <returns></returns>
        internal static unsafe string CreateInstanceId(RepositoryConnection connection, IntPtr elementModelRef_as_IntPtr, ulong elementID, string localKey)
        {
            // Same lookup as the IntPtr overload of CreatePartialInstanceId, but keeps the
            // caller's local key, and converts the generic connection through its extended data.
            IElementRef* elementRef = dgnCache_getElemByID(mdlModelRef_getCache((DgnModelRef*)elementModelRef_as_IntPtr.ToPointer()), elementID, null, false);
            DgnModelRef* elementModelRef = (DgnModelRef*)elementModelRef_as_IntPtr.ToPointer();

            return CreatePEPString(GetDgnRepositoryConnection(connection), elementModelRef, elementRef, localKey);
        }

        /// <summary>
        /// This function returns if the home modelID is the default (invalid) one
        /// </summary>
        /// <param name="modelID"></param>
        /// <returns></returns>
        static internal bool IsHomeModelIDDefault(int modelID)
        {
            // True only for the -2 sentinel, meaning no model chunk was parsed from the PEP
            // string.
            return (modelID == InvalidModelId);
        }

        /// <summary>
        /// This function returns if the home modelID was defined in PEP or not
        /// </summary>
        /// <param name="modelID"></param>
        /// <returns></returns>
        static internal bool IsHomeModelIDDefined(int modelID)
        {
            // Forwards to IsModelIdDefined.
            return IsModelIdDefined(modelID);
        }

        /// <summary>
        /// Returns ECInstanceId of relationship
        /// </summary>
        /// <param name="relationshipInstance">Relationship ECInstance</param>
        /// <returns></returns>
        internal static string GetInstanceIdForRelationshipInstance(IECRelationshipInstance relationshipInstance)
        {
            // The cast to object makes this a reference null check rather than a call to any
            // overloaded == operator.
            if (null == (object)relationshipInstance)
                throw ThrowingPolicy.Apply(new ArgumentNullException("relationshipInstance"));

            // Source and target of the instance map directly to the forward order, and the class
            // definition is cast to IECRelationshipClass.
            return Utils.GetInstanceIdForRelationshipInstance(relationshipInstance.Source.InstanceId, relationshipInstance.Target.InstanceId, relationshipInstance.ClassDefinition as IECRelationshipClass, RelatedInstanceDirection.Forward);
        }

        /// <summary>
        /// Returns ECInstanceId of relationship
        /// </summary>
        /// <param name="thisInstanceId">ECInstanceID of the source element</param>
        /// <param name="relatedInstanceId">ECInstanceID of the target element</param>
        /// <param name="relationshipClass">Relationship ECClass</param>
        /// <param name="direction"></param>
        /// <param name="ignoreInvalidInstanceIds"></param>
        /// <returns></returns>
        internal static string GetInstanceIdForRelationshipInstance(string thisInstanceId, string relatedInstanceId, IECRelationshipClass relationshipClass, RelatedInstanceDirection direction, bool ignoreInvalidInstanceIds)
        {
            // With validation on, both ids must carry the persistent prefix and a local key, or
            // ArgumentNullException is thrown. Passing true allows ids that are not yet
            // persistent.
            if (!ignoreInvalidInstanceIds)
            {
                if (!Utils.IsFullyQualifiedInstanceId(thisInstanceId))
                    throw ThrowingPolicy.Apply(new ArgumentNullException("thisInstanceId"));
                if (!Utils.IsFullyQualifiedInstanceId(relatedInstanceId))
                    throw ThrowingPolicy.Apply(new ArgumentNullException("relatedInstanceId"));
            }

            string relationshipId;

            // Forward keeps thisInstanceId first; the other direction swaps the two so that the
            // source id always leads and the target id always comes second. Example, with S as the
            // separator: "a", "b", schema "Sch.01.00", class "Rel" forward gives
            // "aSbSSch.01.00SRel", and the other direction gives "bSaSSch.01.00SRel".
            if (direction == RelatedInstanceDirection.Forward)
            {
                relationshipId = thisInstanceId + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 relatedInstanceId + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 relationshipClass.Schema.FullName + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 relationshipClass.Name;
            }
            else
            {
                relationshipId = relatedInstanceId + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 thisInstanceId + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 relationshipClass.Schema.FullName + DgnECPersistence.InstanceIdSeparatorInRelationshipId +
                                 relationshipClass.Name; 
            }

            return relationshipId;
        }

        /// <summary>
        /// Convenience overload with validation turned on.
        /// </summary>
        internal static string GetInstanceIdForRelationshipInstance(string thisInstanceId, string relatedInstanceId, IECRelationshipClass relationshipClass, RelatedInstanceDirection direction)
        {
            return GetInstanceIdForRelationshipInstance(thisInstanceId, relatedInstanceId, relationshipClass, direction, false);
        }

        /// <summary>
        /// Parses the id and discards the schema and class names.
        /// </summary>
        internal static bool TryParseRelationshipInstanceId(string relationshipInstanceId, out string sourceInstanceId, out string targetInstanceId)
        {
            string schemaName = default(string);
            string relationshipClassName = default(string);

            schemaName = String.Empty;
            relationshipClassName = String.Empty;

            return TryParseRelationshipInstanceId(relationshipInstanceId, out sourceInstanceId, out targetInstanceId, out schemaName, out relationshipClassName);
        }

        internal static bool TryParseRelationshipInstanceId(string relationshipInstanceId, out string sourceInstanceId, out string targetInstanceId, out string schemaName, out string relationshipClassName)
        {
            // All outputs start null, so a false result leaves every out value null.
            sourceInstanceId = null;
            targetInstanceId = null;
            schemaName = null;
            relationshipClassName = null;

            if (string.IsNullOrEmpty(relationshipInstanceId))
                return false;

            // Split keeps empty entries, so empty segments still count toward the four required
            // parts; any id or name that itself contains the separator yields more parts, and
            // parsing fails.
            string[] parts = relationshipInstanceId.Split(new string[] { DgnECPersistence.InstanceIdSeparatorInRelationshipId }, StringSplitOptions.None);
            if (parts.Length != 4)
                return false;

            sourceInstanceId = parts[0];
            targetInstanceId = parts[1];
            schemaName = parts[2];
            relationshipClassName = parts[3];

            return true;
        }

        /// <summary>
        /// Always posts the warning to the message center; the longer log entry with the suggested
        /// key-ins is written only when warning severity is enabled.
        /// </summary>
        internal static void ReportAboutAmbiguousXAttributes()
        {
            MessageCenterShow(MessageWarning, Resources.GetLocalizedString(LocalizedStrings.AmbiguousItemsFoundMessage), Resources.GetLocalizedString(LocalizedStrings.AmbiguousItemsFoundMessageDetails));

            if (s_log.isSeverityEnabled(SEVERITY.LOG_WARNING))
            {
                string descriptionMessage = "Multiple items found with the same ID! It may lead in to unexpected results.";
                string usageMessage = "To solve this issue use these key-ins:\n mdl load Bentley.DgnECPlugin.AmbiguitySolver.dll \n Items SolveAmbigousItems";
                Utils.s_log.warning("ReportAboutAmbiguousXAttributes: " + descriptionMessage + " " + usageMessage);
            }
        }

        /// <summary>
        /// Derives unit-customization schema names from the connection's local schemas and loads
        /// each matching schema into the units framework one at a time.
        /// </summary>
        internal static void RegisterUnitCustomizations(DgnRepositoryConnection connection)
        {
            var customizationSchemaNames = Bentley.ECObjects.Units.UnitInitialization.CreateListOfUnitCustomizationSchemaNames(new List<string>(connection.GetLocalSchemaNames()).ToArray());
            foreach (var name in customizationSchemaNames)
            {
                var schemas = new IECSchema[] { connection.GetSchema(name) };
                Bentley.ECObjects.Units.UnitInitialization.LoadUnitsFrameworkCustomizations(schemas);
            }
        }

        /// <summary>
        /// Checks if the given string is a valid and finalized relationship ECInstanceId.
        /// </summary>
        static public bool IsRelationshipIdValid(string relationshipInstanceId)
        {
            // Valid only when the id splits into four parts, both instance ids carry the
            // persistent prefix, and neither the schema name nor the class name is empty.
            string sourceInstanceId, targetInstanceId, schemaName, relationshipClassName = null;

            if (string.IsNullOrEmpty(relationshipInstanceId))
                return false;

            sourceInstanceId = String.Empty;
            targetInstanceId = String.Empty;
            schemaName = String.Empty;
            relationshipClassName = String.Empty;

            // if it can't be parsed then it's no valid relationship ECInstanceId
            if (!TryParseRelationshipInstanceId(relationshipInstanceId, out sourceInstanceId, out targetInstanceId, out schemaName, out relationshipClassName))
                return false;

            // if source or target is not persistent then it means that the identifier is not finalized yet
            if (Utils.IsPersistentId(sourceInstanceId) && Utils.IsPersistentId(targetInstanceId))
            {
                // if schema name or class name are empty it's not a valid relationship ECInstanceId
                if (!string.IsNullOrEmpty(schemaName) && !string.IsNullOrEmpty(relationshipClassName))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the modelRef of the model held by the given cache
        /// </summary>
        /// <param name="dgnConnection"></param>
        /// <param name="targetCache"></param>
        /// <returns></returns>
        static public unsafe DgnModelRef* GetDgnModelRefFromDgnFileInfo(DgnRepositoryConnection dgnConnection, DgnCache *targetCache)
        {
            // Checks the per-file MSDgnFileInfo cache of model refs first, using the cache's model
            // id.
            DgnModelRef* modelRef;
            DgnFile* targetFile = dgnCache_getDgnFile(targetCache);
            MSDgnFileInfo fileInfo = MSDgnFileInfo.GetOrCreate((MSDgnFile*)targetFile);
            Int32 modelId = dgnCache_getModelID(targetCache);
            modelRef = fileInfo.GetModelRefFromCache((MSDgnFile*)targetFile, modelId);

            // If still null, search for it
            if (null == modelRef)
            {
                // On a cache miss, resolves the model ref through the connection by model id.
                modelRef = GetDgnModelRefForModelID(dgnConnection, targetFile, modelId);
            }

            return modelRef;
        }

        /// <summary>
        /// Appends local key to an ECInstanceId
        /// </summary>
        /// <param name="instanceId"></param>
        /// <param name="localKey"></param>
        /// <returns></returns>
        public static string AppendLocalKey(string instanceId, string localKey)
        {
            // A separator that occurs beyond the prefix plus one character marks an id that
            // already carries a local key. That id is cut just before the character preceding its
            // last ':', and the separator and new key are appended. Otherwise the separator and
            // key are appended to the whole id.
            string instanceIdPrefix = DgnECPersistence.InstanceIdPrefix;
            if (instanceId.LastIndexOf(DgnECPersistence.LocalKeySeparator, StringComparison.OrdinalIgnoreCase) > (instanceIdPrefix.Length + 1))
            {
                return (instanceId.Substring(0, instanceId.LastIndexOf(':') - 1) + DgnECPersistence.LocalKeySeparator + localKey);
            }
            else
                return instanceId + DgnECPersistence.LocalKeySeparator + localKey;
        }

        /// <summary>
        /// Checks if the ECInstanceId is a persistent id from DgnECPlugin
        /// </summary>
        /// <param name="instanceId">ECInstanceId</param>
        /// <returns>True if it is a persistent id</returns>
        static public bool IsPersistentId(string instanceId)
        {
            // Null and empty ids are false; the prefix match ignores case.
            return (!string.IsNullOrEmpty(instanceId) && instanceId.StartsWith(DgnECPersistence.InstanceIdPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Checks if the ECInstanceId is a fully qualified persistent id, which starts with the persistent id prefix
        /// and has a local key after it.
        /// </summary>
        /// <param name="instanceId">ECInstanceId</param>
        /// <returns>True if it is a fully qualified persistent id</returns>
        static public bool IsFullyQualifiedInstanceId(string instanceId)
        {
            // The separator search starts after the prefix, so separator text inside the prefix
            // does not count. A null id throws, because StartsWith is called on it.
            return (instanceId.StartsWith(DgnECPersistence.InstanceIdPrefix, StringComparison.OrdinalIgnoreCase) &&
                    instanceId.IndexOf(DgnECPersistence.LocalKeySeparator, DgnECPersistence.InstanceIdPrefix.Length, StringComparison.OrdinalIgnoreCase) != -1);
        }

        /// <summary>
        /// Cache of the current active model.
        /// </summary>
        static public unsafe DgnCache* GetDgnCachePForActiveModel()
        {
            return mdlModelRef_getCache(mdlModelRef_getActive());
        }

        /// <summary>
        /// True only when the native read-only query returns exactly 1.
        /// </summary>
        static public unsafe bool ActiveModelIsReadOnly
        {
            get { return (1 == mdlModelRef_isReadOnly(mdlModelRef_getActive())); }
        }

        /// <summary>
        /// Same cache as GetDgnCachePForActiveModel, wrapped as an IntPtr for callers that cannot
        /// use pointers.
        /// </summary>
        static public unsafe IntPtr GetDgnCachePForActiveModelIntPtr()
        {
            DgnCache* dgnCache = mdlModelRef_getCache(mdlModelRef_getActive());
            return new System.IntPtr(dgnCache);
        }

        /// <summary>
        /// Walks ancestors starting from modelRef's parent, so modelRef itself is never compared;
        /// the result is true at the first ancestor equal to the connection's root model.
        /// </summary>
        static public unsafe bool IsModelAChildOfRootModel(DgnRepositoryConnection dgnConnection, DgnModelRef* modelRef)
        {
            DgnModelRef* parent = mdlModelRef_getParent(modelRef);
            if (null != parent)
            {
                do
                {
                    if (dgnConnection.RootModel == parent)
                        return true;

                    parent = mdlModelRef_getParent(parent);

                } while (null != parent);
            }
            return false;
        }

        /// <summary>
        /// Throws for non-persistent ids. When no separator follows the prefix, the key is empty;
        /// otherwise it is the text that starts two characters after the separator's start.
        /// </summary>
        public static string GetLocalKey(string instanceId)
        {
            if (!IsPersistentId(instanceId))
            {
                throw ThrowingPolicy.Apply(new DgnECPersistenceProviderException("Not a persistent Id:" + instanceId));
            }

            int indexOfColon = instanceId.IndexOf(DgnECPersistence.LocalKeySeparator, DgnECPersistence.InstanceIdPrefix.Length, StringComparison.OrdinalIgnoreCase);
            string localKey;
            if (indexOfColon == -1)
            {
                localKey = "";
            }
            else
            {
                localKey = instanceId.Substring(indexOfColon + 2);
            }
            return localKey;
        }

        /// <summary>
        /// Gets the DLL's DgnRepositoryConnection from the given RepositoryConnection's ExtendedData
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static DgnRepositoryConnection GetDgnRepositoryConnection(RepositoryConnection connection)
        {
            // Reads back the connection that SetDgnRepositoryConnection stored under the
            // DgnRepositoryConnectionAccessor key.
            return Bentley.Collections.NamedValueAccessor<DgnRepositoryConnectionAccessor, DgnRepositoryConnection>.GetFrom(connection.ExtendedData);
        }

        /// <summary>
        /// Gets the list of registered DgnECPluginExtension implementations.
        /// </summary>
        /// <returns>An IList of DgnECPluginExtensions</returns>
        public static IList<DgnECPluginExtension> GetRegisteredExtensions(bool excludeRedundant)
        {
            // Extensions with the same type FullName may come from several assemblies. When
            // excludeRedundant is set, the higher assembly version is kept, and on equal versions
            // the earlier entry is kept. Example: [A v1, B, A v2] marks A v1 when i is 0, and the
            // result is [B, A v2].
            DgnECPluginExtension[] allExtensions = (DgnECPluginExtension[])Bentley.ECSystem.Extensibility.ExtensionDirectory.GetPrivateImplementationsOf(typeof(DgnECPluginExtension));

            IList<DgnECPluginExtension> redundantExtensions = new List<DgnECPluginExtension>();
            if (excludeRedundant)
            {
                // The outer loop stops one short of the end, because each item is compared only
                // with the ones after it.
                for (int i = 0; i < allExtensions.Length - 1; ++i)
                {
                    DgnECPluginExtension extensionl = allExtensions[i];
                    // An item already marked redundant is not used to mark others.
                    if (redundantExtensions.Contains(extensionl))
                        continue;

                    Type typel = extensionl.GetType();
                    for (int j = i + 1; j < allExtensions.Length; ++j)
                    {
                        DgnECPluginExtension extensionr = allExtensions[j];
                        Type typer = extensionr.GetType();
                        if (typel.FullName == typer.FullName)
                        {
                            // Have more than one.  Take the v2 version over v1.
                            if (typel.Assembly.GetName().Version >= typer.Assembly.GetName().Version)
                                redundantExtensions.Add(extensionr);
                            else
                            {
                                redundantExtensions.Add(extensionl);
                                // Once the left item is marked, the scan moves on to the next left
                                // item instead of comparing this one further.
                                break; // For this pair, don't add both or we'll step on pointers
                            }
                        }
                    }
                }
            }

            // Get only the ones not registered more than once.
            IList<DgnECPluginExtension> returnList = new List<DgnECPluginExtension>();
            // Keeps the original order of all unmarked extensions; with excludeRedundant false,
            // every extension is returned.
            for (int i = 0; i < allExtensions.Length; ++i)
            {
                DgnECPluginExtension extension = allExtensions[i];
                if (!redundantExtensions.Contains(extension))
                    returnList.Add(extension);
            }
            return returnList;
        }

        #region ReindexingResetting
        /// <summary>
        /// Rejects IntPtr.Zero before converting to a native cache pointer for the indexer.
        /// </summary>
        public static unsafe void ResetIndexForDgnCache(IntPtr dgnCache)
        {
            if (IntPtr.Zero == dgnCache)
            {
                throw ThrowingPolicy.Apply(new System.ArgumentNullException("dgnCache"));
            }

            DgnECRepositoryIndexer.ResetIndexForDgnCache((DgnCache*)dgnCache.ToPointer());
        }
        /// <summary>
        /// Delegates a full index reset to DgnECRepositoryIndexer.
        /// </summary>
        public static void ResetIndex()
        {
            DgnECRepositoryIndexer.ResetIndex();
        }
        /// <summary>
        /// Delegates parsing to ECXAttributesManager.
        /// </summary>
        public static uint ParseLocalKey(string localKey)
        {
            return ECXAttributesManager.ParseLocalKey(localKey);
        }
        /// <summary>
        /// A null file returns null; NonModelId selects the non-model cache, and any other id is
        /// passed, together with 0, to the model-cache lookup.
        /// </summary>
        internal static unsafe DgnCache* GetCacheByModelId(DgnFile* file, int mid)
        {
            if (file == null)
                return null;

            if (mid == NonModelId)
                return dgnFileObj_getNonModelCache(file);

            return dgnFileObj_getModelCache(file, mid, 0);
        }
        /// <summary>
        /// Returns homeModel unchanged when the ids match; otherwise finds the model's cache in
        /// homeModel's file and asks the dependency system for its root model ref.
        /// </summary>
        internal static unsafe DgnModelRef* GetModelById(int mid, DgnModelRef* homeModel)
        {
            if (mdlModelRef_getModelID(homeModel) == mid)
                return homeModel;

            DgnCache* depModelCache = GetCacheByModelId(mdlModelRef_getDgnFile(homeModel), mid);
            return mdlDependency_getRootModelRef(depModelCache, 0);
        } 
        #endregion

        /// <summary>
        /// Prefers an ElementKey already attached to the instance; only when none is found is the
        /// key rebuilt from the instance id.
        /// </summary>
        internal static ElementKey GetElementKey(DgnRepositoryConnection connection, IECInstance inst)
        {
            ElementKey eKey = null;
            // First see if it has been lazily brought over.  If so, return that otherwise, make an ElementKey from the instance
            if(Bentley.Collections.NamedValueAccessor<ElementKeyAccessor, ElementKey>.TryGetFrom(inst, out eKey))
                return eKey;

            return GetElementKey(connection, inst.InstanceId);
        }

        /// <summary>
        /// Strict form: throws for a non-persistent id or a failed lookup, and builds the key
        /// against connection.RootDgnCache.
        /// </summary>
        internal static unsafe ElementKey GetElementKey(DgnRepositoryConnection connection, string instanceId)
        {
            IElementRef* elRef = null;
            DgnModelRef* modelRef = null;
            string lkID = null;

            if (!Utils.IsPersistentId(instanceId))
            {
                throw ThrowingPolicy.Apply(new DgnECPersistenceProviderException("Not a persistent Id: " + instanceId));
            }

            if (Utils.TryGetElementInfo(connection, instanceId, out modelRef, out elRef, out lkID))
                return new ElementKey(connection.RootDgnCache, elRef, modelRef, lkID);

            throw ThrowingPolicy.Apply(new DgnECPersistenceProviderException("TryGetElementInfo failed to get ElementRef for ECInstance with instanceId of: " + instanceId));
        }

        /// <summary>
        /// Gets an ElementKey from the instanceId and PEP.
        /// </summary>
        /// <param name="connection">The connection, used to resolve the element</param>
        /// <param name="instanceId">The ECInstanceId of the ECInstance with an element association</param>
        /// <param name="elementKey">An ElementKey that associated the instance with the element.</param>
        /// <returns>true if the instance was found</returns>
        internal static unsafe bool TryGetElementKey(DgnRepositoryConnection connection, string instanceId, out ElementKey elementKey, bool onUndoredo)
        {
            IElementRef* elRef = null;
            DgnModelRef* modelRef = null;
            string lkID = null;
            elementKey = null;

            if (!IsPersistentId(instanceId))
            {
                // return false if we are passed in garbage.
                return false;
            }

            if (Utils.TryGetElementInfo(connection, null, instanceId, out modelRef, out elRef, out lkID, onUndoredo))
            {
                // Takes the cache from connection.RootModel, whereas GetElementKey(string) uses
                // connection.RootDgnCache.
                DgnCache* dgnCache = mdlModelRef_getCache(connection.RootModel);
                elementKey = new ElementKey(dgnCache, elRef, modelRef, lkID);
                return true;
            }

            return false;
        }

        internal static bool TryGetElementKey(DgnRepositoryConnection connection, string instanceId, out ElementKey elementKey)
        {
            return TryGetElementKey(connection, instanceId, out elementKey, false);
        }

        /// <summary>
        /// Stores dgnConnection under the DgnRepositoryConnectionAccessor key for
        /// GetDgnRepositoryConnection to retrieve.
        /// </summary>
        internal static void SetDgnRepositoryConnection(RepositoryConnection connection, DgnRepositoryConnection dgnConnection)
        {
            Bentley.Collections.NamedValueAccessor<DgnRepositoryConnectionAccessor, DgnRepositoryConnection>.SetIn(connection, dgnConnection);
        }


        /// <summary>
        /// Resolves through the MSDgnFileInfo for the file, created if absent, and lets it find the
        /// model ref for modelID.
        /// </summary>
        internal static unsafe DgnModelRef* GetDgnModelRefForModelID(DgnRepositoryConnection dgnConnection, DgnFile* file, int modelID)
        {
            return MSDgnFileInfo.GetOrCreate(dgnFile_getMSDgnFile(file)).GetModelRef(dgnConnection, modelID);
        }

        /// <summary>
        /// Shorthand for a message-center entry at error severity.
        /// </summary>
        internal static void MessageCenterShowError(string message, string detailedMessage)
        {
            MessageCenterShow(MessageError, message, detailedMessage);
        }

        /// <summary>
        /// Uses candidateModel when given; otherwise computes a reference model from the root cache
        /// and the element's cache.
        /// </summary>
        internal static unsafe DgnModelRef* GetTargetReferenceModel(DgnRepositoryConnection dgnConnection, IElementRef* elRef, DgnModelRef* candidateModel, Bentley.Collections.IExtendedParameters extendedParameters)
        {
            DgnModelRef* elementModel = null;
            if (null != candidateModel)
            {
                elementModel = candidateModel;
            }
            else
            {
                elementModel = GetReferenceModelForQPEPResolution(dgnConnection.RootDgnCache, elementRef_getCache(elRef), 0);
            }

            // Strategies are asked in registration order; each is tested with the original
            // candidateModel, but asked for a target using the resolved elementModel. The first
            // non-null target wins.
            foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
            {
                if (strategy.IsAcceptableElement(dgnConnection, candidateModel, elRef, extendedParameters))
                {
                    DgnModelRef* targetModel = strategy.GetTargetReferenceModel(dgnConnection, elementModel, extendedParameters);

                    if (null != targetModel)
                        return targetModel;
                }
            }

            // With no strategy giving a target, candidateModel is returned as passed, which may be
            // null.
            return candidateModel;
        }

        /// <summary>
        /// Returns the first registered strategy that supports the schema, or null; null arguments
        /// throw.
        /// </summary>
        internal static PersistenceStrategy FindStrategyForSchema(DgnRepositoryConnection dgnConnection, IECSchema schema)
        {
            if (null == dgnConnection)
                throw ThrowingPolicy.Apply(new ArgumentNullException("dgnConnection"));
            if (null == (object)schema)
                throw ThrowingPolicy.Apply(new ArgumentNullException("schema"));

            foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
            {
                if (strategy.SupportsSchema(schema))
                {
                    return strategy;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares fullSchemaName with each handled schema's FullName using string.Equals, which
        /// is ordinal and case-sensitive; the first match in registration order wins, and null
        /// means no strategy handles it.
        /// </summary>
        internal static PersistenceStrategy FindStrategyForSchemaName(DgnRepositoryConnection dgnConnection, string fullSchemaName)
        {
            if (null == dgnConnection)
                throw ThrowingPolicy.Apply(new ArgumentNullException("dgnConnection"));
            if (string.IsNullOrEmpty(fullSchemaName))
                throw ThrowingPolicy.Apply(new ArgumentNullException("fullSchemaName"));

            foreach (PersistenceStrategy strategy in dgnConnection.RegisteredStrategies)
            {
                foreach (IECSchema schema in strategy.SchemasBeingHandled)
                {
                    if (schema.FullName.Equals(fullSchemaName))
                    {
                        return strategy;
                    }

                }
            }

            return null;
        }

        /// <summary>
        /// True when supplemental-schema metadata can be read from the schema; the metadata itself
        /// is discarded.
        /// </summary>
        internal static bool IsSupplementalSchema(IECSchema schema)
        {
            SupplementalSchemaMetaData meta = null;
            return SupplementalSchemaMetaData.TryGetFromSchema(schema, out meta);
        }

        internal static void Assert(bool condition, string message)
        {
        }

        internal static void Assert(bool condition)
        {
        }

        /// <summary>
        /// Logger shared by the Log property and ReportAboutAmbiguousXAttributes.
        /// </summary>
        private static ILogger s_log = Bentley.ECSystem.Logging.LoggerManager.CreateLogger("DgnECPlugin.Utils");
    }
}
