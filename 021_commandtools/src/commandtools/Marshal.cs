/*
 * Holds a CommandUndoDelegateUnsafe in a struct field marshaled as an unmanaged function pointer,
 * so the delegate can be handed to native code.
 */
using Bentley.MicroStation;
using Bentley.MicroStation.Tools;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Bentley.MicroStation.Tools
{
	public class Marshal
	{
		public struct CommandUndoDelegateUnsafeMarshalHelper
		{
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.FunctionPtr)]
			public CommandUndoDelegateUnsafe m_delegate;
		}
	}
}

#pragma warning restore 1591
