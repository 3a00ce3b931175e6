namespace Bentley.Building.Mechanical.ComponentLibrary.Common
{
    /// <summary>
    /// Indexes of a component's placement points (PlacementPoints): the origin (base point) is the first one the
    /// equipment scripts add (HvacChiller.Setup); HvacWatercooledChiller moves it.
    /// </summary>
    public static class BMPlacementPoint
    {
        public const int Origin = 0;
    }
}
