// Stand-in for Bentley.ECSystem.Repository.ECRepositoryRefreshCompletedArg (EC framework: the argument of the event a
// plugin raises when it has refreshed the open connections of a session).
using Bentley.ECSystem.Session;

namespace Bentley.ECSystem.Repository
{
    public class ECRepositoryRefreshCompletedArg : System.EventArgs
    {
        public ECRepositoryRefreshCompletedArg(ECSession session, string ecPluginId)
        {
            Session = session;
            ECPluginID = ecPluginId;
        }

        public ECSession Session { get; }
        public string ECPluginID { get; }
    }
}
