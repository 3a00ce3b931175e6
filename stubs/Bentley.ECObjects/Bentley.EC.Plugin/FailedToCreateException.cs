// Stand-in for Bentley.EC.Plugin.FailedToCreateException (EC framework: EC plugins: a repository a connection provider could not create).
namespace Bentley.EC.Plugin
{
    public class FailedToCreateException : System.Exception
    {
        public FailedToCreateException(string ecPluginId, string message) : base(message) { ECPluginId = ecPluginId; }

        public string ECPluginId { get; }
    }
}
