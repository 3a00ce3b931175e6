// Stand-in for Bentley.ConfigurableECPlugin.ConfigurableECPluginTreeUpdateHelper (EC framework): updates a tree's nodes
// after instances changed: nodes of deleted instances go; the tree counts the update.
using System.Linq;
using Bentley.EC.Controls;
using Bentley.EC.Persistence;

namespace Bentley.ConfigurableECPlugin
{
    public static class ConfigurableECPluginTreeUpdateHelper
    {
        public static void UpdateTree(NavigationTreeControl tree, InstanceChangedEventArguments arguments)
        {
            var deleted = arguments.InstanceChangeRecords.Where(r => r.DeletedInstance != null).Select(r => r.DeletedInstance.InstanceId).ToList();
            tree.Nodes.RemoveAll(n => n.Key != null && deleted.Contains(n.Key.Id));
            tree.UpdateCount++;
        }
    }
}
