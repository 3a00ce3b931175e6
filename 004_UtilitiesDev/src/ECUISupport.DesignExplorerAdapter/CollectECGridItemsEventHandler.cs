namespace Bentley.ECUISupport.DesignExplorerAdapter
{
    /// <summary>
    /// Handles TreeProviderManager.CollectECGridItemsEvent: the sender is the Design Explorer provider of the connection;
    /// the handler puts into the arguments the instances and columns to show in the EC grid for the selected nodes.
    /// </summary>
    public delegate void CollectECGridItemsEventHandler(object sender, CollectECGridItemsEventArgs e);
}
