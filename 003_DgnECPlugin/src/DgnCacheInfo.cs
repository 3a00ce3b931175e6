/*
 * Gathers EC-level change notifications for one DGN repository connection so they can be reported
 * as instance and relationship change records. ChangeEventsSet is fed by native element and
 * XAttribute callbacks and by relationship and instance callbacks. Instance changes are stored as
 * dictionary keys, and relationship changes go into a list. Instance ids reported as added are
 * remembered, so a later modification of the same instance is recorded as New rather than
 * Modified. ECInstanceKey pairs a class with an instance id. UnresolvedRelationshipRecord holds
 * the arguments of a relationship change whose target is still a PEP string, together with an undo
 * flag and extended data.
 */
using System;
using System.Collections.Generic;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECPlugin.Common;
using Bentley.Logging;
using Bentley.EC.Persistence;
using Bentley.Exceptions;
using Bentley.ECSystem;
using Bentley.ECSystem.Extensibility;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using System.Runtime.InteropServices;
using Bentley.EC.Persistence.Query;

namespace Bentley.DGNECPlugin
	{
	partial class DgnCacheInfo
		{
		/// <summary>
		/// Backing field for OwningDgnECRepository; the constructor does not set it, so it stays
		/// null until the property is assigned.
		/// </summary>
		private DgnECRepository m_dgnECRepository;

		public DgnCacheInfo ()
			{
			}

		public virtual DgnECRepository OwningDgnECRepository
			{
			get { return m_dgnECRepository; }
			set { m_dgnECRepository = value; }
			}
		}//DgnCacheInfo

	class ChangeEventsSet
		{
		/// <summary>
		/// Used as a set of instance ids reported as added; the values are always null. A change to
		/// any id in this set is classified as New instead of Modified.
		/// </summary>
		Dictionary<string, object> m_currentAddedElements;
		/// <summary>
		/// Pending instance changes, used as a set with null values. Most handlers remove an equal
		/// key before adding, so the latest change replaces the earlier one.
		/// </summary>
		Dictionary<ECInstanceChangeInfo, object> m_currentObjectChanges;
		List<ECRelationshipChangeInfo> m_currentRelationShipChanges;
		Dictionary<ChangeInfo, object> m_objectsUndoRedo;
		List<UndoRedoRelationshipInfo> m_relationshipsUndoRedo;
		private DgnRepositoryConnection m_dgnConnection;

		/// <summary>
		/// Picks a reverse event for undo and a reinstate event for redo, both built on the
		/// connection's ECConnection, and raises it under the persistence hook as UndoRedoEvent.
		/// The U1 marshalling makes the bool a one-byte value for native callers.
		/// </summary>
		private void UndoRedoHandler (List<ChangeInfo> infos, [MarshalAs (UnmanagedType.U1)] bool isUndo)
			{
			ECRepositoryChangeEventArgs e;

			if (isUndo) e = new ECRepositoryReverseChangeEventArgs (m_dgnConnection.ECConnection, infos);
			else e = new ECRepositoryReinstateChangeEventArgs (m_dgnConnection.ECConnection, infos);

			EventHookManager.TriggerEvent ("Bentley.EC.Persistence", EventTypeInfo.UndoRedoEvent, e, false, EventHookManager.TriggerEventFlags.None);
			}

		/// <summary>
		/// Passes the args through unchanged as a ClearUndoRedo event; it is static, so it needs no
		/// connection.
		/// </summary>
		private static void TransactionChangeHandler (ECRepositoryActionChangeEventArgs args)
			{
			EventHookManager.TriggerEvent ("Bentley.EC.Persistence", EventTypeInfo.ClearUndoRedo, args, false, EventHookManager.TriggerEventFlags.None);
			}

		/// <summary>
		/// All collections are created here, so the handlers can add to them without creating them
		/// first; the connection is used for every instance lookup and id creation.
		/// </summary>
		public ChangeEventsSet (DgnRepositoryConnection connection)
			{
			m_currentAddedElements = new Dictionary<string, object> ();
			m_currentObjectChanges = new Dictionary<ECInstanceChangeInfo, object> ();
			m_currentRelationShipChanges = new List<ECRelationshipChangeInfo> ();
			m_objectsUndoRedo = new Dictionary<ChangeInfo, object> ();
			m_relationshipsUndoRedo = new List<UndoRedoRelationshipInfo> ();
			m_dgnConnection = connection;
			}

		/// <summary>
		/// Empties both the current-change and the undo/redo collections; the connection is kept,
		/// so the set can be reused.
		/// </summary>
		public void Clear ()
			{
			m_currentAddedElements.Clear ();
			m_currentObjectChanges.Clear ();
			m_currentRelationShipChanges.Clear ();
			m_objectsUndoRedo.Clear ();
			m_relationshipsUndoRedo.Clear ();
			}

		public unsafe void OnMSElementChange (IElementRef* elRef, DgnModelRef* model, changeTrackInfo* infoP)
			{
			try
				{
				ChangeSetElementState changeAction;
				// An element that maps to no EC instance produces no change record at all.
				List<ECInstanceKey> instanceKeys = Module1.GetECInstanceKeysFromElementRef (m_dgnConnection, elRef, model, null);
				if (instanceKeys.Count == 0)
					{
					return;
					}

				// The first int of the native change info is read as the change code. Codes 1 and
				// 6 give Deleted. Code 2 only records ids as added. Codes 3 and 4 give New or
				// Modified. Any other code logs a warning and records nothing.
				switch (*(int*)infoP)
					{
					case 1:
						{
						changeAction = ChangeSetElementState.Deleted;
						break;
						}
					case 2:
							{
							if (null == m_currentAddedElements)
								{
								m_currentAddedElements = new Dictionary<string, object> ();
								}

							foreach (ECInstanceKey key in instanceKeys)
								{
								// Dictionary.Add throws on an id that is already present; the
								// catch below hands that exception to ThrowingPolicy.
								m_currentAddedElements.Add (key.InstanceId, null);
								}
							return;
							}
					case 3:
					case 4:
						{
						// Example: if an element yields ids A and B and only B was recorded as
						// added, exist becomes true and both A and B get New.
						bool exist = false;
						if (m_currentAddedElements != null)
							{
							foreach (ECInstanceKey key in instanceKeys)
								{
								if (m_currentAddedElements.ContainsKey (key.InstanceId))
									exist = true;
								}
							if (exist)
								changeAction = ChangeSetElementState.New;
							else
								changeAction = ChangeSetElementState.Modified;
							}
						else
							changeAction = ChangeSetElementState.Modified;
						break;
						}
					case 6:
						{
						changeAction = ChangeSetElementState.Deleted;
						break;
						}
					default:
						{
						DgnECRepository.Log.warning ("Can not identify why ChangeEventsSet::OnMSElementChange method was called.");
						return;
						}
					}

					foreach (ECInstanceKey instanceKey in instanceKeys)
						{
						ECInstanceChangeInfo change = null;

						// Deleted records are built from the class and id alone. Other records
						// load the instance's current state through its element key.
						if (changeAction == ChangeSetElementState.Deleted)
							{
							change = new ECInstanceChangeInfo (default (TransactionType), ChangeSetElementState.Deleted, instanceKey.ECClass, instanceKey.InstanceId);
							}
						else
							{
							IECInstance ecInstance = Module1.GetIECInstanceForElementRef (m_dgnConnection, Utils.GetElementKey (m_dgnConnection, instanceKey.InstanceId), LoadModifiers.None, null, null);
							change = new ECInstanceChangeInfo (default (TransactionType), changeAction, ecInstance);
							}

						// Add throws on an existing key, so an equal pending change is removed
						// first and then replaced by this one.
						if (m_currentObjectChanges.ContainsKey (change))
							m_currentObjectChanges.Remove (change);

						m_currentObjectChanges.Add (change, null);
						}
					}
				catch (Exception ex)
					{
					// Exceptions are not thrown straight to the native caller; ThrowingPolicy
					// decides what happens to them.
					ThrowingPolicy.Apply (ex);
					}
				}

		public unsafe void OnXAttributeChange (XAttributeHandle* xAttr, changeTrackInfo * infoP)
			{
			try
				{
				// A null id means the XAttribute carries no EC instance, so no change is recorded.
				string instanceId = Utils.GetInstanceIdForECXAttribute (m_dgnConnection, xAttr);
				if (null == instanceId)
					return;

				IECInstance ecInstance = Module1.GetIECInstanceForXAttribute (m_dgnConnection, xAttr, LoadModifiers.None, null);
				if (null == ecInstance)
					return; //if instance is not there - no change events are required.

				// The classification matches the element path: the change is New if the id was
				// recorded as added, and Modified otherwise.
				ChangeSetElementState changeAction = (m_currentAddedElements != null && m_currentAddedElements.ContainsKey (instanceId))
					? ChangeSetElementState.New
					: ChangeSetElementState.Modified;

				ECInstanceChangeInfo change = new ECInstanceChangeInfo (default (TransactionType), changeAction, ecInstance);

				if (m_currentObjectChanges.ContainsKey (change))
					m_currentObjectChanges.Remove (change);

				m_currentObjectChanges.Add (change, null);
				}
			catch (Exception ex)
				{
				ThrowingPolicy.Apply (ex);
				}
			}

		public void OnRelationshipChange (IECRelationshipInstance instance, ChangeSetElementState changeAction)
			{
			// Relationships whose schema the connection does not support are dropped. The list
			// allows duplicates, so repeated calls add repeated records.
			if (m_dgnConnection.SupportsSchema (instance.ClassDefinition.Schema))
				{
				DirectedRelationship rel = new DirectedRelationship (instance.ClassDefinition as IECRelationshipClass, RelatedInstanceDirection.Forward);
				m_currentRelationShipChanges.Add (new ECRelationshipChangeInfo (default (TransactionType), changeAction, rel, instance.Source.InstanceId, instance.Target.InstanceId));
				}
			}

		public unsafe void OnRelationshipChange (IECRelationshipClass relationshipClass, ElementKey sourceElKey, ElementKey targetElKey, ChangeSetElementState changeAction)
			{
			try
				{
				if (m_currentRelationShipChanges != null)
					{
					// Both ids are built against the root model from each key's element ref and
					// local key.
					string sourceInstanceId = Utils.CreateInstanceId (m_dgnConnection, m_dgnConnection.RootModel, sourceElKey.ElementRef, sourceElKey.LocalKey);
					string targetInstanceId = Utils.CreateInstanceId(m_dgnConnection, m_dgnConnection.RootModel, targetElKey.ElementRef, targetElKey.LocalKey);
					DirectedRelationship rel = new DirectedRelationship (relationshipClass, RelatedInstanceDirection.Forward);
					ECRelationshipChangeInfo change = new ECRelationshipChangeInfo (default (TransactionType), changeAction, rel, sourceInstanceId, targetInstanceId);
					m_currentRelationShipChanges.Add (change);
					}
				}
			catch (Exception ex)
				{
				ThrowingPolicy.Apply (ex);
				}
			}

		//Calculate the path to the target insance from the relationship instance and create a ECRelationshipChangeInfo object to track the change.
		public unsafe void OnRelationshipChange (ChangeSetElementState changeAction, IElementRef* sourceElement, string sourceLocalKey, int relationHomeModelID, PersistentElementPath *path, string targetLocalKey, DirectedRelationship rel)
			{
			// Stays null if the PEP cannot be evaluated; the change is still recorded, with a null
			// target.
			string targetInstanceId = null;
			try
				{
				if (m_currentRelationShipChanges != null)
					{
					string sourceInstanceId = Utils.CreateInstanceId (m_dgnConnection, m_dgnConnection.RootModel, sourceElement, sourceLocalKey);

					// By default the PEP is evaluated in the source element's cache. If a home
					// model id is defined, the cache of that model in the source's file is used
					// instead.
					DgnCache* targetEC = Module1.elementRef_getCache (sourceElement);
					DgnModelRef* relationshipDgnModelRef = null;
					if (Utils.IsHomeModelIDDefined (relationHomeModelID))
						{
						DgnFile* dgnFile = Module1.dgnCache_getDgnFile (Module1.elementRef_getCache (sourceElement));
						relationshipDgnModelRef = Utils.GetDgnModelRefForModelID (m_dgnConnection, dgnFile, relationHomeModelID);
						targetEC = Module1.mdlModelRef_getCache (relationshipDgnModelRef);
						}

					IElementRef* targetElement = Module1.pep_eval (path, targetEC);

					if (null == targetElement)
						DgnECRepository.Log.warning ("Failed to evaluate elementRef from PEP " + Utils.StringFromPEP (relationHomeModelID, path) +
							" ECRelationshipChangeInfo will have null targetInstanceId.");
					else
						targetInstanceId = Utils.CreateInstanceId (m_dgnConnection, m_dgnConnection.RootModel, targetElement, targetLocalKey);
					
					ECRelationshipChangeInfo change = new ECRelationshipChangeInfo (default (TransactionType), changeAction, rel, sourceInstanceId, targetInstanceId);

					m_currentRelationShipChanges.Add (change);
					}
				}
			catch (Exception ex)
				{
				ThrowingPolicy.Apply (ex);
				}
			}

		/// <summary>
		/// The change is recorded only if no equal change is pending, and the id is then marked as
		/// added. This method has no try block, so a duplicate id from Add reaches the caller.
		/// </summary>
		public void OnInstanceAdded (ElementKey elKey, IECInstance instance)
			{
			if (m_dgnConnection.SupportsSchema (instance.ClassDefinition.Schema))
				{
				ECInstanceChangeInfo change = new ECInstanceChangeInfo (default (TransactionType), ChangeSetElementState.New, instance);
				if (!m_currentObjectChanges.ContainsKey (change))
					{
					m_currentObjectChanges.Add (change, null);
					m_currentAddedElements.Add (instance.InstanceId, null);
					}

				}
			}

		/// <summary>
		/// If an equal change is already pending, for example a New, it is kept and this Modified
		/// record is not added.
		/// </summary>
		public void OnInstanceModified (ElementKey elKey, IECInstance instance)
			{
			if (m_dgnConnection.SupportsSchema (instance.ClassDefinition.Schema))
				{
				ECInstanceChangeInfo change = new ECInstanceChangeInfo (default (TransactionType), ChangeSetElementState.Modified, instance);
				if (!m_currentObjectChanges.ContainsKey (change))
					{
					m_currentObjectChanges.Add (change, null);
					}

				}
			}

		/// <summary>
		/// Deleted always replaces any equal pending change, so a removed instance ends with a
		/// Deleted record.
		/// </summary>
		public void OnInstanceDeleted (ElementKey elKey, IECInstance instance)
			{
			if (m_dgnConnection.SupportsSchema (instance.ClassDefinition.Schema))
				{
				ECInstanceChangeInfo change = new ECInstanceChangeInfo (default (TransactionType), ChangeSetElementState.Deleted, instance);
				if (m_currentObjectChanges.ContainsKey (change))
					m_currentObjectChanges.Remove (change);

				m_currentObjectChanges.Add (change, null);

				}
			}
		}

	/// <summary>
	/// A class that contains the information to uniquely identify a ECInstance in a DgnRepository connection.
	/// This includes the ECClass and the instance's Id
	/// </summary>
	public class ECInstanceKey
		{
		/// <summary>
		/// Settable through InstanceId, while the class is fixed at construction.
		/// </summary>
		private string m_instanceId;
		private IECClass m_ecClass;

		/// <summary>
		/// Constructor for ECInstanceKey
		/// </summary>
		/// <param name="ecClass">The ECClass of the instance</param>
		/// <param name="instanceId">The instanceId for the instance</param>
		public ECInstanceKey (IECClass ecClass, string instanceId)
			{
			m_ecClass = ecClass;
			m_instanceId = instanceId;
			}
		/// <summary>
		/// The schema of the ECClass of the instance
		/// </summary>
		public string SchemaName
			{
			get
				{
				// Reads through the class, so a key built with a null class throws here.
				return m_ecClass.Schema.Name;
				}
			}
		/// <summary>
		/// The ECClass of the instance
		/// </summary>
		public IECClass ECClass
			{
			get
				{
				return m_ecClass;
				}
			}

		/// <summary>
		/// The name of the ECClass of the instance
		/// </summary>
		public string ClassName
			{
			get
				{
				return m_ecClass.Name;
				}
			}

		/// <summary>
		/// The instanceId of the instance
		/// </summary>
		public string InstanceId
			{
			get
				{
				return m_instanceId;
				}
			set
				{
				m_instanceId = value;
				}
			}
		}




	/// <summary>
	/// Read-only after construction. It stores the native source element pointer as given and does
	/// not copy or free it.
	/// </summary>
	internal class UnresolvedRelationshipRecord
		{
		/// <summary>
		/// An unresolved relationship record
		/// </summary>
		public unsafe UnresolvedRelationshipRecord (ChangeSetElementState changeAction, IElementRef* sourceElement, string sourceLocalKey, string targetElementPEPString, int homeModelID, string targetLocalKey, DirectedRelationship directedRelationship, [MarshalAs (UnmanagedType.U1)] bool isUndo, ECXRelationshipExtendedDataUndoRedo relationshipExtendedDataUndoRedo)
			{
			m_changeAction = changeAction;
			m_sourceElement = sourceElement;
			m_sourceLocalKey = sourceLocalKey;
			m_targetElementPEPString = targetElementPEPString; 
			m_homeModelID = homeModelID;
			m_targetLocalKey = targetLocalKey;
			m_directedRelationship = directedRelationship;
			m_isUndo = isUndo;
			m_relationshipExtendedDataUndoRedo = relationshipExtendedDataUndoRedo;
			}

		public ChangeSetElementState ChangeAction
			{
			get
				{
				return m_changeAction;
				}
			}

		public unsafe IElementRef* SourceElement
			{
			get
				{
				return m_sourceElement;
				}
			}

		public string SourceLocalKey
			{
			get
				{
				return m_sourceLocalKey;
				}
			}

		public string TargetElementPEPString
			{
			get
				{
				return m_targetElementPEPString;
				}
			}

		public int HomeModelId
			{
			get
				{
				return m_homeModelID;
				}
			}

		public string TargetLocalKey
			{
			get
				{
				return  m_targetLocalKey;
				}
			}

		public DirectedRelationship DirectRelationship
			{
			get
				{
				return m_directedRelationship;
				}
			}

		public bool IsUndo
			{
			// Marshals the getter's bool as one byte for native callers.
			[return: MarshalAs (UnmanagedType.U1)]
			get
				{
				return m_isUndo;
				}
			}

		public ECXRelationshipExtendedDataUndoRedo RelationshipExtendedDataUndoRedo
			{
			get
				{
				return m_relationshipExtendedDataUndoRedo;
				}
			}


		ChangeSetElementState m_changeAction;
		unsafe IElementRef* m_sourceElement;
		string m_sourceLocalKey;
		string m_targetElementPEPString;
		int m_homeModelID;
		string m_targetLocalKey;
		DirectedRelationship m_directedRelationship;
		bool m_isUndo;
		ECXRelationshipExtendedDataUndoRedo m_relationshipExtendedDataUndoRedo;
		}
	}
