// Stand-in for the native class Bentley::FixedSizePool1 (MicroStation native API): a heap zone's pool of small blocks of
// one size; its first pointer is the head of its free list. Used only through pointers.
namespace Bentley
{
    public unsafe struct FixedSizePool1
    {
        public void* freeList;
    }
}
