namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// For rectangular gas ports, typically for rectangular ductwork.
	/// </summary>
	public class RectangularGasPort : NonRoundGasPort
	{
		/// <summary>
		/// Hands the base the RECTANGULAR_GAS_PORT name; this alone sets it apart from the oval
		/// port.
		/// </summary>
		public RectangularGasPort() : base("RECTANGULAR_GAS_PORT") { }
	}
} // end MEC namespace
