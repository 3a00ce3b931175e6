namespace Bentley.Building.Mechanical.Components
{
	/// <summary>
	/// A simple helper class to specify the expected order to connect ports up in when placing
	/// a length of pipe or duct.
	/// </summary>
	public class ConnectingOrder
	{
		/// <summary>
		/// Each component pairs with the CP number on the same side. Components start null and
		/// numbers start at 0 until a caller sets them.
		/// </summary>
		private IBMECObject _componentA;
		private int _cpNumberA;
		private IBMECObject _componentB;
		private int _cpNumberB;
		private double _flowRateAIn;
		private double _flowRateAOut;

		public ConnectingOrder()
		{
			// Both flow rates start at zero, so an order built without setting them carries no
			// flow.
			_flowRateAIn = 0;
			_flowRateAOut = 0;
		}

		public IBMECObject ComponentA { get { return _componentA; } set { _componentA = value; } }
		public int CPNumberA { get { return _cpNumberA; } set { _cpNumberA = value; } }
		public IBMECObject ComponentB { get { return _componentB; } set { _componentB = value; } }
		public int CPNumberB { get { return _cpNumberB; } set { _cpNumberB = value; } }
		public double FlowRateAIn { get { return _flowRateAIn; } set { _flowRateAIn = value; } }
		public double FlowRateAOut { get { return _flowRateAOut; } set { _flowRateAOut = value; } }
	}
}
