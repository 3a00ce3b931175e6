namespace Bentley.MicroStation.Templates.Support
{
	// The kinds of active point, in the order of the point-type list.
	public enum DRCActivePoint
	{
		Element = 0,
		Character = 1,
		Cell = 2,
	}
}
