namespace Bentley.MicroStation.Templates.Support
{
	// The customize data handler whose rows hold only the tool-box entries (the tool-box tree's handler minor id).
	public enum HandlerMinorId
	{
		deleteRow = (int)CustomizeDataValues.ToolBoxMinorId,
	}
}
