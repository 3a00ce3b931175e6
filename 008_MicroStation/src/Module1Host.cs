using System;
using System.Runtime.InteropServices;

// The host functions the mixed-mode code reaches through Module1 (MicroStation's MDL C API), here over the host's
// design files, forwarded to the host stand-in.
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
        // A null model ref reads as 2D without calling the host.
        return null == modelRef ? 0 : Mdl.mdlModelRef_is3D (modelRef);
    }

    internal static double mdlModelRef_getUorPerMaster (Bentley.Ustn.DgnModelRef* modelRef)
    {
        return Mdl.mdlModelRef_getUorPerMaster (modelRef);
    }

    internal static Bentley.Ustn.DgnModelRef* msDgnFile_getFirstModelRef (Bentley.DgnFile* dgnFile)
    {
        return Bentley.DgnFile.GetFirstModelRef (dgnFile);
    }

    /// <summary>1 when the file on disk changed after it was read.</summary>
    internal static int dgnFileObj_isOutdated (Bentley.DgnFile* dgnFile)
    {
        string path = new string (Mdl.dgnFileObj_wGetName (dgnFile));
        // Gives 1 only for a rooted name with no file at it; a relative or empty name always gives
        // 0.
        return !System.IO.File.Exists (path) && System.IO.Path.IsPathRooted (path) ? 1 : 0;
    }

    internal static char* dgnFileObj_wGetName (Bentley.DgnFile* dgnFile)
    {
        return Mdl.dgnFileObj_wGetName (dgnFile);
    }

    internal static int dgnFileObj_getTargetFormat (Bentley.DgnFile* dgnFile)
    {
        return Bentley.DgnFile.GetTargetFormat (dgnFile);
    }

    internal static int wcsicmp (char* first, char* second)
    {
        // Ordinal and case-insensitive, independent of culture; only the sign of the result is
        // meaningful.
        return string.Compare (new string (first), new string (second), StringComparison.OrdinalIgnoreCase);
    }

    internal static void* dlmSystem_mdlCallocWithDescr (int count, int size, mdlDesc* owner)
    {
        // Each item takes at least sizeof(uicriteria) bytes: with count 3 and a smaller size, the
        // block is 3 * sizeof(uicriteria).
        int bytes = count * Math.Max (size, sizeof (uicriteria));
        IntPtr memory = Marshal.AllocHGlobal (bytes);
        // Zero-filled, as calloc would be.
        for (int i = 0; i < bytes; i++)
            ((byte*)memory)[i] = 0;
        return (void*)memory;
    }

    internal static mdlDesc* mdlSystem_getUstnMdlDesc ()
    {
        // Always null, so callers get no descriptor.
        return null;
    }

    private static int s_userPrefFileDepth;

    internal static void mdlDialog_interfaceUserPrefFilePushOpen (int readOnly)
    {
        // Push and pop only move this depth count, so every push needs its pop.
        s_userPrefFileDepth++;
    }

    internal static void mdlDialog_interfaceUserPrefFilePopClose ()
    {
        s_userPrefFileDepth--;
    }

    // Exports the icons of the cache's file to the directory.
    internal static int ExportVectorIcons (Bentley.DgnCache* cache, char* destinationDirectory)
    {
        return Mdl.mdlVectorIcon_exportIcons (cache, destinationDirectory);
    }

    // Lets the detailing-symbol style check its changed values (native detailing-symbol manager).
    internal static bool validateStyle (object styleNode, object originalInstanceList)
    {
        return Mdl.detailingSymbol_validateStyle (styleNode, originalInstanceList);
    }
}
