// Stand-in for Bentley.Interop.MDLSystem.DLSystem (MicroStation MDL interop): MDL functions reached by name.
namespace Bentley.Interop.MDLSystem
{
    public static unsafe class DLSystem
    {
        public static Bentley.Ustn.DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();
    }
}
