 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies the auto align mode. Values are None, XAxis, YAxis.
    /// </summary>
    public enum AutoAlignMode
    {
        /// <summary>
        /// None is 0, so an uninitialized field of this type reads None.
        /// </summary>
        None = 0,
        XAxis = 1,
        YAxis = 2
    }
}
