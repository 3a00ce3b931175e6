// Native MDL functions the tool helpers call (ustation.dll), forwarded to the host's global Mdl functions.
internal static class Module1
{
	/// <summary>
	/// Arguments and result pass unchanged to Mdl.mdlState_setFunction.
	/// </summary>
	public static int mdlState_setFunction(int type, int function) => Mdl.mdlState_setFunction(type, function);
}
