// Stand-in for Bentley.Internal.MicroStation.WinForms.LMReferenceState (MicroStation level-mask dialog): whether a
// reference attachment shows in a view.
namespace Bentley.Internal.MicroStation.WinForms
{
    public enum LMReferenceState
    {
        ReferenceDisplayOff = 0,
        ReferenceDisplayCapableBackground = 1,
    }
}
