using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	///	Delegate to handle call backs from native application code.
	/// </summary>
	/// <param name="taskPath">the fullpath of the activated task's template</param>
	public delegate void	TaskActivatedEventHandler
	(
	string	taskPath
	);

}
