// Stand-in for Bentley.MicroStation.Interfaces.ViewFlags (MicroStation host API): a view's display flags, passed to
// native display code as its bits.
namespace Bentley.MicroStation.Interfaces
{
    public struct ViewFlags
    {
        public uint Flags;
    }
}
