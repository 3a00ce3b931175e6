using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify the type of an MenuEntry template; assign as ECUI_TypeTag in cswtool.ecx schema.
	/// </summary>
	public enum	MenuItemType
	{
		/// <summary>
		/// Separator is 0, so an unset default value reads as a separator.
		/// </summary>
		Separator			= 0,
		Menu				= 1,
		ToolMenuItem		= 2,
		CmdMenuItem			= 3,
		ApplicationToolRef	= 4,
	}
}
