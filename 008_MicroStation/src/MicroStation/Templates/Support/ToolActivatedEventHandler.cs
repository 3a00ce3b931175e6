using System;
using System.Drawing.Imaging;

namespace Bentley.MicroStation.Templates.Support
{
	/// <summary>
	/// No explicit values, so StartCommandProcessing is 0 and EndCommandProcessing is 1; inserting
	/// a member shifts them.
	/// </summary>
	public enum ToolActivationType
	{
		ToolActivationType_StartCommandProcessing,	// Activation from StartCommand event
		ToolActivationType_EndCommandProcessing		// Activation from EndCommand event		
	}

	/// <summary>
	///	Delegate to handle call backs from native application code.
	/// </summary>
	/// <param name="toolPath">the fullpath of the activated tool's template</param>
	/// <param name="activationType">indicates whether the activation is from a StartCommandProcessing or EndCommandProcessing event.</param>
	public delegate void	ToolActivatedEventHandler
	(
	string	toolPath,
	ToolActivationType activationType
	);

}
