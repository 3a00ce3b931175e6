namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// This enum represents Filter Level of Detail (LOD) flags. They represent the state
    /// of the Filter LOD change box in the Printer Driver.
    /// </summary>
    public enum FilterLODFlags
    {
        /// <summary>
        /// Filtering is off (flags set to "OFF").
        /// </summary>
        Off = 0,
        /// <summary>
        /// Lower level of details (intermediate polygons) are shown.
        /// </summary>
        ShowRange = 1,
        /// <summary>
        /// Nothing is shown when the zoom factor is below the lower LOD limit (the same as before implementation of LOD feature).
        /// </summary>
        ShowNothing = 2
    }
}
