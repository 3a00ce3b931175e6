using System;
using System.Collections.Generic;
using System.Xml;
using Bentley.ECObjects.Schema;
using Bentley.Exceptions;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	/// <summary>
	/// Writes and reads the ECRelationships stored as relationship-block XAttributes on the source element: each
	/// relationship (and local key of the source instance) has a set of blocks, each block holds up to
	/// MaxPepByRelationBlock element paths to the related elements.
	/// </summary>
	internal static unsafe class ECXRelationshipsManager
		{
		/// <summary>The most element paths one relationship block holds.</summary>
		internal const uint MaxPepByRelationBlock = 64;

		static readonly Dictionary<string, IECSchema> s_schemas = new Dictionary<string, IECSchema> ();
		static readonly Dictionary<string, IECXRelationshipLocalReferenceChecker> s_localReferenceCheckers = new Dictionary<string, IECXRelationshipLocalReferenceChecker> ();
		static readonly List<IECRelationshipChangeHandler> s_changeHandlers = new List<IECRelationshipChangeHandler> ();

		/// <summary>
		/// Registers the checker of missing local keys for the relationships of a schema (the schema's relationship
		/// blocks can then be read); returns the checker it replaces, null when none.
		/// </summary>
		internal static IECXRelationshipLocalReferenceChecker RegisterLocalReferenceChecker (IECSchema schema, IECXRelationshipLocalReferenceChecker checker)
			{
			IECXRelationshipLocalReferenceChecker previous;
			s_localReferenceCheckers.TryGetValue (schema.FullName, out previous);
			s_localReferenceCheckers[schema.FullName] = checker;
			s_schemas[schema.FullName] = schema;
			return previous;
			}

		/// <summary>
		/// The local-reference checker registered for the schema; null when none.
		/// </summary>
		internal static IECXRelationshipLocalReferenceChecker GetHandler (IECSchema schema)
			{
			IECXRelationshipLocalReferenceChecker checker;
			return (null != schema && s_localReferenceCheckers.TryGetValue (schema.FullName, out checker)) ? checker : null;
			}

		/// <summary>
		/// Registers a handler told of every relationship change.
		/// </summary>
		internal static void RegisterRelationshipChangeHandler (IECRelationshipChangeHandler handler)
			{
			if (!s_changeHandlers.Contains (handler))
				s_changeHandlers.Add (handler);
			}

		/// <summary>
		/// The relationship class of a full name ("Schema.xx.yy:Class") in the latest registered schema of that name and major
		/// version (the schema may have been updated since the block was written); null when none has it.
		/// </summary>
		internal static IECRelationshipClass FindRelationshipClass (string fullName)
			{
			int separator = fullName.LastIndexOf (':');
			if (separator < 0)
				return null;
			IECSchema schema = null;
			string[] parts = fullName.Substring (0, separator).Split ('.');
			foreach (IECSchema registered in s_schemas.Values)
				if (parts.Length == 3 && registered.Name == parts[0] && registered.VersionMajor.ToString ("00") == parts[1] && (null == schema || registered.VersionMinor > schema.VersionMinor))
					schema = registered;
			return null == schema ? null : schema.GetClass (fullName.Substring (separator + 1)) as IECRelationshipClass;
			}

		/// <summary>
		/// The key of a relationship set in a registry: the relationship with its direction and the local key.
		/// </summary>
		internal static string CreateRelationKey (DirectedRelationship relation, string localKey)
			{
			return relation.ToString () + "|" + localKey;
			}

		/// <summary>
		/// The key of a stored path to the related element (and instance of the local key).
		/// </summary>
		internal static string CreateRelationAccessorStringForElement (DgnModelRef* relatedElementModel, IElementRef* relatedElRef, string relatedLocalKey)
			{
			return Utils.CreatePEPString (null, relatedElementModel, relatedElRef, relatedLocalKey);
			}

		/// <summary>
		/// The relationship sets stored on the element.
		/// </summary>
		internal static IEnumerator<RelationBlockSetCache> InstanceOfGetRelationEnumerator (IElementRef* elRef)
			{
			Dictionary<uint, RelationBlockSetCache> blockSets = new Dictionary<uint, RelationBlockSetCache> ();
			if (null != elRef)
				{
				uint* ids = stackalloc uint[1024];
				int count = global::Module1.mdlElement_getXAttributeIds (elRef, global::Module1.ECRelationshipBlockHandlerId, ids, 1024);
				for (int index = 0; index < count; ++index)
					{
					XAttributeHandle* xAttr = global::Module1.XAttributeHandle_create (elRef, global::Module1.ECRelationshipBlockHandlerId, ids[index]);
					if (null == xAttr)
						continue;
					Utils.LoadRelationAttribute (xAttr, blockSets);
					}
				}
			return new List<RelationBlockSetCache> (blockSets.Values).GetEnumerator ();
			}

		internal static void AddECRelation (RelationArgs relationArgs)
			{
			AddECRelation (relationArgs, default (ECXRelationshipOrderId), null, null);
			}

		internal static void AddECRelation (RelationArgs relationArgs, string name)
			{
			AddECRelation (relationArgs, default (ECXRelationshipOrderId), null, name);
			}

		internal static void AddECRelation (RelationArgs relationArgs, ECXRelationshipOrderId nextOrderId, ECXRelationshipOrderId* orderId)
			{
			AddECRelation (relationArgs, nextOrderId, orderId, null);
			}

		/// <summary>
		/// Stores the path to the related element in the relationship's set on the element (an ordered set when an order
		/// id is asked for: the given next order id, else one past the last); returns the order id through orderId.
		/// </summary>
		internal static void AddECRelation (RelationArgs relationArgs, ECXRelationshipOrderId nextOrderId, ECXRelationshipOrderId* orderId, string name)
			{
			if (null == relationArgs.ElementRef || null == relationArgs.RelatedElementRef)
				throw ThrowingPolicy.Apply (new ArgumentException ("The relationship has no source or no related element."));

			bool isOrdered = null != orderId;
			RelationBlockSetCacheRegistry registry = new RelationBlockSetCacheRegistry (relationArgs.ElementRef);
			RelationBlockSetCache blockSet = registry.Get (relationArgs.ElementRef, relationArgs.Relationship, relationArgs.LocalKey, true, false, isOrdered, null != name);

			string pepString = CreateRelationAccessorStringForElement (relationArgs.RelatedElementModel, relationArgs.RelatedElementRef, relationArgs.RelatedLocalKey);
			foreach (string existing in blockSet.GetRelatedInstanceIds ())
				{
				if (existing == pepString)
					throw ThrowingPolicy.Apply (new InvalidOperationException ("The relationship " + relationArgs.Relationship + " to " + pepString + " is already stored."));
				}

			ECXRelationshipOrderId orderIdObject = nextOrderId;
			if (isOrdered && 0 == nextOrderId.Value)
				{
				uint last = 0;
				if (null != blockSet.PepByOrderId && blockSet.PepByOrderId.Count > 0)
					last = blockSet.PepByOrderId.Keys[blockSet.PepByOrderId.Count - 1].Value;
				orderIdObject = new ECXRelationshipOrderId (last + 1);
				}

			RelationBlockCache block = blockSet.LastBlock;
			if (null == block || block.PepCount >= MaxPepByRelationBlock)
				{
				uint newId;
				int flags = (isOrdered ? RelationBlockSetCache.BlockIsOrdered : 0) | (null != name ? RelationBlockSetCache.BlockIsNamed : 0);
				if (0 != global::Module1.ECRelationshipBlock_create (relationArgs.ElementRef, blockSet.Id, null, 0, null, flags, &newId))
					throw ThrowingPolicy.Apply (new InvalidOperationException ("Cannot write a relationship block on the element."));
				block = new RelationBlockCache (newId, relationArgs.ElementRef, 0, 0, 0, isOrdered, blockSet, null != name, false);
				blockSet.AddBlock (block, null);
				}

			uint offset, size;
			if (0 != global::Module1.ECRelationshipBlock_appendPep (relationArgs.ElementRef, block.XAttributeId, relationArgs.RelatedElementRef, relationArgs.RelatedElementModel, relationArgs.RelatedLocalKey, orderIdObject.Value, name, &offset, &size))
				throw ThrowingPolicy.Apply (new InvalidOperationException ("Cannot store the relationship " + relationArgs.Relationship + " on the element."));

			block.AddPep (size);
			int modelId = (null == relationArgs.RelatedElementModel) ? -2 : global::Module1.mdlModelRef_getModelID (relationArgs.RelatedElementModel);
			blockSet.AddPep (new PepDescriptor (pepString, modelId, offset, size, orderIdObject, name, block));

			if (null != orderId)
				*orderId = orderIdObject;
			}

		/// <summary>
		/// Stores the relationship from the source to each target (with its name, when named).
		/// </summary>
		internal static void AddECRelations (ElementArgs source, DirectedRelationship directRelation, IList<ElementArgs> relationTargets, IList<string> relationNames, bool isNamed)
			{
			for (int index = 0; index < relationTargets.Count; ++index)
				{
				ElementArgs target = relationTargets[index];
				RelationArgs relationArgs = new RelationArgs (source, directRelation, target.ElementModel, target.ElementRef, target.LocalKey);
				string name = (isNamed && null != relationNames && index < relationNames.Count) ? relationNames[index] : null;
				AddECRelation (relationArgs, name);
				}
			}

		/// <summary>
		/// Removes the stored path to the related element from the relationship's set on the element.
		/// </summary>
		internal static void DeleteECRelation (RelationArgs relationArgs)
			{
			RelationBlockSetCacheRegistry registry = new RelationBlockSetCacheRegistry (relationArgs.ElementRef);
			RelationBlockSetCache blockSet = registry.Get (relationArgs.ElementRef, relationArgs.Relationship, relationArgs.LocalKey, false, false, false, false);
			if (null == blockSet)
				throw ThrowingPolicy.Apply (new InvalidOperationException ("The element stores no relationship " + relationArgs.Relationship + "."));
			blockSet.RemoveRelation (relationArgs.RelatedElementModel, relationArgs.RelatedElementRef, relationArgs.RelatedLocalKey);
			}

		/// <summary>
		/// Writes one related instance of a relationship set: its instance id (the element path string) and where its
		/// path is stored (offset and size in its block, the block's XAttribute id, the order id).
		/// </summary>
		internal static void DumpRelatedECInstanceInfo (DgnModelRef* scannedModelRef, string instanceId, RelationAccessor accessor, XmlTextWriter writer)
			{
			writer.WriteStartElement ("RelatedInstance");
			writer.WriteAttributeString ("instanceId", instanceId);
			if (null != accessor)
				{
				writer.WriteAttributeString ("offset", accessor.OffsetAddress.ToString (System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteAttributeString ("size", accessor.Size.ToString (System.Globalization.CultureInfo.InvariantCulture));
				if (null != accessor.OwnerBlock)
					writer.WriteAttributeString ("blockId", accessor.OwnerBlock.XAttributeId.ToString (System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteAttributeString ("orderId", accessor.OrderId.Value.ToString (System.Globalization.CultureInfo.InvariantCulture));
				}
			writer.WriteEndElement ();
			}

		/// <summary>
		/// Writes the relationships stored on the element: one ECXRelationship element per set, one Related per path.
		/// </summary>
		internal static void DumpECRelationships (IElementRef* elementRef, DgnModelRef* modelRef, XmlTextWriter writer)
			{
			IEnumerator<RelationBlockSetCache> sets = InstanceOfGetRelationEnumerator (elementRef);
			while (sets.MoveNext ())
				{
				RelationBlockSetCache blockSet = sets.Current;
				writer.WriteStartElement ("ECXRelationship");
				writer.WriteAttributeString ("relationship", null == blockSet.Relation ? string.Empty : blockSet.Relation.ToString ());
				writer.WriteAttributeString ("localKey", blockSet.LocalKey ?? string.Empty);
				writer.WriteAttributeString ("blocks", blockSet.ListOfAllBlocks.Count.ToString (System.Globalization.CultureInfo.InvariantCulture));
				foreach (string pepString in blockSet.GetRelatedInstanceIds ())
					{
					writer.WriteStartElement ("Related");
					writer.WriteAttributeString ("path", pepString);
					writer.WriteEndElement ();
					}
				writer.WriteEndElement ();
				}
			}
		}
	}
