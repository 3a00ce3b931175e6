namespace Bentley.MicroStation.Templates.Support
{
	// The dimension a tool or task is offered in (0: any).
	public enum ToolTaskTypeFilter
	{
		NoFilter = 0,
		TwoD = 2,
		ThreeD = 3,
	}
}
