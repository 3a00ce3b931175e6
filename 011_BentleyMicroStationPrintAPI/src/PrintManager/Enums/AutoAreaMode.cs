 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies the auto area mode.
    /// </summary>
    public enum AutoAreaMode
    {
        /// <summary>
        /// Fit is 0, the default value and the mode SettingsAutoArea starts in.
        /// </summary>
        Fit = 0,
        Shape = 1,
        AllShapes = 2,
        Cell = 3,
        AllCells = 4,
        NamedView = 5,
        AllNamedViews = 6
    }
}
