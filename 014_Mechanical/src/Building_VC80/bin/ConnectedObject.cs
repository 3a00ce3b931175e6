/*
 * Holds the auto-fitting result and the closest port for a connection, next to an enumeration that
 * grades how two ports compare.
 */
namespace Bentley.Building.Mechanical.Api
{
	using Bentley.Building.Mechanical.Components;
    using Bentley.ECObjects.Instance;
    using Bentley.Geometry;

	enum PortCompare
	{
        PORTCOMPARE_Identical = 0,
        PORTCOMPARE_EqualType = 1,
        PORTCOMPARE_Unequal   = 2

	}

	class ConnectedObject
	{
		private AutoFittingResult	_afResult;
		private Port				_port1;
		private Port				_port2;
	
			
			public ConnectedObject()
			{
				_afResult	= null;
				_port1	= null;
				_port2	= null;
			}

			public AutoFittingResult AFResult
			{
				get { return _afResult; }
				set { _afResult = value; }
			}

			/// <summary>
			/// Reads and writes the first port field.
			/// </summary>
			public Port ClosestPort
			{
				get { return _port1; }
				set { _port1 = value; }
			}
	}
}
