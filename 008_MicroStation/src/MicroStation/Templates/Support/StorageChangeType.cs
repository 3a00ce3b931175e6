using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify how dgnlib resource is changing.
	/// </summary>
	public enum	StorageChangeType
	{
		/// <summary>
		/// Starts at 1, so a default value of 0 matches no named member.
		/// </summary>
		Add			= 1,
		Update		= 2,
		Delete		= 3,
	}

}
