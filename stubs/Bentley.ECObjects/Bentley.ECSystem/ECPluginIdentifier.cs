// Stand-in for Bentley.ECSystem.ECPluginIdentifier (EC framework): names an EC plugin (a provider) by id and label.
namespace Bentley.ECSystem
{
    public class ECPluginIdentifier
    {
        public ECPluginIdentifier(string ecPluginID, string displayLabel)
        {
            ECPluginID = ecPluginID;
            DisplayLabel = displayLabel;
        }

        public string ECPluginID { get; set; }
        public string DisplayLabel { get; set; }

        public override string ToString() => ECPluginID;
    }
}
