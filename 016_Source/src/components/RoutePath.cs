/*
 * Records one route as an ordered list of connecting orders, with a path length and a sort index
 * that are stored exactly as callers set them.
 */
using System.Collections.Generic;

namespace Bentley.Building.Mechanical.Components
{
	public class RoutePath
	{
		private List<ConnectingOrder> _connectingOrderList;
		private double _pathLength;
		private int _sortByLengthIndex;

		public RoutePath() { _connectingOrderList = new List<ConnectingOrder>(); }

		public List<ConnectingOrder> ConnectingOrderList { get { return _connectingOrderList; } }
		public double PathLength { get { return _pathLength; } set { _pathLength = value; } }
		public int SortByLengthIndex { get { return _sortByLengthIndex; } set { _sortByLengthIndex = value; } }
	}
}
