 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies the print destination type. Values are Device, File, Metafile.
    /// </summary>
    public enum Destination
    {
        /// <summary>
        /// Print directly to a printer
        /// </summary>
        Device = 0,
        /// <summary>
        /// Print to a file.
        /// </summary>
        File = 1,
        /// <summary>
        /// Print to a raster metafile.
        /// </summary>
        Metafile = 2
    }
}
