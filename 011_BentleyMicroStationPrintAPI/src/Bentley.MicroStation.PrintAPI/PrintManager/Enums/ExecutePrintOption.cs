namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies when the command will execute executed. Values are Post, Pre.
    /// </summary>
    public enum ExecuteWhen
    {
        /// <summary>
        /// Post command.
        /// </summary>
        Post = 0,
        /// <summary>
        /// Pre command.
        /// </summary>
        Pre = 1
    }
}
