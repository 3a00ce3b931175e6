using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify the source of an icon for a Template.
	/// </summary>
	public enum IconSources
	{
		/// <summary>
		/// IconSources and IconSourceType are separate enums whose numbers do not line up.
		/// </summary>
		Dgnlib		= 0,
		MdlResource	= 1,
		Application	= 2,
		IcoFile		= 3,
	}

	/// <summary>
	/// Enum to serialize the source of an icon for template in the Dgnlib.
	/// </summary>
	public enum IconSourceType
	{
		/// <summary>
		/// These explicit numbers are what gets serialized, so add new sources at the end.
		/// </summary>
		ICONSOURCE_UnknownIco	= 0,
		ICONSOURCE_UnknownBmp	= 1,
		ICONSOURCE_BMP			= 2,
		ICONSOURCE_MA			= 3,
		ICONSOURCE_DLL			= 4,
		ICONSOURCE_Application	= 5,
		ICONSOURCE_ICO			= 6,
		ICONSOURCE_Dgnlib		= 7,
		ICONSOURCE_CurrentFile	= 8,
		ICONSOURCE_RSC			= 9,
	}
}
