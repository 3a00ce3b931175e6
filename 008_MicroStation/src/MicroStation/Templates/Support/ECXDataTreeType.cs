namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// The customize data trees the TemplateExtensionManager keeps, by kind of data.
	/// </summary>
	public enum ECXDataTreeType
	{
		ElementTemplates	= 0,
		ToolBoxes			= 1,
		Tasks				= 2,
		MainTasks			= 3,
		Menus				= 4,
		ContextMenus		= 5,
		ViewPopupMenus		= 6,
		TentativePopupMenus	= 7,
	}
}
