namespace Bentley.MicroStation.Templates.Support
{
	// The kinds of bitmap a menu icon is drawn from.
	public enum MDLDialogBitmapTypes
	{
		SystemFont = 0,
		Bitmap = 1,
	}
}
