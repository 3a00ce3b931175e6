using static Module1;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Bentley.Collections;
using Bentley.EC.AbstractUI;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.EC.Presentation.Navigation;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECSystem.Extensibility;
using Bentley.ECSystem.Repository;
using Bentley.Exceptions;
using Bentley.ConfigurableECPlugin;
using Bentley.ECUISupport;
using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
{

	#region DgnItemLocator
	/// <summary>
	/// This is the element locator, responsible for locating various elements based on 
	/// <see cref="RepositoryConnection"/> connection info and IECInstances
	/// </summary>
	[ECExtension()]
	public partial class DgnElementLocator : Bentley.ECUISupport.ElementLocator
	{
		private IDictionary<IntPtr, IntPtr> m_elements;

		#region Private Methods
		private static IECSchema GetSchema (RepositoryConnection connection, string schemaName)
		{
			var schemaContext = PersistenceServiceFactory.GetService().GetSchemaContext(connection);
			return Bentley.ECObjects.ECObjects.LocateSchema(schemaName, SchemaMatchType.Latest, null, schemaContext);
		}

		private const int MAX_NESTING_DEPH = 10;

		private void CollectLogicalChildInstances (Dictionary<string, IECInstance> instances, IECInstance thisInstance, int nestingDeph)
		{
			foreach (IECRelationshipInstance relatedInstance in thisInstance.GetRelationshipInstances ())
			{
				IECInstance instanceOnOtherEnd = relatedInstance.Target;
				IECRelationshipClass relClass = relatedInstance.ClassDefinition as IECRelationshipClass;
				if (relClass.StrengthDirection == RelatedInstanceDirection.Backward)
					instanceOnOtherEnd = relatedInstance.Source;

				string instanceIdString = instanceOnOtherEnd.InstanceId;
				if (instanceIdString == thisInstance.InstanceId)
					continue;

				if (instances.ContainsKey(instanceIdString))
					continue;
				instances.Add (instanceIdString, instanceOnOtherEnd);
				if (nestingDeph > 1)
					CollectLogicalChildInstances(instances, instanceOnOtherEnd, nestingDeph - 1);
				}
			}

		private void AddQueryElements (ECQuery query, DgnRepositoryConnection dgnConnection, int nestingDepth)
		{
			Dictionary<string, IECInstance> instances = new Dictionary<string, IECInstance>();
			using (QueryResults qr = PersistenceServiceFactory.GetService().ExecuteQuery(dgnConnection.ECConnection, query, 1, LoadModifiers.None, null)) 
			{
				if (null != qr) 
				{
					foreach (IECInstance instance in qr.ElementsInAllPages)
					{
						if (!instances.ContainsKey (instance.InstanceId))
							instances.Add(instance.InstanceId, instance);

						if (nestingDepth > 0)
							CollectLogicalChildInstances(instances, instance, nestingDepth);
					}
				}
			}
			CreateElementsFromInstanceList (instances.Values, dgnConnection);
		}

		private void AddRelatedElements (IECClass thisClass, string instanceId, DgnRepositoryConnection dgnConnection,  int nestingDepth)
		{
			Stopwatch sw = new Stopwatch ();
			sw.Start ();

			if (SchemaRequiresOptimizedQuery (thisClass.Schema))
			{
				IDictionary<string, IECInstance> instances = new Dictionary<string, IECInstance> ();
				AddRelatedInstancesOptimized (thisClass, instanceId, dgnConnection, nestingDepth, instances);
				CreateElementsFromInstanceList (instances.Values, dgnConnection);
			}
			else
			{
				ECQuery query = new ECQuery (thisClass);
				query.WhereClause.Add (new ECInstanceIdExpression (new string [] { instanceId }));
				query.SelectClause.SelectAllProperties = false;
				QueryHelper.SelectLogicalChildInstances (query, dgnConnection.ECConnection, false, nestingDepth);
				AddQueryElements (query, dgnConnection, nestingDepth);
			}
			sw.Stop ();
			Utils.Log.info ("DgnElementLocator::AddRelatedElements is done in " + sw.ElapsedMilliseconds + " miliseconds.");
		}

		private void AddClassElements (IECClass thisClass, DgnRepositoryConnection dgnConnection, int nestingDepth)
		{
			Stopwatch sw = new Stopwatch ();
			sw.Start ();

			if (SchemaRequiresOptimizedQuery (thisClass.Schema))
			{
				IDictionary<string, IECInstance> instances = new Dictionary<string, IECInstance> ();
				AddRelatedInstancesOptimized (thisClass, null, dgnConnection, nestingDepth, instances);
				CreateElementsFromInstanceList (instances.Values, dgnConnection);
			}
			else
			{
				ECQuery query = new ECQuery (thisClass);
				query.SelectClause.SelectAllProperties = false;

				if (nestingDepth > 0)
					QueryHelper.SelectLogicalChildInstances (query, dgnConnection.ECConnection, false, nestingDepth);

				AddQueryElements (query, dgnConnection, nestingDepth);
			}
			sw.Stop ();
			Utils.Log.info ("DgnElementLocator::AddClassElements is done in " + sw.ElapsedMilliseconds + " miliseconds.");
		}

		private void AddSearchNodeElements (DgnRepositoryConnection dgnConnection, AUIDisplayItem displayItem, int nestingDepth, IExtendedParameters extendedParameters)
		{
			SearchNavNode searchNode = displayItem as SearchNavNode;
			if (null != searchNode)
			{
				foreach (ECQuery query in searchNode.Queries)
				{
					if (query.SelectClause.SelectedRelatedInstances.Count == 0 && nestingDepth > 0)
					{
						try
						{
							QueryHelper.SelectLogicalChildInstances (query, dgnConnection.ECConnection, false, nestingDepth);
							AddQueryElements (query, dgnConnection, nestingDepth);
							continue;
						}
						finally
						{
							query.SelectClause.SelectedRelatedInstances.Clear ();
						}
					}

					foreach (NavNode queryResultNavNode in ConfigurableNavigationProvider.GetAndCacheSearchNodeResults (dgnConnection.ECConnection, 
																														displayItem, 
																														false, 
																														extendedParameters))
					{
						AddSearchNodeElement (dgnConnection.ECConnection, queryResultNavNode);
						if (nestingDepth > 0 && queryResultNavNode.ExtendedData.ContainsKey ("Bentley.ConfigurableECPlugin.PredefinedQueryResultsNodesCache"))
						{
							List<NavNode> childResultNavNodes = queryResultNavNode.ExtendedData ["Bentley.ConfigurableECPlugin.PredefinedQueryResultsNodesCache"] as List<NavNode>;
							if (null != childResultNavNodes && childResultNavNodes.Count > 0)
							{
								foreach (NavNode childResultNavNode in childResultNavNodes)
								{
									AddSearchNodeElement (dgnConnection.ECConnection, childResultNavNode);
								}
							}
						}	
					}
				}
			}
		}

		private void AddSearchNodeElement (RepositoryConnection connection, NavNode node)
		{
			IntPtr elementHandle = Utils.TryGetElementHandle_as_IntPtr (Utils.GetDgnRepositoryConnection (connection), node.Key.InstanceId);
			if (!AddNamedGroupItemsIfElementIsNamedGroup (elementHandle))
			{
				IntPtr ID64 = DgnECElementInfo.GetElementId64 (elementHandle); // we always use ID64 from ElemHandle
				if (!m_elements.ContainsKey (ID64))
					m_elements.Add (ID64, elementHandle);
			}
		}
		private static IEnumerable<IECInstance> ReadInstancesFromQuery (ECQuery query, DgnRepositoryConnection dgnConnection)
		{
			List<IECInstance> instances = new List<IECInstance> ();
			using (QueryResults qr = PersistenceServiceFactory.GetService ().ExecuteQuery (dgnConnection.ECConnection, query, 100, LoadModifiers.None, null))
			{
				if (null != qr)
					instances.AddRange (qr.ElementsInAllPages);
			}
			return instances;
		}

		private unsafe void CreateElementsFromInstanceList (IEnumerable<IECInstance> instances, DgnRepositoryConnection dgnConnection)
		{
			foreach (IECInstance instance in instances)
			{
				IntPtr elementHandle = IntPtr.Zero;
				ElementKey elementKey = null;
				if (NamedValueAccessor<ElementKeyAccessor, ElementKey>.TryGetFrom (instance, out elementKey))
				{
					// we directly create ElemHandle from ElementReference and ModelReference pointers
					ElemHandle* pElement = (ElemHandle*) Marshal.AllocHGlobal (sizeof (ElemHandle));
					*pElement = new ElemHandle (elementKey.ElementRef, elementKey.ElementModel);
					elementHandle = (IntPtr) pElement;
				}
				else
				{
					elementHandle = Utils.TryGetElementHandle_as_IntPtr (dgnConnection, instance.InstanceId);				
				}

				// a named group element is not selected itself, its member elements are selected instead
				if (!AddNamedGroupItemsIfElementIsNamedGroup (elementHandle))
				{
					IntPtr ID64 = DgnECElementInfo.GetElementId64 (elementHandle); // we always use ID64 from ElemHandle
					if (!m_elements.ContainsKey (ID64))
						m_elements.Add (ID64, elementHandle);
				}
			}
		}

		private void AddRelatedInstancesOptimized (IECClass thisClass, 
												   string thisInstanceId,
												   DgnRepositoryConnection dgnConnection, 
												   int nestingDepth, 
												   IDictionary<string, IECInstance> instances)
		{
			ECQuery selectedClassQuery = new ECQuery (thisClass);
			if (null != thisInstanceId)
				selectedClassQuery.WhereClause.Add (new ECInstanceIdExpression (new string [] { thisInstanceId }));
			selectedClassQuery.SelectClause.SelectAllProperties = false;

			if (0 < nestingDepth)
				QueryHelper.SelectLogicalChildInstances (selectedClassQuery, dgnConnection.ECConnection, false, 1);

			Dictionary<string, IECInstance> firstlevelInstances = new Dictionary<string, IECInstance> ();
			foreach (IECInstance instance in ReadInstancesFromQuery (selectedClassQuery, dgnConnection))
			{
				if (null == thisInstanceId) // a selected single instance is not added to the 'instances' collection
					instances.Add (instance.InstanceId, instance);

				CollectLogicalChildInstances (firstlevelInstances, instance, 1);
			}

			AddRelatedInstancesLevelByLevel (firstlevelInstances.Values, dgnConnection, nestingDepth - 1, instances);
		}

		private void AddRelatedInstancesLevelByLevel (IEnumerable<IECInstance> instancesFromQuery,
													  DgnRepositoryConnection dgnConnection, 
													  int nestingDepth, 
													  IDictionary<string, IECInstance> instances)
		{			
			if (0 < nestingDepth)
			{
				List<IECClass> ecClasses4NextQuery = new List<IECClass> ();
				List<string> instanceIds4NextQuery = new List<string> ();
				foreach (IECInstance instance in instancesFromQuery)
				{
					if (instances.ContainsKey (instance.InstanceId)) // check if this instance already included in collection
						continue;

					if (!ecClasses4NextQuery.Contains (instance.ClassDefinition))
						ecClasses4NextQuery.Add (instance.ClassDefinition);

					instanceIds4NextQuery.Add (instance.InstanceId);
				}

				if (0 != instanceIds4NextQuery.Count)
				{
					ECQuery nextLevelQuery = new ECQuery (ecClasses4NextQuery);
					nextLevelQuery.WhereClause.Add (new ECInstanceIdExpression (instanceIds4NextQuery.ToArray ()));
					nextLevelQuery.SelectClause.SelectAllProperties = false;
					QueryHelper.SelectLogicalChildInstances (nextLevelQuery, dgnConnection.ECConnection, false, 1);

					Dictionary<string, IECInstance> newInstances = new Dictionary<string, IECInstance> ();
					foreach (IECInstance instance in ReadInstancesFromQuery (nextLevelQuery, dgnConnection))
					{
						if (instances.ContainsKey (instance.InstanceId)) // precaution, as we have checks already in query construction
							continue;

						instances.Add (instance.InstanceId, instance);
						CollectLogicalChildInstances (newInstances, instance, 1);
					}
					AddRelatedInstancesLevelByLevel (newInstances.Values, dgnConnection, nestingDepth - 1, instances);
				}
			}
		}

		private static bool SchemaRequiresOptimizedQuery (IECSchema schema)
		{
			IECInstance displaySetting = schema.GetCustomAttributes ("ECBrowserDisplaySettings");
			if (null == displaySetting)
				return false;

			IECPropertyValue accessor = displaySetting ["OptimizePerformanceForComplexRelationships"];
			if (accessor.IsNull)
				return false;

			return (bool) accessor.NativeValue;
		}

		/// <summary>
		/// Callback function collecting the elements of a named group
		/// </summary>
		/// <param name="path">A root to child elements in the named group</param>
		/// <param name="groupP">not used here</param>
		/// <param name="index">not used here</param>
		/// <param name="args">not used here</param>
		public unsafe int GetElementsFromNamedGroup(DisplayPath* path, NamedGroup* groupP, int index, void* args)
		{
			if (null == m_elements)
				return 1; // stop here

			if (IntPtr.Zero == (IntPtr) path)
			{
				Utils.Log.warning ("DgnElementLocator::GetElementsFromNamedGroup: given path is null!");
				return 0; // continue
			}

			ElemHandle* pElement;
			int DPathElementNumber = 0;
			while (DPathElementNumber < mdlDisplayPath_getCount (path))
			{
				DgnModelRef* smpModel = mdlDisplayPath_getPathRoot (path);
                IElementRef* pElementRef = mdlDisplayPath_getElem (path, DPathElementNumber);

				if (IntPtr.Zero != (IntPtr) pElementRef && IntPtr.Zero != (IntPtr) smpModel)
				{
					pElement = (ElemHandle*) Marshal.AllocHGlobal (sizeof (ElemHandle));
					*pElement = new ElemHandle (pElementRef, smpModel);

					if (IntPtr.Zero != (IntPtr) pElement)
					{
						IntPtr elementHandle = (IntPtr) pElement;
						if (IntPtr.Zero != elementHandle)
						{
							IntPtr ID64 = DgnECElementInfo.GetElementId64 (elementHandle); // always use ID64 from ElemHandle
							if (!m_elements.ContainsKey (ID64))
								m_elements.Add (ID64, elementHandle);
						}
					}
				}
				else
				{
					Utils.Log.warning ("DgnElementLocator::GetElementsFromNamedGroup: can't evaluate element from DisplayPath!");
				}
				DPathElementNumber++;
			}
			return 0; // continue selection
		}
		#endregion
		#region Overrides
		/// <summary>
		/// The function check if item is supported: is connection to DGN EC Plugin.
		/// </summary>
		public override bool IsSupportedConnection (RepositoryConnection connection, IExtendedParameters extendedParameters)
		{
			if (null == connection) { throw ThrowingPolicy.Apply(new ArgumentNullException("connection")); }

			return "Bentley.DGNECPlugin" == connection.RepositoryIdentifier.ECPluginID;
		}

		/// <summary>
		/// The function check if item is supported: ECBrowser ECInstance item. 
		/// </summary>
		public override bool IsSupportedDisplayItem (RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
		{
			string itemTypeString = null;

			if (null == connection) { throw ThrowingPolicy.Apply(new ArgumentNullException("connection")); }
			if (null == displayItem) { throw ThrowingPolicy.Apply(new ArgumentNullException("displayItem")); }
			if (!IsSupportedConnection (connection, extendedParameters)) 
				return false;

			NamedValueAccessor<StandardDisplayItemType,string>.TryGetFrom (displayItem.ExtendedData, out itemTypeString);
			if (!string.IsNullOrEmpty(itemTypeString) && "ECInstance_Item" == itemTypeString)
				return true;

			return false;
		}

		/// <summary>
		/// Calculates dgn elements from IECInstance.
		/// </summary>
		public override unsafe IList<IntPtr> GetElement (RepositoryConnection connection, IECInstance ecInstance, IExtendedParameters extendedParameters)
		{
			if (null == connection)
				throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
			if (null == ecInstance)
				throw ThrowingPolicy.Apply(new ArgumentNullException("ecInstance"));

			DgnRepositoryConnection dgnConnection;
			string instanceId = ecInstance.InstanceId;

			// if valid string and it is persistent item id
			if (!string.IsNullOrEmpty(instanceId) && Utils.IsPersistentId (instanceId))
			{
				dgnConnection = Utils.GetDgnRepositoryConnection (connection);
				if (null == dgnConnection)
					return null;
				DgnModelRef* rootModel = dgnConnection.RootModel;
				if (0 != mdlModelRef_isActiveModel (rootModel) || IsModelReferencedByActiveModel (rootModel))
				{
					// find element via repository and persistent element id
					IntPtr elementHandle = Utils.TryGetElementHandle_as_IntPtr (dgnConnection, instanceId);
					if (IntPtr.Zero == elementHandle)
						return null;

					IDictionary<IntPtr, IntPtr> intPtrList = m_elements;
					if (null == intPtrList)
						m_elements = new Dictionary<IntPtr, IntPtr> ();
					else
						intPtrList.Clear ();

					if (!AddNamedGroupItemsIfElementIsNamedGroup (elementHandle))
					{
						IntPtr ID64 = DgnECElementInfo.GetElementId64 (elementHandle); // we always use ID64 from ElemHandle
						if (!m_elements.ContainsKey (ID64))
							m_elements.Add (ID64, elementHandle);
					}
					return new List<IntPtr> (m_elements.Values);
				}
			}
			return null;
		}

		/// <summary>
		/// Calculates dgn elements from ECBrowser's display item (ECInstanceItem, ECClass item or predefined search node).
		/// </summary>
		public override unsafe IList<IntPtr> GetElement (RepositoryConnection connection, AUIDisplayItem displayItem, IExtendedParameters extendedParameters)
		{
			string itemTypeString = null;
			if (null == connection)
				throw ThrowingPolicy.Apply(new ArgumentNullException("connection"));
			if (null == displayItem)
				throw ThrowingPolicy.Apply(new ArgumentNullException("displayItem"));

			if (!NamedValueAccessor<StandardDisplayItemType,string>.TryGetFrom (displayItem.ExtendedData, out itemTypeString))
				return null;
			if ("ECInstance_Item" != itemTypeString && "ECClass_Item" != itemTypeString && "ECBrowserSearchRoot_Item" != itemTypeString)
				return null;

			IDictionary<IntPtr, IntPtr> intPtrList = m_elements;
			if (null == intPtrList)
				m_elements = new Dictionary<IntPtr, IntPtr> ();
			else
				intPtrList.Clear ();

			DgnRepositoryConnection dgnConnection = Utils.GetDgnRepositoryConnection (connection);
			if (null == dgnConnection)
				return null;
			DgnModelRef* rootModel = dgnConnection.RootModel;
			if (0 == mdlModelRef_isActiveModel (rootModel) && !IsModelReferencedByActiveModel (rootModel))
				return null;

			IECClass thisClass = null;
			if ("ECBrowserSearchRoot_Item" != itemTypeString)
			{
				IECSchema schema = GetSchema (dgnConnection.ECConnection, displayItem.Key.SchemaName);
				if (null == schema)
					return null;

				thisClass = schema [displayItem.Key.ClassName];
				if (null == thisClass)
					return null;
			}

			DisplaySettingsData displaySettings;
			if (extendedParameters.ContainsKey (DisplaySettingsData.ExtendedParametersKey))
				displaySettings = (DisplaySettingsData) extendedParameters [DisplaySettingsData.ExtendedParametersKey];
			else
				displaySettings = new DisplaySettingsData ();
			int nestingDeph = displaySettings.NestingDeph;
			if (displaySettings.UnlimitedNestingDeph)
				nestingDeph = DgnElementLocator.MAX_NESTING_DEPH;

			if ("ECInstance_Item" == itemTypeString)
			{
				string instanceId = displayItem.Key.InstanceId;
				if (!string.IsNullOrEmpty(instanceId) && Utils.IsPersistentId (instanceId))
				{
					// find element via repository and persistent element id
					IntPtr elementHandle = Utils.TryGetElementHandle_as_IntPtr (dgnConnection, instanceId);
					if (IntPtr.Zero == elementHandle)
						return null;
					if (!AddNamedGroupItemsIfElementIsNamedGroup (elementHandle))
					{
						IntPtr ID64 = DgnECElementInfo.GetElementId64 (elementHandle); // we always use ID64 from ElemHandle
						if (!m_elements.ContainsKey (ID64))
							m_elements.Add (ID64, elementHandle);
					}
					if (displaySettings.AddRelatedChildElements)
						this.AddRelatedElements (thisClass, instanceId, dgnConnection, nestingDeph);
				}
				else
				{
					return null;
				}
			}
			else if (displaySettings.AddClassChildElements && "ECClass_Item" == itemTypeString)
			{
				this.AddClassElements (thisClass, dgnConnection, displaySettings.AddRelatedChildElements ? nestingDeph : 0);
			}
			else if ("ECBrowserSearchRoot_Item" == itemTypeString)
			{
				this.AddSearchNodeElements (dgnConnection, displayItem, (displaySettings.AddRelatedChildElements ? nestingDeph : 0), extendedParameters);
			}
			return new List<IntPtr> (m_elements.Values);
		}
		#endregion
	}
	#endregion
}
