using Bentley.MicroStation;
using Bentley.MicroStation.InteropServices;
using Bentley.Ustn;
using Bentley.Ustn.Element;


using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;


namespace Bentley.DGNECPlugin
	{
	/// <summary>
	/// Represents the information related to a change of a relationship between 2 elements of a repository.
	/// </summary>
	public class ECXRelationshipRootChangedArgs
		{
		Bentley.Ustn.Element.IDependencyHandler.ChangeStatus	m_changeStatus;
		/// <summary>
		/// Native pointers are kept exactly as given; nothing here copies or releases them.
		/// </summary>
		unsafe DgnModelRef* m_thisModelRef;
		unsafe IElementRef*	m_thisElementRef;
		string m_thisLocalKey;
		unsafe IElementRef*	m_rootElementRef;
		string	m_rootLocalKey;
		int		m_homeModelId;
		DirectedRelationship m_relation;
		string m_name;
		string m_pathString;

		/// <summary>
		/// This overload leaves Name null.
		/// </summary>
		internal unsafe ECXRelationshipRootChangedArgs
			(
			IDependencyHandler.ChangeStatus changeStatus,
			DgnModelRef* thisModelRef,
			IElementRef* thisElementRef,
			string thisLocalKey,
			int modelId,
			IElementRef* rootElementRef,
			string rootLocalKey,
			DirectedRelationship relation,
			PersistentElementPath* path
			)
			{
			m_changeStatus = changeStatus;
			m_thisModelRef = thisModelRef;
			m_thisElementRef = thisElementRef;
			m_thisLocalKey = thisLocalKey;
			m_rootElementRef = rootElementRef;
			m_rootLocalKey = rootLocalKey;
			// The model id passed in is what HomeModelId reports.
			m_homeModelId = modelId;
			m_relation = relation;

			// The path is turned into a human-readable string now, so no pointer to it is kept.
			m_pathString = Utils.StringFromPEP( (int)PepStringFormat.HUMAN_READABLE_CHAR, path );
			}

		internal unsafe ECXRelationshipRootChangedArgs
			(
			IDependencyHandler.ChangeStatus changeStatus,
			DgnModelRef* thisModelRef,
			IElementRef* thisElementRef,
			string thisLocalKey,
			int modelId,
			IElementRef* rootElementRef,
			string rootLocalKey,
			string name,
			DirectedRelationship relation,
			PersistentElementPath* path
			)
			{
			m_changeStatus = changeStatus;
			m_thisModelRef = thisModelRef;
			m_thisElementRef = thisElementRef;
			m_thisLocalKey = thisLocalKey;
			m_rootElementRef = rootElementRef;
			m_rootLocalKey = rootLocalKey;
			m_homeModelId = modelId;
			m_relation = relation;
			m_name = name;
			m_pathString = Utils.StringFromPEP( (int)PepStringFormat.HUMAN_READABLE_CHAR, path );
			}

		/// <summary>
		/// Gets the status of the change. It states the type of change (update, insert, delete)
		/// </summary>
		public Bentley.Ustn.Element.IDependencyHandler.ChangeStatus ChangeStatus
			{
			get
				{
				return m_changeStatus;
				}
			}

		/// <summary>
		/// Gets the model in which reside the updated persistent element path.
		/// </summary>
		public int HomeModelId
			{
			get
				{
				return m_homeModelId;
				}
			}

		/// <summary>
		/// Gets the DgnModelRefP of the updated element (the parent element of the directed relationship).
		/// </summary>
		public unsafe DgnModelRef* ThisModelRef
			{
			get
				{
				return m_thisModelRef;
				}
			}

		/// <summary>
		/// Gets the ElementRefP of the updated element.
		/// </summary>
		public unsafe IElementRef* ThisElementRef
			{
			get
				{
				return m_thisElementRef;
				}
			}

		/// <summary>
		/// Gets the root ElementRefP of the relation instance being changed.
		/// </summary>
		public unsafe IElementRef* RootElementRef
			{
			get
				{
				return m_rootElementRef;
				}
			}

		/// <summary>
		/// Gets the local key of the updated element.
		/// </summary>
		public string ThisLocalKey
			{
			get
				{
				return m_thisLocalKey;
				}
			}

		/// <summary>
		/// The persistent element path string that represents the new type or the removed relationship.
		/// </summary>
		public string PathString
			{
			get
				{
				return m_pathString;
				}
			}

		/// <summary>
		/// Gets the local key of the destination persistent path of the relationship.
		/// </summary>
		public string RootLocalKey
			{
			get
				{
				return m_rootLocalKey;
				}
			}

		/// <summary>
		/// Gets the relationship whose persistent path changed.
		/// </summary>
		public DirectedRelationship	DirectedRelation
			{
			get
				{
				return m_relation;
				}
			}

		/// <summary>
		/// Gets the name given at construction, or null when the overload without a name was used.
		/// </summary>
		public string Name
			{
			get
				{
				return m_name;
				}
			}		}
}
