using System;
using System.Runtime.InteropServices;

using Bentley.ECSystem;

using Bentley.ECObjects;
using Bentley.ECObjects.Schema;	//for IECSchema, IECClass
using Bentley.ECObjects.Instance; //for IECInstance

using Bentley.ECPlugin.Common;

using Bentley.Logging;
using Bentley.Exceptions;

using Bentley.Ustn;
using Bentley.Ustn.Element;

namespace Bentley.DGNECPlugin
	{
	class RelatedElementKey
		{
		ElementKey m_elementKey;
		/// <summary>
		/// Either may be null. OrderId and NamedRelation then return null.
		/// </summary>
		ExtendedRelationshipData m_extendedRelationshipData;	// Relationship/Order
		
		public RelatedElementKey (ElementKey elementKey, ExtendedRelationshipData extendedRelationshipData)
			{
			m_elementKey = elementKey;
			m_extendedRelationshipData = extendedRelationshipData;
			}
		
		public ElementKey ElementKey { [System.Diagnostics.DebuggerStepThrough] get { return m_elementKey; } }
		
		public Object OrderId
			{
			get
				{
				if (null == m_extendedRelationshipData)
					return null;
		
				return m_extendedRelationshipData.OrderHandle;
				}
			}
		
		public string NamedRelation
			{
			get
				{
				if (null == m_extendedRelationshipData)
					return null;
				
				return m_extendedRelationshipData.NameHandle;
				}
			}
		}

	partial class DgnModelRefWrapper
		{
		static ILogger s_log = Bentley.ECSystem.Logging.LoggerManager.CreateLogger ("DgnECPlugin.DgnModelRefWrapper");
		unsafe DgnModelRef* m_rootModelP;
		bool m_isWorkDgnFile;

		/// <summary>
		/// Constructor for DgnModelRefWrapper class
		/// </summary>
		/// <param name="modelRef">Root DgnModelRef</param>
		internal unsafe DgnModelRefWrapper (DgnModelRef* modelRef)
			{
			m_rootModelP = modelRef;
			}

		/// <summary>
		/// Constructor for DgnModelRefWrapper class
		/// </summary>
		/// <param name="cache">DgnCache.  Must be a root model cache</param>
		internal unsafe DgnModelRefWrapper (DgnCache* cache)
			{
			DgnFile* dgnFile = Module1.dgnCache_getDgnFile (cache);
			DgnModelRef* modelRef = Module1.mdlModelRef_findFromCacheInFile (cache, dgnFile);
			m_rootModelP = modelRef;
			Utils.Assert (null != modelRef);	// Search found a DgnModelRef that uses the specified cache!
			}

		/// <summary>
		/// Constructor for DgnModelRefWrapper class
		/// </summary>
		internal unsafe DgnModelRefWrapper ()
			{
			m_rootModelP = Module1.mdlModelRef_getActive ();
			}

		/// <summary>
		/// Calls mdlWorkDgn_closeFile if appropriate
		/// </summary>
		internal unsafe void Close ()
			{
			if (m_isWorkDgnFile)
				Module1.mdlWorkDgn_closeFile (m_rootModelP);
			}

		/// <summary>
		/// Root DgnModelRef
		/// </summary>
		internal unsafe DgnModelRef* RootModel
			{
			get
				{
				return m_rootModelP;
				}
			}

		/// <summary>
		/// True if the current model is the active model 
		/// </summary>
		internal unsafe bool IsActiveModel
			{
			[return: MarshalAs (UnmanagedType.U1)]
			get
				{
				// Compared with the active model at each call, so the result can change while this
				// wrapper lives.
				return (m_rootModelP == Module1.mdlModelRef_getActive ());
				}
			}

		/// <summary>
		/// Returns true if the root model is read-only.
		/// </summary>
		internal unsafe bool IsReadOnly
			{
			[return: MarshalAs (UnmanagedType.U1)]
			get
				{
				// Only a return value of exactly 1 counts as read-only.
				return (1 == Module1.mdlModelRef_isReadOnly (m_rootModelP));
				}
			}

		/// <summary>
		/// True if we are working with the InResourceFile work dgn file 
		/// </summary>
		internal bool IsWorkDgnFile
			{
			[return: MarshalAs (UnmanagedType.U1)]
			get
				{
				return m_isWorkDgnFile;
				}
			}
		} // class DgnModelRefWrapper
	} // namespace
