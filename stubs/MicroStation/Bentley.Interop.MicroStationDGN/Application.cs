// Stand-in for MicroStation's COM automation object (Bentley.Interop.MicroStationDGN.Application). The running
// host hands it in (AutomationDGN.dll autoDgnGetApplicationObject); only the members the parts call are declared.
namespace Bentley.Interop.MicroStationDGN
{
    public interface Application
    {
        MdlLibrary MdlLib { get; }
    }
}
