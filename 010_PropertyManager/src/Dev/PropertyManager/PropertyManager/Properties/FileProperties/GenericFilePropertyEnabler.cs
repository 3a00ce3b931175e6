/*
 * Selector codes for generic file properties, numbered from 100 in alphabetical order of name,
 * except that no member uses 111, which sits between Manager and PrintDate.
 */
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.GenericFileObject
{
	enum FilePropertySelector
	{
		Author										= 100,
		Category									= 101,
		Comments									= 102,
		Company										= 103,
		CreateDate									= 104,
		Editor										= 105,
		Filename									= 106,
		Filesize									= 107,
		Keywords									= 108,
		LastSavedBy									= 109,
		Manager										= 110,
		PrintDate									= 112,
		RevisionNumber								= 113,
		SaveDate									= 114,
		Security									= 115,
		Subject										= 116,
		Title										= 117,
	}
}
