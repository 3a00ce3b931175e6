namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// Constants of the DgnEC plugin that other plugins name it by.
    /// </summary>
    public static class Constants
    {
        public const string PluginID = DgnECPersistence.PluginID;
    }
}
