namespace Bentley.MicroStation.Templates.Support
{
	// How a named tool runs.
	public enum ToolType
	{
		StandardSingleStep = 0,
		StandardMultiStep = 1,
	}
}
