using System.Runtime.InteropServices;

// Native MDL functions the tool helpers call.
internal static class Module1
{
	[DllImport("ustation.dll", CallingConvention = CallingConvention.Cdecl)]
	public static extern int mdlState_setFunction(int type, int function);
}
