// Stand-in for Bentley.Ustn.ElementAPI.ElementAPI (MicroStation C++/CLI element API) over the host stand-in's element descriptors.
namespace Bentley.Ustn.ElementAPI
{
    public static unsafe class ElementAPI
    {
        /// <summary>Frees the descriptor the handle holds and clears the handle pointer.</summary>
        public static void mdlElmdscr_freeAll(ref Bentley.Ustn.Element.EditElemHandle* handle, uint corruptionTolerance)
        {
            if (handle != null && handle->descr != null)
            {
                var descr = handle->descr;
                Mdl.mdlElmdscr_freeAll(&descr);
                handle->descr = null;
            }
            handle = null;
        }
    }
}
