/*
 * Stores a primitive tool's prompt, command and descriptor settings in plain fields. On disposal
 * it resets native state and drops the shared undo delegate and the native tool pointer.
 */
#pragma warning disable 1591
using Bentley.MicroStation;
using System.Windows.Forms;
using Bentley.Ustn;
using Bentley.Ustn.Element;
using Bentley.Ustn.Events;

namespace Bentley.MicroStation.Tools{
public class PrimitiveToolHelper : PrimitiveToolAdapter
{
	int _prompt;
	uint _cmdNumber;
	int _cmdName;
	unsafe Bentley.Ustn.mdlDesc* _mdlDescriptor;
	bool _dynamicsStarted;
	/// <summary>
	/// Static, so it is shared by every instance; disposing any one helper clears it for all of
	/// them.
	/// </summary>
	private static CommandUndoDelegateUnsafe _commandUndoDelegate;

	unsafe PrimitiveTool* _basePlacement;

	unsafe void ReleaseBasePlacement()
	{
		// Calls the native state function with the fixed arguments 6 and 0 before the delegate
		// reference is dropped.
		Module1.mdlState_setFunction(6,0);
		_commandUndoDelegate = null;

		if (null != _basePlacement)
			_basePlacement = null;
	}

	#region PrimitiveToolAdapter Members

	public override int Prompt
	{
		get { return _prompt; }
		set { _prompt = value; }
	}

	public override uint CmdNumber
	{
		get { return _cmdNumber; }
		set { _cmdNumber = value; }
	}

	public override int CmdName
	{
		get { return _cmdName; }
		set { _cmdName = value; }
	}

	public override unsafe Bentley.Ustn.mdlDesc* MdlDescriptor
	{
		get { return _mdlDescriptor; }
		set { _mdlDescriptor = value; }
	}

	public override bool DynamicsStarted
	{
		get { return _dynamicsStarted; }
		set { _dynamicsStarted = value; }
	}

	#endregion

	protected override void Dispose( bool t )
	{
		if(t)
		{
			try 
			{
				ReleaseBasePlacement();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
/// <summary>
/// Parameterless callback with no return value; Marshal.CommandUndoDelegateUnsafeMarshalHelper
/// carries it to native code as a function pointer.
/// </summary>
public delegate void CommandUndoDelegateUnsafe();
}

#pragma warning restore 1591
