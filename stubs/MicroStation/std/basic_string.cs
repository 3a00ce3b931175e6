// Stand-in for a native std::basic_string<wchar_t> (MicroStation C++ runtime, the body of Bentley::WString) that
// mixed-mode code only handles by pointer; here it holds a pointer to its zero-ended characters.
namespace std
{
    public unsafe struct basic_string
    {
        public char* chars;
    }
}
