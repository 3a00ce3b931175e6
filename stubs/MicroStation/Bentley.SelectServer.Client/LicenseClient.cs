// Stand-in for Bentley.SelectServer.Client.LicenseClient (Bentley licensing / usage-tracking client): there is no
// licence server here, so every call is refused (returns LICCLIENT_ERROR and hands out no usage id).
using System;
using System.Collections.Specialized;

namespace Bentley.SelectServer.Client
{
    public static class LicenseClient
    {
        public const int LICCLIENT_ERROR = -1;
        public const int LICCLIENT_DURATION_Desktop = 0;

        public static int StartDesktopLicense4(int productId, string version, int duration, string featureString, IntPtr hwnd, ref Guid usageGuid)
        {
            HostStandIn.Session.Message("licence client: no licence server, product " + productId + " refused");
            return LICCLIENT_ERROR;
        }

        public static int MarkFeature2(Guid usageGuid, Guid featureId, StringDictionary featureUserData, DateTime eventTime)
        {
            HostStandIn.Session.Message("licence client: no licence server, feature " + featureId + " not marked");
            return LICCLIENT_ERROR;
        }

        public static int StartFeature2(Guid usageGuid, Guid featureId, ref int featureInstanceId, StringDictionary featureUserData, DateTime eventTime) => LICCLIENT_ERROR;

        public static int EndFeature(int featureInstanceId) => LICCLIENT_ERROR;
    }
}
