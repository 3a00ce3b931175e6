 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies Serial Port Handshake protocol. Values are Direct, XonXoff, AckNak.
    /// </summary>
    public enum Handshake
    {
        /// <summary>
        /// Explicit values keep the stored numbers stable if members are reordered.
        /// </summary>
        Direct = 0,
        XonXoff = 1,
        AckNak = 2
    }
}
