// Stand-in for Bentley.Internal.MicroStation.WinForms.LevelNameValueHolder (MicroStation level-mask dialog): a level
// of a level mask and whether it is on.
namespace Bentley.Internal.MicroStation.WinForms
{
    public class LevelNameValueHolder
    {
        public LevelNameValueHolder(ulong index, string name, bool state) { Index = index; Name = name; State = state; }

        public ulong Index { get; }
        public string Name { get; }
        public bool State { get; set; }
    }
}
