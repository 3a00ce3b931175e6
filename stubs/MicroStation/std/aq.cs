// Stand-in for a native std::wstring instance (MicroStation C++ runtime, decompiled name std.aq) that mixed-mode code
// only passes by pointer; here it holds a pointer to its zero-ended characters.
namespace std
{
    public unsafe struct aq
    {
        public char* chars;
    }
}
