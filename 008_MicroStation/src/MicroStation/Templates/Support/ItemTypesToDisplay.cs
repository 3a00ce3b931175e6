using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// Enum to specify which item entries are displayed.
	/// </summary>
	public enum	ItemTypesToDisplay
	{
		/// <summary>
		/// Values are explicit; appending keeps existing numbers valid, while reordering would
		/// change them.
		/// </summary>
		PropertySpecificEntries		= 0,
		CategorySpecificEntries		= 1,
		AllEntries					= 2,
	}

}
