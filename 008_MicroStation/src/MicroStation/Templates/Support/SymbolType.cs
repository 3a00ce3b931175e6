namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// The kind of a detailing symbol element.
	/// </summary>
	public enum SymbolType
	{
		detailSymbol			= 0,
		SectionDetail			= 1,
		Detail					= 2,
		ElevationDetail			= 3,
		PlanDetail				= 4,
		InteriorElevationDetail	= 5,
		DrawingView				= 6,
		TitleAndUnderline		= 7,
	}
}
