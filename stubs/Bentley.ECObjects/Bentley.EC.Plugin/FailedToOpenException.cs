// Stand-in for Bentley.EC.Plugin.FailedToOpenException (EC framework: EC plugins: a repository a connection provider could not open).
namespace Bentley.EC.Plugin
{
    public class FailedToOpenException : System.Exception
    {
        public FailedToOpenException(Bentley.ECSystem.Repository.RepositoryIdentifier repository, string message) : base(message) { Repository = repository; }

        public Bentley.ECSystem.Repository.RepositoryIdentifier Repository { get; }
    }
}
