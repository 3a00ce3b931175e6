/*
 * Holds the data for disconnecting two ports: a component, a connect point number and a location
 * for each side. It does no work itself, and callers fill in every property.
 */
using Bentley.Geometry;

namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// A helper class to organize information about ports that should be disconnected.
	/// </summary>
	public class DisconnectOrder
	{
		private IBMECObject _componentA;
		private int _cpNumberA;
		private DPoint3d _locationA;
		private IBMECObject _componentB;
		private int _cpNumberB;
		private DPoint3d _locationB;

		/// <summary>
		/// The constructor sets nothing, so the components stay null, the numbers stay 0 and the
		/// locations keep their struct default until they are assigned.
		/// </summary>
		public DisconnectOrder()	{	}

		public IBMECObject ComponentA { get { return _componentA; } set { _componentA = value; } }
		public int CPNumberA { get { return _cpNumberA; } set { _cpNumberA = value; } }
		public DPoint3d LocationA { get { return _locationA; } set { _locationA = value; } }
		public IBMECObject ComponentB { get { return _componentB; } set { _componentB = value; } }
		public int CPNumberB { get { return _cpNumberB; } set { _cpNumberB = value; } }
		public DPoint3d LocationB { get { return _locationB; } set { _locationB = value; } }
	}
}
