using System;
using System.Collections;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.Plant.Utilities
{
	/// Position and width of a shown column, saved in the user's settings.
	public class PropertyDisplayData
	{
		public string Name;
		public int DisplayIndex;
		public int ColumnWidth;

		public PropertyDisplayData(string name, int displayIndex, int columnWidth)
		{
			Name = name;
			DisplayIndex = displayIndex;
			ColumnWidth = columnWidth;
		}
	}

	/// Orders PropertyDisplayData by column display index.
	public class PropertyDisplayOrderSorter : IComparer
	{
		public int Compare(object x, object y)
		{
			return (x as PropertyDisplayData).DisplayIndex.CompareTo((y as PropertyDisplayData).DisplayIndex);
		}
	}

	/// Orders ECPropertyData by the SPECGRID_POISTION of the property's PROPERTY_DISPLAY_STATUS attribute
	/// (properties without one first).
	public class ECPropertyDataComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return GetPosition(x as ECPropertyData).CompareTo(GetPosition(y as ECPropertyData));
		}

		private static int GetPosition(ECPropertyData data)
		{
			IECInstance attribute = data._ECProperty.GetCustomAttributes("PROPERTY_DISPLAY_STATUS");
			if (attribute == null || attribute["SPECGRID_POISTION"].IsNull)
				return 0;
			return attribute["SPECGRID_POISTION"].IntValue;
		}
	}
}
