// Stand-in for Bentley.ECSystem.Repository.ConnectionInfo (EC framework): the fields handed to an EC plugin to open a
// connection.
namespace Bentley.ECSystem.Repository
{
    public class ConnectionInfo
    {
        public ConnectionFieldInfo[] Fields { get; set; } = new ConnectionFieldInfo[0];
    }
}
