// Stand-in for Bentley.Internal.MicroStation.WinForms.ILevelMaskHost (MicroStation level-mask dialog): an element
// that has a level mask (a view).
namespace Bentley.Internal.MicroStation.WinForms
{
    public interface ILevelMaskHost
    {
        LevelMaskTreeHandle GetLevelMask();
        void SetLevelMask(LevelMaskTreeHandle levelMask);
    }
}
