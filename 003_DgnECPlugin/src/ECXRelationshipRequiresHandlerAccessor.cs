namespace Bentley.DGNECPlugin
	{
	using Bentley.Collections;

	///---------------------------------------------------------------------------------------
	/// <summary>
	/// Accessor used to store information on an ECRelationship indicating whether or not the
	/// relationship requires a handler.
	/// </summary>
	///---------------------------------------------------------------------------------------
	public class ECXRelationshipRequiresHandlerAccessor : NamedValueAccessor<ECXRelationshipRequiresHandlerAccessor, bool>
		{
		}
	}
