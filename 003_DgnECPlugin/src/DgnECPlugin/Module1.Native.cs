using Bentley.Ustn;

// The MicroStation native functions on work files and the completion bar that the plugin's mixed-mode code calls
// directly (as Module1.x), forwarded to the host's global Mdl functions. The model, cache, element, scan and selection
// functions are in Module1.Host.cs, over the host's design files.
internal static unsafe partial class Module1
{
    internal static int mdlWorkDgn_closeFile (DgnModelRef* modelRef) { return Mdl.mdlWorkDgn_closeFile (modelRef); }
    /// <summary>
    /// The UTF-16 counterpart of the sbyte* overload. A null message is passed on as null.
    /// </summary>
    internal static void mdlDialog_completionBarUpdate (guidialog* dialog, char* message, int percentComplete) { Mdl.mdlDialog_completionBarUpdate (dialog, null == message ? null : new string (message), percentComplete); }
}
