// Stand-in for Bentley.MicroStation.MicroStationDgnPackage (MicroStation managed host API): the host's native
// functions as the managed host exposes them; they act on the host stand-in's design file (see Mdl).
namespace Bentley.MicroStation
{
    public static unsafe class MicroStationDgnPackage
    {
        public static class Functions
        {
            public static Bentley.Ustn.DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();
        }
    }
}
