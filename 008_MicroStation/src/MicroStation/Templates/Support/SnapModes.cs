namespace Bentley.MicroStation.Templates.Support
{
	// The snap modes a tool's settings set.
	public enum SnapModes
	{
		Nearest = 1,
		Keypoints = 2,
	}
}
