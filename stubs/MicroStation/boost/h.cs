// Stand-in for a native boost::pool (boost library, decompiled name boost.h) that mixed-mode code only handles by pointer
// inside a cache's heap zone.
namespace boost
{
    public struct h
    {
    }
}
