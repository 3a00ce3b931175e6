using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Type of nodes in the Menu Entry ECXDatatree.
	/// </summary>
	public enum	MenuEntryNodeType
	{
		/// <summary>
		/// Unknown is 0, so a default-initialized field reads as Unknown; the other values are
		/// explicit and contiguous.
		/// </summary>
		Unknown				= 0,
		AppMenu				= 1,
		AppMenuItem			= 2,
		RscModMenu			= 3,
		RscModMenuItem		= 4,
		DgnLibMenu			= 5,
		DgnLibMenuItem		= 6,
		DeleteMenuItem		= 7,
		SystemDgnLibMenu	= 8,
		SystemDgnLibMenuItem	= 9,
		DgnFile				= 10,
		ContextContainer	= 11,
	}

}
