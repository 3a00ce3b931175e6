 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Specifies DesignAreaMode type. Values are View, Fence, Sheet.
    /// </summary>
    public enum DesignAreaMode
    {
        /// <summary>
        /// View is 0, so an uninitialized DesignAreaMode value reads View.
        /// </summary>
        View = 0,
        Fence = 1,
        Sheet = 2
    }
}
