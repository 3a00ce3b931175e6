using System;
using System.Collections;
using System.Windows.Forms;
using Bentley.EC;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.EC.Persistence;
using Bentley.EC.Persistence.Query;
using Bentley.Geometry;

namespace Bentley.Plant.Utilities
{
	// Helper class for keeping track of instance settings for components visited during port matching
	internal class ComponentData
	{
		public IECInstance Component;
		public ArrayList Ports;
		public bool Processed;

		public ComponentData(IECInstance component, ArrayList ports)
		{
			Component = component;
			Ports = ports;

			//Sort the Ports as per the PORT_SEQUENCE_NUMBER
			PortComparer comparer = new PortComparer();
			// Sorts the caller's list in place, so the list passed in is reordered too.
			// PortComparer puts higher sequence numbers first.
			Ports.Sort(comparer);
		}
	}
}
