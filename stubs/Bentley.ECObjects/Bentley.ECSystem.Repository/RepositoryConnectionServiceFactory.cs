// Stand-in for Bentley.ECSystem.Repository.RepositoryConnectionServiceFactory (EC framework): the one connection service.
namespace Bentley.ECSystem.Repository
{
    public static class RepositoryConnectionServiceFactory
    {
        static readonly RepositoryConnectionService service = new RepositoryConnectionService();

        public static RepositoryConnectionService GetService() => service;
    }
}
