namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies expression type used for creating output file name and print definition name.
    /// </summary>
    public enum ExpressionType
    {
        /// <summary>
        /// Custom expression type
        /// </summary>
        Custom = 0,
        /// <summary>
        /// Standard expression type
        /// </summary>
        Standard = 1,
        /// <summary>
        /// Named expression type
        /// </summary>
        Named = 2
    }
}
