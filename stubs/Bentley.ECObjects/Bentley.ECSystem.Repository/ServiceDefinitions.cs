// Stand-in for Bentley.ECSystem.Repository.ServiceDefinitions (EC framework): the hook codes of the repository
// connection service's events (the same codes as RepositoryEvent's).
namespace Bentley.ECSystem.Repository
{
    public static class ServiceDefinitions
    {
        public enum HookCode
        {
            RefreshConnectionStarted = RepositoryEvent.REFRESH_CONNECTION_STARTED_EVENT,
            AfterRefreshConnection = RepositoryEvent.REFRESH_CONNECTION_POST_EVENT,
            BeforeCloseConnection = RepositoryEvent.CLOSE_CONNECTION_PRE_EVENT,
            AfterCloseConnection = RepositoryEvent.CLOSE_CONNECTION_POST_EVENT,
        }
    }
}
