/*
 * Gives the DGN EC plugin managed helpers over native element, model and file handles. The helpers
 * map dependency change status and free user data blocks that hold a GC handle. They also check
 * element keys before loading EC instances. Related instance keys are gathered by running a
 * persistence strategy's relationship traversal, with GatherRelatedInstanceKey as the callback and
 * a RelatedInstanceKeysGatherer as the shared state. The remaining helpers resolve the repository
 * that owns a cache, look up caches and model refs by model ID, and format a schema's stored
 * constructor callstack for diagnostics.
 */
using static Module1;
namespace Bentley.DGNECPlugin
    {
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Bentley.Collections;
    using Bentley.EC.Persistence;
    using Bentley.EC.Persistence.Query;
    using Bentley.ECObjects.Instance;
    using Bentley.ECObjects.Schema;
    using Bentley.ECObjects.XML;
    using Bentley.ECPlugin.Common;
    using Bentley.Exceptions;
    using Bentley.Ustn;
    using Bentley.Ustn.Element;

    internal static partial class DgnECNativeHelpers
        {
        /// <summary>
        /// Maps the four matching dependency states one to one; any other value becomes
        /// DependencyChangeStatus.None.
        /// </summary>
        internal static DependencyChangeStatus ConvertChangeStatus (IDependencyHandler.ChangeStatus changeStatus)
            {
            switch (changeStatus)
                {
                case IDependencyHandler.ChangeStatus.Changed:
                    return DependencyChangeStatus.Changed;
                case IDependencyHandler.ChangeStatus.Deleted:
                    return DependencyChangeStatus.Deleted;
                case IDependencyHandler.ChangeStatus.Copied:
                    return DependencyChangeStatus.Copied;
                case IDependencyHandler.ChangeStatus.Moved:
                    return DependencyChangeStatus.Moved;
                }
            return DependencyChangeStatus.None;
            }

        /// <summary>
        /// Frees the GCHandle stored at root, then zeroes the slot so it no longer holds the freed
        /// handle.
        /// </summary>
        private static unsafe void FreeGCRoot (IntPtr* root)
            {
            GCHandle handle = GCHandle.FromIntPtr (*root);
            handle.Free ();
            *root = IntPtr.Zero;
            }

        /// <summary>
        /// The GC handle sits in the second pointer-sized slot of the user data, at offset
        /// IntPtr.Size (8 bytes in a 64-bit process), and is freed before the block is deleted. A
        /// null pointer does nothing, and host is not used.
        /// </summary>
        internal static unsafe void DeleteFileUserData (DGNECFileUserData* userData, MSDgnFile* host)
            {
            if (userData != null)
                {
                FreeGCRoot ((IntPtr*)((byte*)userData + IntPtr.Size));
                Delete (userData);
                }
            }

        /// <summary>
        /// Same layout and order as DeleteFileUserData; dgnCache is not used.
        /// </summary>
        internal static unsafe void DeleteCacheUserData (DgnECCacheUserData* userData, DgnCache* dgnCache)
            {
            if (userData != null)
                {
                FreeGCRoot ((IntPtr*)((byte*)userData + IntPtr.Size));
                Delete (userData);
                }
            }

        /// <summary>
        /// A key is valid only when its local key is defined and its element is not deleted. The
        /// explicit check after the assert still returns false when the assert does not stop
        /// execution.
        /// </summary>
        internal static unsafe bool IsElementKeyValid (ElementKey elKey)
            {
            Utils.Assert (elKey.LocalKeyDefined);
            if (!elKey.LocalKeyDefined)
                return false;

            return elementRef_isElementDeleted (elKey.ElementRef) == 0;
            }

        /// <summary>
        /// Loads by property names with no deserialization filter and returns null for an invalid
        /// key instead of throwing. The next overload is the reverse: it takes a filter and passes
        /// no property names.
        /// </summary>
        internal static unsafe IECInstance LoadECInstance (DgnRepositoryConnection repository, ElementKey elKey, LoadModifiers loadModifiers,
                                                          IList<string> propertiesNames, IExtendedParameters extendedParameters)
            {
            if (!IsElementKeyValid (elKey))
                return null;

            // The Instance value is discarded; only the access happens, before the static load
            // call.
            _ = ECInstancePersistenceManager.Instance;
            return ECInstancePersistenceManager.LoadECInstance (repository, elKey.ElementRef, elKey.ElementModel, 0, elKey.LocalKey,
                                                                loadModifiers, propertiesNames, extendedParameters, (IECDeserializationFilter)null);
            }

        internal static unsafe IECInstance LoadECInstance (DgnRepositoryConnection connection, ElementKey elem, LoadModifiers loadModifiers,
                                                          IECDeserializationFilter filter, IExtendedParameters extendedParameters)
            {
            if (!IsElementKeyValid (elem))
                return null;

            _ = ECInstancePersistenceManager.Instance;
            return ECInstancePersistenceManager.LoadECInstance (connection, elem.ElementRef, elem.ElementModel, 0, elem.LocalKey,
                                                                loadModifiers, (IList<string>)null, extendedParameters, filter);
            }

        /// <summary>
        /// Traversal callback that adds one related key to the gatherer passed as userObj, which
        /// must be a RelatedInstanceKeysGatherer. It returns false on every path, whether the
        /// relation is skipped or recorded.
        /// </summary>
        private static unsafe bool GatherRelatedInstanceKey (RelationArgs relationArgs, ExtendedRelationshipData extendedRelationshipData, object userObj)
            {
            IList<RelatedInstanceSelectCriteria> criteria = null;
            if (relationArgs.RelatedElementRef == null)
                return false;

            RelatedInstanceKeysGatherer gatherer = userObj as RelatedInstanceKeysGatherer;
            Utils.Assert (gatherer != null);

            // With a relationship filter, a relationship that matches no criteria is skipped.
            // Without a filter, criteria stays null and reaches AddMatch as null.
            if (gatherer.HasRelationshipFilter && !gatherer.TryGetMatchingCriteria (relationArgs.Relationship, out criteria))
                return false;

            IElementRef* relatedElementRef = relationArgs.RelatedElementRef;
            DgnRepositoryConnection connection = relationArgs.DGNConnection;
            DgnModelRef* relatedModel = relationArgs.RelatedElementModel;
            string relatedLocalKey = relationArgs.RelatedLocalKey;
            // The key pairs the connection's root cache with the related element, model and local
            // key, rather than a cache taken from the related model.
            RelatedElementKey relatedKey = new RelatedElementKey (new ElementKey (connection.RootDgnCache, relatedElementRef, relatedModel, relatedLocalKey), extendedRelationshipData);
            gatherer.AddMatch (relatedKey, criteria, relationArgs.Relationship);
            return false;
            }

        /// <summary>
        /// Throws for a null relation or a deleted element, and the error message names the element
        /// ID. Otherwise it collects keys through the strategy chosen for the relationship class's
        /// schema.
        /// </summary>
        internal static unsafe List<RelatedElementKey> GetRelatedElementKeys (DgnRepositoryConnection repositoryConnection, ElementKey elKey, DirectedRelationship relation,
                                                                            bool isRelationshipPolymorphic, IExtendedParameters extendedParameters)
            {
            if (relation == null)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("relation"));

            if (elementRef_isElementDeleted (elKey.ElementRef) != 0)
                throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("Relationship " + relation.RelationshipClass.Name
                                                                                  + " cannot be retrieved because Element " + elementRef_getElemID (elKey.ElementRef) + " is Deleted."));

            RelatedInstanceKeysGatherer gatherer = new RelatedInstanceKeysGatherer (repositoryConnection);
            _ = StrategyManager.Instance;
            PersistenceStrategy strategy = StrategyManager.GetPersistenceStrategy (repositoryConnection, relation.RelationshipClass.Schema);
            ElementArgs elementArgs = new ElementArgs (repositoryConnection, elKey.ElementModel, elKey.ElementRef, elKey.LocalKey, extendedParameters);
            strategy.TraverseECRelationships (elementArgs, relation, isRelationshipPolymorphic, new TraverseRelatedInstancesDelegate (GatherRelatedInstanceKey), gatherer);
            return gatherer.RelatedElementKeys;
            }

        /// <summary>
        /// Runs one traversal for each criteria across every criteria list the gatherer already
        /// holds. All traversals use the given strategy and add into that same gatherer.
        /// </summary>
        internal static unsafe void TraverseRelatedInstances (DgnRepositoryConnection connection, ElementKey elKey, PersistenceStrategy strategy,
                                                             RelatedInstanceKeysGatherer gatherer, IExtendedParameters extendedParameters)
            {
            if (strategy == null)
                throw ThrowingPolicy.Apply (new ArgumentNullException ("strategy"));

            if (elementRef_isElementDeleted (elKey.ElementRef) != 0)
                throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("Relationships cannot be retrieved because Element "
                                                                                  + elementRef_getElemID (elKey.ElementRef) + " is deleted."));

            ElementArgs elementArgs = new ElementArgs (connection, elKey.ElementModel, elKey.ElementRef, elKey.LocalKey, extendedParameters);
            foreach (IList<RelatedInstanceSelectCriteria> criteriaList in gatherer.RelatedInstanceSelectCriterias)
                {
                foreach (RelatedInstanceSelectCriteria criteria in criteriaList)
                    {
                    // Each criteria supplies its own relationship class, direction and
                    // polymorphism flag.
                    DirectedRelationship relation = new DirectedRelationship (criteria.RelatedClassSpecifier.RelationshipClass, criteria.RelatedClassSpecifier.RelatedDirection);
                    strategy.TraverseECRelationships (elementArgs, relation, criteria.RelatedClassSpecifier.IsRelationshipPolyMorphic,
                                                      new TraverseRelatedInstancesDelegate (GatherRelatedInstanceKey), gatherer);
                    }
                }
            }

        /// <summary>
        /// Passes straight through to the persistence manager, with no deleted-element check of its
        /// own.
        /// </summary>
        internal static unsafe List<ECInstanceKey> GetAllECInstanceKeys (DgnRepositoryConnection repositoryConnection, IElementRef* elRef, DgnModelRef* modelRef,
                                                                        IExtendedParameters extendedParameters)
            {
            _ = ECInstancePersistenceManager.Instance;
            return ECInstancePersistenceManager.GetAllECInstanceKeys (repositoryConnection, elRef, modelRef, extendedParameters);
            }

        /// <summary>
        /// Resolves the repository owning a cache. When the active model is a reference from the
        /// cache's own file, the parent chain is walked up to the first non-reference model, and
        /// that model's file is used instead. Example: active model R2 is attached under R1, which
        /// is attached under master M. If the cache belongs to R2's file, the walk passes R1 and
        /// stops at M, so M's repository is returned.
        /// </summary>
        internal static unsafe DgnECRepository GetDgnECRepository (DgnCache* cache)
            {
            DgnFile* dgnFile = dgnCache_getDgnFile (cache);
            if (mdlModelRef_isReference (mdlModelRef_getActive ()) != 0 && mdlModelRef_getDgnFile (mdlModelRef_getActive ()) == dgnFile)
                {
                DgnModelRef* modelRef = mdlModelRef_getParent (mdlModelRef_getActive ());
                while (mdlModelRef_isReference (modelRef) != 0)
                    modelRef = mdlModelRef_getParent (modelRef);

                dgnFile = mdlModelRef_getDgnFile (modelRef);
                }

            // Cache info always comes from the file's non-model cache, so model caches of the same
            // file resolve to the same repository.
            DgnCacheInfo cacheInfo = DgnCacheInfo.GetOrCreate (dgnFileObj_getNonModelCache (dgnFile));
            Utils.Assert (cacheInfo != null);
            return cacheInfo.OwningDgnECRepository;
            }

        /// <summary>
        /// Returns false only when the 16-bit word at byte offset 2 has bit 0x1000 set and the word
        /// at byte offset 40 has bit 0x800 clear; every other combination returns true.
        /// </summary>
        internal static unsafe bool CheckElementFlags (msElementUnion* el)
            {
            return !((*(ushort*)((byte*)el + 2) & 0x1000) != 0 && (*(ushort*)((byte*)el + 40) & 0x800) == 0);
            }

        /// <summary>
        /// A null file gives null, modelId -1 selects the file's non-model cache, and any other ID
        /// is looked up as a model cache.
        /// </summary>
        internal static unsafe DgnCache* GetDgnCache (DgnFile* file, int modelId)
            {
            if (file == null)
                return null;

            if (modelId == -1)
                return dgnFileObj_getNonModelCache (file);

            return dgnFileObj_getModelCache (file, modelId, 0);
            }

        internal static unsafe DgnModelRef* FindModelRef (int modelId, DgnFile* dgnFile, DgnFile* rootDgnFile)
            {
            // The cache from GetDgnCache, which is null when dgnFile is null, is searched for
            // within rootDgnFile.
            return mdlModelRef_findFromCacheInFile (GetDgnCache (dgnFile, modelId), rootDgnFile);
            }

        /// <summary>
        /// Reads a string stored under ConstructorCallstack in the schema's extended data. When
        /// that value is absent, it returns a line saying no callstack is available.
        /// </summary>
        internal static string GetSchemaConstructorCallstack (IECSchema schema)
            {
            string callstack = null;
            if (schema.ExtendedData.TryGetValueAs<string> ("ConstructorCallstack", out callstack))
                return "    Constructor callstack of " + schema.ToString () + ":\n" + callstack;

            return "    " + schema.ToString () + " (no constructor callstack available)" + callstack;
            }
        }
    }
