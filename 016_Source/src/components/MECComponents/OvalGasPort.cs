namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// For flat oval gas ports, typically for flat oval ductwork.
	/// </summary>
	public class OvalGasPort : NonRoundGasPort
	{
		/// <summary>
		/// Hands the base the OVAL_GAS_PORT name; this alone sets it apart from the rectangular
		/// port.
		/// </summary>
		public OvalGasPort() : base("OVAL_GAS_PORT") { }
	}
} // end MEC namespace
