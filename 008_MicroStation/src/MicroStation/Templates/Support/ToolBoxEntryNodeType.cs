using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify the type of an ToolBoxEntry template; assign as ECUI_TypeTag in cswtool.ecx schema.
	/// </summary>
	public enum	ToolBoxEntryNodeType
	{
		/// <summary>
		/// Unknown is 0, so an unset value reads as Unknown; keep explicit numbers when adding
		/// members.
		/// </summary>
		Unknown				= 0,
		DgnLib				= 1,
		ToolContainer		= 2,
		NamedTool			= 3,
		NamedToolRef		= 4,
		ApplicationToolRef	= 5,
		ToolSeparator		= 6,
		TaskRef				= 7,
		MainTaskRef			= 8,
	}

}
