namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// The ids under which customize data is stored in dgnlibs: the application id, the minor id of each kind of
	/// data (its XAttribute handler id is MdlAppId/minor id) and the type-66 element type of the data nodes.
	/// </summary>
	public enum CustomizeDataValues
	{
		MdlAppId					= 22832,
		ElementTemplateMinorId		= 1,
		ToolBoxMinorId				= 3,
		TaskMinorId					= 4,
		MainTaskMinorId				= 5,
		MenuMinorId					= 6,
		ContextMenuMinorId			= 7,
		ViewPopupMenuMinorId		= 8,
		TentativePopupMenuMinorId	= 9,
		Type66NodeType				= 66,
	}
}
