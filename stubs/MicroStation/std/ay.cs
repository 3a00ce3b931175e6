// Stand-in for a native std::vector instance (MicroStation C++ runtime) that mixed-mode code only passes by pointer.
namespace std
{
    public struct ay
    {
    }
}
