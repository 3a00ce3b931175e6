namespace Bentley.MicroStation.Templates.Support
{
	// When a tool's label shows in the cursor halo.
	public enum AttributeToolDisplayInHaloValue
	{
		NeverShowHaloLabel = 0,
		AlwaysShowHaloLabel = 1,
	}
}
