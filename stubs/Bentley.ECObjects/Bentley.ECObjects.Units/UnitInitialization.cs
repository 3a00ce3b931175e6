// Stand-in for Bentley.ECObjects.Units.UnitInitialization (EC units): readies the units system (the stand-in's
// standard units need nothing more than being loaded).
namespace Bentley.ECObjects.Units
{
    public static class UnitInitialization
    {
        public static bool Initialized { get; private set; }
        public static void Initialize() => Initialized = true;
    }
}
