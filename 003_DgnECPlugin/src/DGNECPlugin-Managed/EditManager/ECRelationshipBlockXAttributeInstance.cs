namespace Bentley.DGNECPlugin
{
    /// <summary>
    /// A relationship block XAttribute as stored on an element; the plugin sees it only through pointers.
    /// </summary>
    public struct ECRelationshipBlockXAttributeInstance
    {
    }
}
