// Stand-in for Bentley.ECSystem.Repository.ConnectionFormatInfo (EC framework): the fields a provider asks for to open
// a connection.
namespace Bentley.ECSystem.Repository
{
    public class ConnectionFormatInfo
    {
        public ConnectionFormatInfo()
        {
        }

        public ConnectionFormatInfo(ConnectionFieldInfo[] fields)
        {
            Fields = fields ?? new ConnectionFieldInfo[0];
        }

        public ConnectionFieldInfo[] Fields { get; } = new ConnectionFieldInfo[0];

        /// <summary>Throws when the connection information holds a field this format does not know.</summary>
        public void Validate(ConnectionInfo connectionInfo, string ecPluginId)
        {
            foreach (var field in connectionInfo?.Fields ?? new ConnectionFieldInfo[0])
                if (System.Array.FindIndex(Fields, f => f.Name == field.Name) < 0)
                    throw new System.ArgumentException($"{ecPluginId}: unknown connection field '{field.Name}'");
        }
    }
}
