// Stand-in for Bentley.ECSystem.Repository.ConnectionFieldInfo (EC framework): one named field of the information an
// EC plugin needs to open a connection (a source file, a unit system, ...).
namespace Bentley.ECSystem.Repository
{
    public class ConnectionFieldInfo
    {
        public ConnectionFieldInfo(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; set; }
    }
}
