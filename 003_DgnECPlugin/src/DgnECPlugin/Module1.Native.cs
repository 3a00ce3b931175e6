using System.Runtime.InteropServices;
using Bentley;
using Bentley.Ustn;
using Bentley.Ustn.Element;

// The MicroStation native functions that the plugin's mixed-mode code calls directly (as Module1.x, or unqualified
// through "using static Module1"): each is the native entry point itself, so it runs only inside MicroStation.
internal static unsafe partial class Module1
{
    const string Ustation = "ustation.dll";

    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlModelRef_getActive ();
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern Bentley.DgnCache* mdlModelRef_getCache (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlModelRef_getParent (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnFile* mdlModelRef_getDgnFile (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_getModelID (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_isReadOnly (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_isReference (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_isActiveModel (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_modelsAreSame (DgnModelRef* modelRef1, DgnModelRef* modelRef2);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlModelRef_findFromCacheInFile (Bentley.DgnCache* cache, DgnFile* dgnFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern referenceFile* mdlRefFile_getInfo (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern referenceFile* mdlRefFile_getParent (referenceFile* refFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlRefFile_getModelRef (referenceFile* refFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlDependency_getRootModelRef (Bentley.DgnCache* cache, int index);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlWorkDgn_closeFile (DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlScanCriteria_setModel (scanCriteria* criteria, DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlScanCriteria_setModel (int criteria, DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnModelRef* mdlScanCriteria_getModel (scanCriteria* criteria);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern scanCriteria* mdlScanCriteria_clone (scanCriteria* criteria);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlScanCriteria_free (scanCriteria* criteria);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlScanCriteria_checkElement (scanCriteria* criteria, IElementRef* elementRef, int checkRange, int checkAttributes, int checkType);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void mdlDialog_completionBarUpdate (guidialog* dialog, char* message, int percentComplete);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern DgnFile* dgnCache_getDgnFile (Bentley.DgnCache* cache);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int dgnCache_getModelID (Bentley.DgnCache* cache);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int dgnCache_isReadOnly (Bentley.DgnCache* cache);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern IElementRef* dgnCache_getElemByID (Bentley.DgnCache* cache, ulong elementId, void* reserved, [MarshalAs (UnmanagedType.U1)] bool searchDeleted);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern Bentley.DgnCache* dgnFileObj_getNonModelCache (DgnFile* dgnFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern Bentley.DgnCache* dgnFileObj_getModelCache (DgnFile* dgnFile, int modelId, int fill);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern MSDgnFile* dgnFile_getMSDgnFile (DgnFile* dgnFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern Bentley.DgnCache* elementRef_getCache (IElementRef* elementRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern ulong elementRef_getElemID (IElementRef* elementRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int elementRef_getElemType (IElementRef* elementRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int elementRef_isElementDeleted (IElementRef* elementRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int elementRef_getComponentCount (IElementRef* elementRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void elemHandle_constructor (ElemHandle* elemHandle, IElementRef* elementRef, DgnModelRef* modelRef);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_getFileName (DgnModelRef* modelRef, char* fileName, int bufferSize);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_getModelName (DgnModelRef* modelRef, char* modelName);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int mdlModelRef_checkAllRights (DgnModelRef* modelRef, uint rights, int messageDestination);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern int dgnFile_isComponentModelFile (DgnFile* dgnFile);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)] internal static extern void mdlOutput_messageCenter (int messageType, string message, string detailedMessage, int openAlertBox);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern void mdlPersistentElementPath_fromElementId (PersistentElementPath* path, ulong elementId);
    [DllImport (Ustation, CallingConvention = CallingConvention.Cdecl)] internal static extern IElementRef* pep_eval (PersistentElementPath* path, Bentley.DgnCache* homeCache);
}
