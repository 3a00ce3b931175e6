// Stand-in for Bentley.EC.Presentation.Navigation.NavigationNodeCreationHelper (EC presentation framework): makes the
// navigation node of an instance, keyed and labelled by its class and instance id until the caller sets a label.
using Bentley.EC.AbstractUI;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.Presentation.Navigation
{
    public static class NavigationNodeCreationHelper
    {
        public static NavNode CreateInstanceNavigationNode(IECInstance instance, bool hasChildren)
        {
            var ecClass = instance.ClassDefinition;
            var key = new AUIDisplayItemKey("ECInstance", ecClass.Schema?.Name ?? "", ecClass.Name, instance.InstanceId);
            return new NavNode(key) { IECInstance = instance, Label = instance.InstanceId, HasChildren = hasChildren };
        }
    }
}
