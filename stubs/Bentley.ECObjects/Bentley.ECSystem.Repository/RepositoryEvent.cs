// Stand-in for Bentley.ECSystem.Repository.RepositoryEvent (EC framework: the application name and event codes of repository connection events).
namespace Bentley.ECSystem.Repository
{
    public static class RepositoryEvent
    {
        public const string APPLICATION = "Bentley.ECSystem.Repository";
        public const int REFRESH_CONNECTION_STARTED_EVENT = 1;
        public const int REFRESH_CONNECTION_POST_EVENT = 2;
        public const int CLOSE_CONNECTION_PRE_EVENT = 3;
        public const int CLOSE_CONNECTION_POST_EVENT = 4;
        public const int REFRESH_CONNECTION_PRE_EVENT = 5;
    }
}
