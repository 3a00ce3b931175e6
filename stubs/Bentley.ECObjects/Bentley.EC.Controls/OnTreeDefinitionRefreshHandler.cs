// Stand-in for Bentley.EC.Controls.OnTreeDefinitionRefreshHandler (EC framework): called when a tree definition is
// refreshed.
namespace Bentley.EC.Controls
{
    public delegate void OnTreeDefinitionRefreshHandler(TreeDefinition sender);
}
