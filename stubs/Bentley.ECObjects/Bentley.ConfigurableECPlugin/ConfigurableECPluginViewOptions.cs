// Stand-in for Bentley.ConfigurableECPlugin.ConfigurableECPluginViewOptions (EC framework): what the details of each kind
// of node show.
namespace Bentley.ConfigurableECPlugin
{
    public class ConfigurableECPluginViewOptions
    {
        public ConfigurableECPluginDetailsType SchemaNodeDetailsType { get; set; }
        public ConfigurableECPluginDetailsType ClassNodeDetailsType { get; set; }
        public ConfigurableECPluginDetailsType RelationshipClassNodeDetailsType { get; set; }
        public ConfigurableECPluginDetailsType InstanceNodeDetailsType { get; set; }
        public ConfigurableECPluginDetailsType MultiSelectedNodesDetailsType { get; set; }
        public ConfigurableECPluginDetailsType SearchNodeDetailsType { get; set; }
    }
}
