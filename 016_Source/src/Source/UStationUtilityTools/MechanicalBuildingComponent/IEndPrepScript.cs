using System.Collections.Generic;
using Bentley.ECObjects.Instance;
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// Provides a concrete interface to manipulating the End Preparation part for a mechanical
	/// component
	/// </summary>
    public interface IEndPrepScript
    {
		/// <summary>
		/// Initiates the connection to the EndprepTypeInstance and the dependent mechanical
		/// component variables
		/// </summary>
        void Setup ();

		/// <summary>
		/// Commences the bulk of the work, creating all the commands directives that
		/// will ultimately create the 3d representation of the End Prep in MicroStation
		/// </summary>
		/// <returns>List of ElementHolder type of functions</returns>
        List<ElementHolder> Create3DElements();

		/// <summary>
		/// Returns the relative Origin for the End Prep based upon the source mechanical
		/// components data such as Engagement Length, Dimensional naming last-used convention
		/// and creation traits.
		/// </summary>
		/// <returns></returns>
        DPoint3d GetDrawOrigin();

		/// <summary>
		/// Read/Write access to the End Prep class instance
		/// </summary>
		IECInstance TypeInstance {get; set;}

		/// <summary>
		/// Read/Write access to the Port supporting the End Prep
		/// </summary>
		Port SourcePort { get; set;}

		/// <summary>
		/// Read Only amount of engagement of the End Prep instance
		/// </summary>
		double EngagementLength       { get; }

		/// <summary>
		/// Read/Write amount of length from the End Prep to reaching the main body of the mechanical component
		/// </summary>
		double EndPrepLength        { get; set; }
		
		/// <summary>
		/// Read/Write access to the diameter of the End Prep
		/// </summary>
		double EndPrepDiameter        { get; set; }

		/// <summary>
		/// Read/Write amount of insulation required for the End Prep instance
		/// </summary>
		double Insulation              { get; set; }

		/// <summary>
		/// Read access to the End Prep instance's orientation
		/// </summary>
		DMatrix3d EndPrepOrientation  { get; }
	}
}
