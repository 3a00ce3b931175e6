using System;
using System.Runtime.InteropServices;
using HostStandIn;

// The host functions the mixed-mode code reaches through Module1 (MicroStation's MDL C API), here over the host's
// design files; the icon export and the detailing-symbol style check stay native.
internal unsafe partial class Module1
{
    internal static Bentley.Ustn.DgnModelRef* mdlModelRef_getActive ()
    {
        return Mdl.mdlModelRef_getActive ();
    }

    internal static Bentley.DgnCache* mdlModelRef_getCache (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return Mdl.mdlModelRef_getCache (modelRef);
    }

    internal static int mdlModelRef_treatAs3D (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return null != modelRef && new Bentley.Internal.MicroStation.ModelReference (Mdl.ModelOf (modelRef)).Is3D ? 1 : 0;
    }

    internal static double mdlModelRef_getUorPerMaster (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return new Bentley.Internal.MicroStation.ModelReference (Mdl.ModelOf (modelRef) ?? HostStandIn.Session.ActiveModel).UORsPerMasterUnit;
    }

    internal static Bentley.Ustn.DgnModelRef* msDgnFile_getFirstModelRef (Bentley.DgnFile* dgnFile)
    {
        return Bentley.DgnFile.GetFirstModelRef (dgnFile);
    }

    /// <summary>1 when the file on disk changed after it was read.</summary>
    internal static int dgnFileObj_isOutdated (Bentley.DgnFile* dgnFile)
    {
        DesignFile file = Bentley.DgnFile.FileOf (dgnFile);
        return null != file && !System.IO.File.Exists (file.Path) && System.IO.Path.IsPathRooted (file.Path) ? 1 : 0;
    }

    internal static char* dgnFileObj_wGetName (Bentley.DgnFile* dgnFile)
    {
        return (char*)Marshal.StringToHGlobalUni (Bentley.DgnFile.FileOf (dgnFile)?.Path ?? string.Empty);
    }

    internal static int dgnFileObj_getTargetFormat (Bentley.DgnFile* dgnFile)
    {
        return Bentley.DgnFile.GetTargetFormat (dgnFile);
    }

    internal static int wcsicmp (char* first, char* second)
    {
        return string.Compare (new string (first), new string (second), StringComparison.OrdinalIgnoreCase);
    }

    internal static void* dlmSystem_mdlCallocWithDescr (int count, int size, mdlDesc* owner)
    {
        int bytes = count * Math.Max (size, sizeof (uicriteria));
        IntPtr memory = Marshal.AllocHGlobal (bytes);
        for (int i = 0; i < bytes; i++)
            ((byte*)memory)[i] = 0;
        return (void*)memory;
    }

    internal static mdlDesc* mdlSystem_getUstnMdlDesc ()
    {
        return null;
    }

    private static int s_userPrefFileDepth;

    internal static void mdlDialog_interfaceUserPrefFilePushOpen (int readOnly)
    {
        s_userPrefFileDepth++;
    }

    internal static void mdlDialog_interfaceUserPrefFilePopClose ()
    {
        s_userPrefFileDepth--;
    }

    // Exports the icons of the cache's file to the directory (native).
    [DllImport ("ustation.dll", EntryPoint = "aob")]
    internal static extern int aob (Bentley.DgnCache* cache, char* destinationDirectory);

    // Lets the detailing-symbol style check its changed values (native detailing-symbol manager).
    [DllImport ("detailingsymbolmanager.dll", EntryPoint = "validateStyle")]
    [return: MarshalAs (UnmanagedType.U1)]
    internal static extern bool validateStyle ([MarshalAs (UnmanagedType.IUnknown)] object styleNode, [MarshalAs (UnmanagedType.IUnknown)] object originalInstanceList);
}
