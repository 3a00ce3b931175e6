// Stand-in for MicroStation's COM MDL library object (Bentley.Interop.MicroStationDGN.MdlLibrary), reached through
// Application.MdlLib; the parts call none of its members yet.
namespace Bentley.Interop.MicroStationDGN
{
    public interface MdlLibrary
    {
    }
}
