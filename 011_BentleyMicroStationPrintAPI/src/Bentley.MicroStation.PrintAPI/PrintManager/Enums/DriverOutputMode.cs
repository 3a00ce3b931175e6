namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies whether the printer driver rasterizes its output.
    /// </summary>
    public enum DriverOutputMode
    {
        /// <summary>
        /// Undefined.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Device always rasterizes output.
        /// </summary>
        ForceRasterized = 1,
        /// <summary>
        /// Device prefers rasterized.
        /// </summary>
        PreferRasterized = 2,
        /// <summary>
        /// Device will not rasterize output.
        /// </summary>
        ForceNonrasterized = 3,
        /// <summary>
        /// Device prefers nonrasterized.
        /// </summary>
        PreferNonrasterized = 4
    }
}
