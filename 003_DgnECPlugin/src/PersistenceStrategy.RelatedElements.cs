namespace Bentley.DGNECPlugin
	{
	using System;
	using System.Collections.Generic;

	using Bentley.Collections;
	using Bentley.EC.Persistence;
	using Bentley.ECObjects.Instance;
	using Bentley.ECSystem.Operations;
	using Bentley.ECSystem.Repository;
	using Bentley.Exceptions;
	using Bentley.Ustn;

	// The members of PersistenceStrategy that its callers and subclasses use.
	public abstract partial class PersistenceStrategy
		{
		/// <summary>
		/// The elements (with the relationship data) related to the element through the relationship.
		/// </summary>
		internal static List<RelatedElementKey> GetRelatedElementKeys (DgnRepositoryConnection repositoryConnection, ElementKey elSource, DirectedRelationship relation, bool isRelationshipPolymorphic, IExtendedParameters extendedParameters)
			{
			return DgnECNativeHelpers.GetRelatedElementKeys (repositoryConnection, elSource, relation, isRelationshipPolymorphic, extendedParameters);
			}

		/// <summary>
		/// Gathers the elements related to the element through the relationships the gatherer filters on.
		/// </summary>
		internal void GetRelatedInstanceRelationshipPointers (DgnRepositoryConnection dgnConnection, ElementKey elementKey, RelatedInstanceKeysGatherer gatherer, IExtendedParameters extendedParameters)
			{
			DgnECNativeHelpers.TraverseRelatedInstances (dgnConnection, elementKey, this, gatherer, extendedParameters);
			}

		/// <summary>
		/// The standard model of a related element: the model given, else the one through which the connection's root
		/// reaches the element's cache.
		/// </summary>
		protected unsafe virtual DgnModelRef* StandardGetRelatedModelForRelationProcessing (DgnRepositoryConnection dgnConnection, IElementRef* thisElement, DirectedRelationship directedRelationship,
			DgnModelRef* relatedElementModel, IElementRef* relatedElement, IExtendedParameters extendedParameters)
			{
			// A given model always wins, even when relatedElement is null.
			if (null != relatedElementModel)
				return relatedElementModel;
			if (null == relatedElement)
				return null;
			// The model is resolved from the root cache toward the related element's cache.
			return Utils.GetReferenceModelForQPEPResolution (dgnConnection.RootDgnCache, global::Module1.elementRef_getCache (relatedElement), (DgnModelRef*)null);
			}

		/// <summary>
		/// Finds the element an instance to write is stored on (its ElementRefInfo, else its ECInstanceId) and records it
		/// in the instance's ElementRefInfo; false when the instance names no existing element.
		/// </summary>
		protected static unsafe bool DoStandardPreProcessing (DgnRepositoryConnection dgnConnection, IECInstance instance, ECOperation operation, out DgnModelRef* modelRef, out IElementRef* elRef)
			{
			ElementRefInfo info;
			// A recorded element is used only if it has a ref and is not marked Deleted. A deleted
			// one falls through to the lookup by ECInstanceId.
			if (ElementRefInfoAccessor.TryGetFrom (instance, out info) && null != info.ElementRef && ElementRefInfo.ElementState.Deleted != info.State)
				{
				// A recorded ref with no model is taken to be in the root model.
				modelRef = (null != info.ElementModel) ? info.ElementModel : dgnConnection.RootModel;
				elRef = info.ElementRef;
				return true;
				}

			string localKey;
			// Only persistent ids are looked up. A hit is recorded as Existing, so the next call
			// takes the first branch.
			if (Utils.IsPersistentId (instance.InstanceId) && Utils.TryGetElementInfo (dgnConnection, instance.InstanceId, out modelRef, out elRef, out localKey) && null != elRef)
				{
				ElementRefInfoAccessor.SetIn (instance, new ElementRefInfo (modelRef, elRef, ElementRefInfo.ElementState.Existing));
				return true;
				}

			// Out parameters must be set on every path; both are null when false is returned.
			modelRef = null;
			elRef = null;
			return false;
			}

		/// <summary>
		/// Creates the element a new instance that names none is stored on (a non-graphic element in the model), and
		/// records it in the instance's ElementRefInfo as new (the element is then owned by the instance).
		/// </summary>
		protected static unsafe void CreateElement (DgnRepositoryConnection dgnConnection, DgnModelRef* modelRef, IECInstance instance)
			{
			// The check runs before mdlECInstanceHost_create, so a read-only model gets no element
			// at all.
			if (dgnConnection.IsRootModelReadOnly)
				throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("ECInstance " + instance + " cannot be inserted: the model is read-only."));

			IElementRef* elRef = global::Module1.mdlECInstanceHost_create (modelRef);
			if (null == elRef)
				throw ThrowingPolicy.Apply (new DgnECPersistenceProviderException ("No element could be created to hold ECInstance " + instance + "."));
			ElementRefInfoAccessor.SetIn (instance, new ElementRefInfo (modelRef, elRef, ElementRefInfo.ElementState.New));
			}
		}

	// The members of DefaultPersistenceStrategy that it calls.
	public partial class DefaultPersistenceStrategy
		{
		/// <summary>
		/// Takes the local key of each instance found on the element out of the map of target local keys (what remains is missing).
		/// </summary>
		static bool HandleMissingLocalKeyTargetsWithStrategy (InstanceArgs instanceArgs, LoadModifiers loadModifiers, object userValue)
			{
			// userValue must be the IDictionary<string, object> of target local keys; anything
			// else throws InvalidCastException.
			IDictionary<string, object> localIdsToTargetOrderIdsMap = (IDictionary<string, object>)userValue;
			// A null local key is ignored. Removing a key not in the map does nothing.
			if (null != instanceArgs.LocalKey)
				localIdsToTargetOrderIdsMap.Remove (instanceArgs.LocalKey);
			return false;	// never abort the traversal
			}
		}

	/// <summary>
	/// Extension of RepositoryConnection: the plugin's connection behind it.
	/// </summary>
	internal static class RepositoryConnectionExtensions
		{
		internal static DgnRepositoryConnection GetDgnRepositoryConnection (this RepositoryConnection connection)
			{
			return Utils.GetDgnRepositoryConnection (connection);
			}
		}
	}
