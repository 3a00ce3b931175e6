namespace Bentley.Building.Mechanical.Api
{
    /// <summary>
    /// Describes a port of a component and its connection state.
    /// </summary>
    public class PortInfo
    {
        public int portID;
        public BMECObject owner;
        public bool isOpenPort;
        /// <summary>
        /// Reference to another PortInfo; stays null until a caller assigns it.
        /// </summary>
        public PortInfo inlinePort;
    }
}
