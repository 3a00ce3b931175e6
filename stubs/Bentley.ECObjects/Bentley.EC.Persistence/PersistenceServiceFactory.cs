// Stand-in for Bentley.EC.Persistence.PersistenceServiceFactory (EC framework): the one persistence service.
namespace Bentley.EC.Persistence
{
    public static class PersistenceServiceFactory
    {
        static readonly PersistenceService service = new PersistenceService();

        public static PersistenceService GetService() => service;
    }
}
