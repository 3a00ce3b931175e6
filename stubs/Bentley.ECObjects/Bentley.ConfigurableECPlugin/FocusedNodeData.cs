// Stand-in for Bentley.ConfigurableECPlugin.FocusedNodeData (EC framework): the node of a tree that has the focus.
namespace Bentley.ConfigurableECPlugin
{
    public class FocusedNodeData
    {
        public Bentley.EC.Presentation.Navigation.NavNode Node { get; set; }
    }
}
