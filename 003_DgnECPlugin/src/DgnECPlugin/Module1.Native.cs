using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;

// The MicroStation native functions that the plugin's mixed-mode code calls directly (as Module1.x, or unqualified
// through "using static Module1") and that only MicroStation itself does (work files, completion bar, element types):
// each is the native entry point itself, so it runs only inside MicroStation. The model, cache, element, scan and
// selection functions are in Module1.Host.cs, over the host's design files.
internal static unsafe partial class Module1
{
    const string Ustation = "ustation.dll";

    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlWorkDgn_closeFile (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void mdlDialog_completionBarUpdate (guidialog* dialog, char* message, int percentComplete);

}
