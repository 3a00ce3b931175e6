namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Contains a set of ICustomProperty properties that are used
    /// in property-match criteria for searching Print Definitions.
    /// </summary>
    public struct CustomPropertyPropertyName
    {
        /// <summary>
        /// Name property.
        /// </summary>
        public const string Name = "Name";
        /// <summary>
        /// Value property.
        /// </summary>
        public const string Value = "Value";
    }
}
