// Stand-in for a native boost::simple_segregated_storage free list (boost library, decompiled name boost.j): its first
// pointer is the head of the list of free chunks; mixed-mode code only handles it by pointer.
namespace boost
{
    public unsafe struct j
    {
        public void* first;
    }
}
