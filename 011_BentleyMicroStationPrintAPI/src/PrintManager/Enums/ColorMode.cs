 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies color mode. Values are Monochrome, Grayscale, TrueColor.
    /// </summary>
    public enum ColorMode
    {
        /// <summary>
        /// Monochrome is 0, so an uninitialized ColorMode value reads Monochrome.
        /// </summary>
        Monochrome = 0,
        Grayscale = 1,
        TrueColor = 2
    }
}
