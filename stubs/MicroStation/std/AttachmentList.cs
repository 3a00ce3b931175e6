// Stand-in for a native std::vector of reference attachments (MicroStation C++ runtime) that mixed-mode code only passes
// by pointer to the persistent element path's model query.
namespace std
{
    public struct AttachmentList
    {
    }
}
