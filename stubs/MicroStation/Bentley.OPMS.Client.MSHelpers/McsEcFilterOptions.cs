// Stand-in for Bentley.OPMS.Client.MSHelpers.McsEcFilterOptions (OpenPlant model server helpers): which instances a filter keeps.
using System;

namespace Bentley.OPMS.Client.MSHelpers
{
    [Flags]
    public enum McsEcFilterOptions
    {
        None = 0,
        OnlyInstancesWithGUID = 1,
        OnlyModifiableInstances = 2,
    }
}
