// Stand-in for Bentley.MicroStation.Mdlmodel (MicroStation host API, mdlModelRef_* functions) over the models of the
// host stand-in's design file; its files are always writable.
namespace Bentley.MicroStation
{
    public static unsafe class Mdlmodel
    {
        public static Bentley.Ustn.DgnModelRef* mdlModelRef_getActive() => Mdl.mdlModelRef_getActive();

        public static int mdlModelRef_isActiveModel(Bentley.Ustn.DgnModelRef* modelRef) =>
            modelRef != null && Mdl.ModelOf(modelRef) == HostStandIn.Session.ActiveModel ? 1 : 0;

        public static int mdlModelRef_isReadOnly(Bentley.Ustn.DgnModelRef* modelRef) => 0;
    }
}
