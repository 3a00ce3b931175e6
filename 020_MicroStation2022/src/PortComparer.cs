/*
 * Orders port instances by their integer PORT_SEQUENCE_NUMBER property so that port lists can be
 * sorted with ArrayList.Sort.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using Bentley.EC;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Geometry;
using Bentley.Windowing;
using Bentley.Interop.MicroStationDGN;


namespace Bentley.Plant.Utilities
{
	//Comparer class instance for sorting on the basis of Port Sequence Number
	public class PortComparer : IComparer
	{
		/// <summary>
		/// Higher sequence numbers sort first. For ports 1 and 3, Compare returns 1, which places
		/// port 1 after port 3.
		/// </summary>
		public int Compare(Object x, Object y)
		{
			IECInstance firstPort = x as IECInstance;
			int firstInt = firstPort["PORT_SEQUENCE_NUMBER"].IntValue;

			IECInstance secondPort = y as IECInstance;
			int secondInt = secondPort["PORT_SEQUENCE_NUMBER"].IntValue;

			//Compare the PORT_SEQUENCE_NUMBER
			if (secondInt == firstInt)
				return 0;
			else if (secondInt > firstInt)
				return 1;
			else
				return -1;
		}
	}
}
