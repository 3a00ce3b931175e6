// Stand-in for Bentley.ECSystem.Repository.ConnectionFormatInfo (EC framework): the fields a provider asks for to open
// a connection.
namespace Bentley.ECSystem.Repository
{
    public class ConnectionFormatInfo
    {
        public ConnectionFieldInfo[] Fields { get; set; } = new ConnectionFieldInfo[0];
    }
}
