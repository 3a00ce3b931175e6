// Stand-in for Bentley.MicroStation.Mdltransient (MicroStation host API, mdlTransient_* functions): transient
// (display-only) elements. The stand-in draws none; freeing clears the caller's transient pointer.
namespace Bentley.MicroStation
{
    public static unsafe class Mdltransient
    {
        public static void mdlTransient_free(void* transientPP, int freeAll)
        {
            if (transientPP != null) *(System.IntPtr*)transientPP = System.IntPtr.Zero;
        }
    }
}
