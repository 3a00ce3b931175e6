// Stand-in for Bentley.ECSystem.Repository.ServiceDefinitions (EC framework): the hook code of the repository
// connection service's refresh event (the same code as RepositoryEvent's).
namespace Bentley.ECSystem.Repository
{
    public static class ServiceDefinitions
    {
        public enum HookCode
        {
            AfterRefreshConnection = RepositoryEvent.REFRESH_CONNECTION_POST_EVENT,
        }
    }
}
