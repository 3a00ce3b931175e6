// Stand-in for Bentley.Internal.MicroStation.FileListAttr (MicroStation document management): flags of a file dialog.
namespace Bentley.Internal.MicroStation
{
    [System.Flags]
    public enum FileListAttr
    {
        NORMAL = 0,
        NOFILES = 0x1,
        CAD = 0x2,
        ALLFILES = 0x4,
        IsReadWrite = 0x10,
        IsLocal = 0x20,
        FILELISTATTR_OpenExisting = 0x100,
        FILELISTATTR_NewFiles = 0x200,
        FILELISTATTR_IncludeDesktopApps = 0x400,
        FILELISTATTR_WithPreview = 0x800,
        FILELISTATTR_UseSeedPath = 0x1000,
        FILELISTATTR_IncludeExtraSelectorItems = 0x2000,
    }
}
