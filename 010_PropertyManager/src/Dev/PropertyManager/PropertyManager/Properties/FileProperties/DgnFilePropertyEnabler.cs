/*
 * Selector codes for design file properties, one member per property, grouped by hundreds: Author
 * through Title in the 100s, format, version and size values in the 200s, the three dates in the
 * 300s, design history revision fields from 501, SystemVariables at 550, and levels, styles and
 * shared cell definitions with their counts in the 600s.
 */
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.Internal.MicroStation.Elements;
using Bentley.Internal.MicroStation;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.DgnFileObject
{
	enum DgnFilePropertySelector
	{
		Author										= 100,
		Client										= 101,
		Comments									= 102,
		Company										= 103,
		Editor										= 104,
		/// <summary>
		/// No member uses 106, so Keywords follows Filename at 107.
		/// </summary>
		Filename									= 105,
		Keywords									= 107,
		LastSavedBy									= 108,
		Manager										= 109,
		RevisionNumber								= 110,
		Subject										= 111,
		Title										= 112,
		Format										= 200,
		FormatMajorVersion							= 201,
		FormatMinorVersion							= 202,
		Filesize									= 203,
		DesignHistoryRevCount						= 204,
		CreateDate									= 300,
		PlotDate									= 301,
		SaveDate									= 302,
		DesignHistoryRevNumber                      = 501,
        DesignHistoryRevDate                        = 502,
        DesignHistoryRevAuthor                      = 503,
        DesignHistoryRevNote                        = 504,
        SystemVariables                             = 550,
		Level										= 600,
		LevelCount									= 601,
		TextStyle									= 602,
		TextStyleCount								= 603,
		LineStyle									= 604,
		LineStyleCount								= 605,
		DimStyle									= 606,
		DimStyleCount								= 607,
		SharedCellDefCount							= 608,
		SharedCellDef								= 609,
	}
}
