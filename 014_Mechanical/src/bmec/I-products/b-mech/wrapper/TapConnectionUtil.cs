using System;

namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Tap connection helper held by BMECApi.TapConnUtil.
    /// </summary>
    public class TapConnectionUtil
    {
    }
}
