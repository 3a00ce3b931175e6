namespace Bentley.DGNECPlugin
	{
	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Extended ECRelationship related data.
	/// </summary>
	///---------------------------------------------------------------------------------------
	public class ExtendedRelationshipData
		{
		/// <summary>
		/// Either handle may be null. The one-argument constructor never sets m_name.
		/// </summary>
		private object m_order;
		private string m_name;

		///---------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs an ExtendedRelationshipData object with the specified
		/// ordering and named handle arguments.
		/// </summary>
		/// <param name="order">The ordering handle.</param>
		/// <param name="name">The named handle.</param>
		///---------------------------------------------------------------------------------------
		public ExtendedRelationshipData (object order, string name)
			{
			m_order = order;
			m_name = name;
			}

		///---------------------------------------------------------------------------------------
		/// <summary>
		/// Constructs an ExtendedRelationshipData object with the specified
		/// ordering handle argument.
		/// </summary>
		/// <param name="order">The ordering handle.</param>
		///---------------------------------------------------------------------------------------
		public ExtendedRelationshipData (object order)
			{
			// m_name is left null, so NameHandle returns null for objects built with only an order
			// handle.
			m_order = order;
			}

		///---------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the order handle.
		/// </summary>
		///---------------------------------------------------------------------------------------
		public object OrderHandle
			{
			get	{return m_order;}
			}

		///---------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the name handle.
		/// </summary>
		///---------------------------------------------------------------------------------------
		public string NameHandle
			{
			get	{return m_name;}
			}
		}

	}
