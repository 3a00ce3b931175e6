using System;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify a position relative to another entry.
	/// </summary>
	public enum	RelativePositionType
	{
		/// <summary>
		/// Before is 0, so a default value means Before.
		/// </summary>
		Before			= 0,
		After			= 1,
	}

}
