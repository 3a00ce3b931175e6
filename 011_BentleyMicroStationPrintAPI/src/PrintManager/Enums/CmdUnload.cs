 
namespace Bentley.MicroStation.Print
{
    /// <summary>
    /// Unload option. Values are: Undefined, Never, Always, IfLoaded.
    /// </summary>
    public enum CmdUnload
    {
        /// <summary>
        /// Undefined is 0, so an uninitialized field of this type reads Undefined.
        /// </summary>
        Undefined = 0,
        Never = 1,
        Always = 2,
        IfLoaded = 3
    }
}
