using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify the format of the an icon's data.
	/// </summary>
	public enum	IconFormatType
	{
		/// <summary>
		/// Values are explicit and skip 1 to 3, so do not renumber them.
		/// </summary>
		ICONFORMAT_MdlResource	= 0,
		ICONFORMAT_BitMap		= 4,
		ICONFORMAT_Icon			= 5,
	}

}
