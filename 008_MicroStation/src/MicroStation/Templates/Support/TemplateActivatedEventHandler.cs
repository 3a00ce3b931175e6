using System;
using System.Drawing.Imaging;

using Bentley.ECObjects.Instance;

using Microsoft.Win32;

namespace Bentley.MicroStation.Templates.Support
{
	///	<summary>
	///	Delegate to handle call backs from native application code.
	/// </summary>
	/// <param name="templatePath">the full file path of the activated template</param>
	public delegate void	TemplateActivatedEventHandler
	(
	string	templatePath
	);

}
