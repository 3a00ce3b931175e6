/*
 * Defines numeric selector codes for customization properties: Name and DataType in the 100 band,
 * SortValue at 200.
 */
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

namespace Bentley.Properties.CustomizationData
{
	enum CustomizationPropertyType
	{
		Name							= 100,
		DataType						= 101,
		SortValue						= 200,
	}
}
