// Stand-in for Bentley.ECSystem.Repository.PersistenceEvents (EC framework: the application name under which persistence
// events, such as an EC repository's refresh completed, are triggered).
namespace Bentley.ECSystem.Repository
{
    public static class PersistenceEvents
    {
        public const string APPLICATION = "Bentley.EC.Persistence";
    }
}
