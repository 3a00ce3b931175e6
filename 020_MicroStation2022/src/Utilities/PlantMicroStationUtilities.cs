using System.Runtime.InteropServices;

namespace Bentley.Plant.Utilities
{
    /// <summary>
    /// MicroStation's native model information (DgnModelRef), only handled through pointers.
    /// </summary>
    public struct MODELINFO
    {
    }

    /// <summary>
    /// MicroStation mdl functions on model references, called natively.
    /// </summary>
    public static unsafe class PlantMicroStationUtilities
    {
        [DllImport("stdmdlbltin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern MODELINFO* mdlModelRef_getActive();

        [DllImport("stdmdlbltin.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern double mdlModelRef_getUorPerSub(MODELINFO* modelRef);
    }
}
