// Stand-in for Bentley.OPMS.Common.OPMSAdapter (OpenPlant ModelServer client). No ModelServer is connected in the
// stand-in host: the adapter is not initialized unless a caller marks it so, and then reports the states it was given.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.OPMS.Common
{
    public static class OPMSAdapter
    {
        public static bool IsInitialized { get; set; }

        /// <summary>ModelServer state per instance id.</summary>
        public static Dictionary<string, OPMSStatusCode> States { get; } = new Dictionary<string, OPMSStatusCode>();

        public static OPMSStatusCode GetStatus(IECInstance instance) =>
            instance != null && instance.InstanceId != null && States.TryGetValue(instance.InstanceId, out var state)
                ? state : OPMSStatusCode.ELEM_NOT_IN_MODELSERVER;
    }
}
