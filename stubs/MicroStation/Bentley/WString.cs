// Stand-in for the native class Bentley::WString (Bentley library): a wide string, used only through pointers; here it
// holds a pointer to its zero-ended characters.
namespace Bentley
{
    public unsafe struct WString
    {
        public char* chars;
    }
}
