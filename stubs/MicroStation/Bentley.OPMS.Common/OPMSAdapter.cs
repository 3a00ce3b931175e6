// Stand-in for Bentley.OPMS.Common.OPMSAdapter (OpenPlant ModelServer client). No ModelServer is connected in the
// stand-in host: the adapter is not initialized and no instance is held in a ModelServer.
using Bentley.ECObjects.Instance;

namespace Bentley.OPMS.Common
{
    public static class OPMSAdapter
    {
        public static bool IsInitialized => false;

        public static OPMSStatusCode GetStatus(IECInstance instance) => OPMSStatusCode.ELEM_NOT_IN_MODELSERVER;
    }
}
