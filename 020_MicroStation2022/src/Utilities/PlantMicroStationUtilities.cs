namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// MicroStation's native model information (DgnModelRef), only handled through pointers.
    /// </summary>
    public struct MODELINFO
    {
    }

    /// <summary>
    /// MicroStation mdl functions on model references (the host's).
    /// </summary>
    public static unsafe class PlantMicroStationUtilities
    {
        public static MODELINFO* mdlModelRef_getActive() => (MODELINFO*)Mdl.mdlModelRef_getActive();

        public static double mdlModelRef_getUorPerSub(MODELINFO* modelRef) => Mdl.mdlModelRef_getUorPerSub((Bentley.Ustn.DgnModelRef*)modelRef);
    }
}
