/*
 * Filters EC deserialization of element XAttributes by schema, class and property, and forwards
 * each deserialized instance to a delegate. InstanceIndexingFilter relies on a call order:
 * AcceptableItem records an element reference and local key, then the next AcceptableClass indexes
 * that item through DgnModelIndexer, clears it and returns false so no instance is built.
 * TraversalAllElementsFilter rejects every schema, class and property, only adding each schema it
 * sees to a caller-supplied dictionary. CallbackForwarder keeps per-element context and, on each
 * callback, sets the instance id and local key before calling the delegate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Bentley.MicroStation.InteropServices;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Exceptions;


using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;


namespace Bentley.DGNECPlugin
	{
	/// <summary>
	/// Privately used with InstanceNavigatorNodes
	/// </summary>
	internal class InstanceIndexingFilter : IECDeserializationFilter, IXAttributeTraverseFilter, IIndexItemFilter, IIndexSharedCellItemFilter
		{
		PersistenceStrategy m_strategy;
		DgnModelIndexer m_dgnModelIndexer;

		/// <summary>
		/// Together with m_lastElementRef, holds the item recorded by AcceptableItem until
		/// AcceptableClass uses it; an empty key and a null pointer mean no item is pending.
		/// </summary>
		string m_lastLocalKey;
		string	m_sharedCellLocalKeyId;
		unsafe IElementRef* m_lastElementRef;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strategy"></param>
		/// <param name="dgnModelIndexer"></param>
		public unsafe InstanceIndexingFilter( PersistenceStrategy strategy, DgnModelIndexer dgnModelIndexer )
			{
			if (null == strategy)
				throw ThrowingPolicy.Apply( new ArgumentNullException("strategy") );

			if (null == dgnModelIndexer)
				throw ThrowingPolicy.Apply( new ArgumentNullException("dgnModelIndexer") );

			m_strategy			= strategy;
			m_dgnModelIndexer	= dgnModelIndexer;

			m_lastLocalKey		= string.Empty;
			m_lastElementRef	= null;
			}

		/// <summary>
		/// See <see cref="IIndexSharedCellItemFilter" /> for more details.
		/// </summary>
		/// <param name="sharedCellLocalKeyId"></param>
		public virtual void SetSharedCellLocalKeyId (String sharedCellLocalKeyId)
			{
			m_sharedCellLocalKeyId = sharedCellLocalKeyId;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual unsafe bool AcceptableItem (IElementRef* elementRef, string localKey)
			{
			// Recording this pair is what lets the following AcceptableClass call index the item
			// instead of deserializing it; returning true keeps the traversal going.
			m_lastElementRef = elementRef;
			m_lastLocalKey = localKey;

			return true;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual bool AcceptableSchema (IECSchema schema)
			{
			// Schema acceptance is decided entirely by the persistence strategy.
			return m_strategy.SupportsSchema( schema );
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual unsafe bool AcceptableClass (IECSchema schema, string className)
			{
			if (null == schema)
				throw ThrowingPolicy.Apply( new ArgumentNullException("schema") );

			if (string.IsNullOrEmpty( className ))
				throw ThrowingPolicy.Apply( new ArgumentNullException("className") );

			IECClass ecClass = schema[className];
			// An unknown class name is logged and rejected rather than thrown.
			if (ecClass == null)
			{
				DgnECRepository.Log.error ("In InstanceIndexingFilter::AcceptableClass, ECClass named \"" + className + "\" was not found in ECSchema \"" +schema.FullName+ "\".");
				return false;
			}

			// Indexing needs both a pending reference and a non-empty key; otherwise control falls
			// through to the normal deserialization path.
			if ((null != m_lastElementRef) && (!string.IsNullOrEmpty( m_lastLocalKey )))
				{
				// m_lastLocalKey can be empty if the m_lastElementRef represents a shared cell model
				m_dgnModelIndexer.IndexItem( ecClass, m_lastElementRef, m_lastLocalKey );	

				// Clearing makes each recorded item indexed only once; a second AcceptableClass
				// with no new AcceptableItem returns true.
				m_lastLocalKey = string.Empty;
				m_lastElementRef = null;

				// No need to create and marshal an instance over. Let the caller know ...
				return false;
				}

			// Reaching here means nothing was pending, so the caller builds the instance normally;
			// the warning is written only when that severity is enabled.
			if (Utils.Log.isSeverityEnabled (Logging.SEVERITY.LOG_WARNING))
				Utils.Log.warning( "Custom PersistenceStrategy \"" + m_strategy.ToString() + "\" call filter methods, but does not support performace improvements for indexing. Look at: IIndexItemFilter");

			return true;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual bool AcceptableProperty (IECNamedValueContainer container, string propertyName)
			{
			// Properties are always rejected.
			return false;
			}
		}

	internal class TraversalAllElementsFilter : IECDeserializationFilter
		{
		public IDictionary<IECSchema, object> m_discoveredSchemas;
		public TraversalAllElementsFilter (IDictionary<IECSchema, object>  discoveredSchemas)
			{
			m_discoveredSchemas = discoveredSchemas;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual bool AcceptableSchema (IECSchema schema)
			{
			// The dictionary serves as a set with null values; the check keeps a schema seen again
			// from being added twice.
			if (!m_discoveredSchemas.ContainsKey(schema))
				{
				m_discoveredSchemas.Add (schema, null);
				}
			// Rejecting every schema means nothing is deserialized; the traversal only discovers
			// schemas.
			return false;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual bool AcceptableClass (IECSchema schema, string className)
			{
			return false;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public virtual bool AcceptableProperty (IECNamedValueContainer container, string propertyName)
			{
			return false;
			}
		}

	internal class TraverseAllElementsCallbackForwarder
		{
		private Bentley.Collections.IExtendedParameters m_extendedParameters;

		public TraverseAllElementsCallbackForwarder(Bentley.Collections.IExtendedParameters extendedParameters)
			{
			m_extendedParameters = extendedParameters;
			}
		}

	internal class CallbackForwarder
		{
		private TraverseECInstancesDelegate m_delegate;
		private DgnRepositoryConnection m_connection;
		private Bentley.Collections.IExtendedParameters m_extendedParameters;
		private LoadModifiers m_loadModifiers;
		private unsafe IElementRef* m_elRef;
		private unsafe DgnModelRef* m_modelRef;
		private object m_userObj;
		private string m_localKey;

		public unsafe CallbackForwarder (IElementRef* elRef, DgnModelRef* modelRef, string localKey, TraverseECInstancesDelegate @delegate,
                            DgnRepositoryConnection connection, LoadModifiers loadModifiers, Bentley.Collections.IExtendedParameters extendedParameters, object userObj)
			{
			m_delegate = @delegate;
			m_connection = connection;
			m_extendedParameters = extendedParameters;
			m_loadModifiers = loadModifiers;
			m_elRef = elRef;
			m_modelRef = modelRef;
			m_userObj = userObj;
			m_localKey = localKey;
			}

		[return: MarshalAs (UnmanagedType.I1)]
		public unsafe bool Callback (IECInstance instance, IntPtr xAttrPtr, object locateSchemaContext)
			{
			// The XAttribute id is read from the native iterator passed as an IntPtr.
			uint xAttrId = Utils.XAttributeIterGetId( (ElemHandle.XAttributeIter*) xAttrPtr.ToPointer() );
			// With no connection, the instance keeps whatever id it already had.
			if (m_connection != null)
				{
				// An empty stored key means the instance is identified by its XAttribute id;
				// otherwise the stored local key is used.
				if (string.IsNullOrEmpty( m_localKey ))
					instance.InstanceId = Utils.CreateInstanceIdFromECXAttrId( m_connection, m_elRef, m_modelRef, xAttrId );
				else
					instance.InstanceId = Utils.CreateInstanceId( m_connection, m_modelRef, m_elRef, m_localKey );
				}

			string localKey;
			// The same rule picks the local key passed on, for example a key built from xAttrId
			// when m_localKey is empty.
			if (string.IsNullOrEmpty( m_localKey ))
				localKey = ECXAttributesManager.BuildLocalKey( xAttrId );
			else
				localKey = m_localKey;

			InstanceArgs args = new InstanceArgs
				(
				m_connection, m_modelRef, m_elRef, localKey,
				instance, m_extendedParameters
				);

			// The delegate's result is returned unchanged to the traversal.
			return m_delegate( args, m_loadModifiers, m_userObj );
			}
		}
	}
