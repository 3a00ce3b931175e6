namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// The kinds of detailing symbol that have an active style; the drawing elements run from SmallestDrawingElement
	/// to LargestDrawingElement.
	/// </summary>
	public enum DetailSymbolStyleTypes
	{
		detailSymbol			= 0,
		Section					= 1,
		Detail					= 2,
		Elevation				= 3,
		Plan					= 4,
		InteriorElevation		= 5,
		DrawingView				= 6,
		TitleText				= 7,
		SmallestDrawingElement	= Section,
		LargestDrawingElement	= TitleText,
	}
}
