// Stand-in for Bentley.ConfigurableECPlugin.ConfigurableECPluginDetailsType (EC framework): what the details of a node show.
namespace Bentley.ConfigurableECPlugin
{
    public enum ConfigurableECPluginDetailsType
    {
        None,
        SchemaFullName,
        ClassFullName,
        InstanceDisplayLabel,
    }
}
