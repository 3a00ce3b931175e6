// Stand-in for MicroStation's COM automation object (Bentley.Interop.MicroStationDGN.Application). The running
// host hands it in (AutomationDGN.dll autoDgnGetApplicationObject); only the members the parts call are declared.
namespace Bentley.Interop.MicroStationDGN
{
    public interface Application
    {
        MdlLibrary MdlLib { get; }
        Workspace ActiveWorkspace { get; }
        DesignFile ActiveDesignFile { get; }
        ModelReference ActiveModelReference { get; }
        CommandState CommandState { get; }
        DesignFile OpenDesignFile(string fileName, bool readOnly, MsdV7Action v7Action);
        void ShowPrompt(string prompt);
        TextElement CreateTextElement1(Element template, string text, ref Point3d origin, ref Matrix3d rotation);
        CellElement CreateCellElement1(string name, ref Element[] elements, ref Point3d origin, bool isPointCell);
    }
}
