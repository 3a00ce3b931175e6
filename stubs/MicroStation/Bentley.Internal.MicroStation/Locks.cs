// Stand-in for Bentley.Internal.MicroStation.Locks (MicroStation host API): the session's locks, plain values that a
// tool's settings switch on and off.
namespace Bentley.Internal.MicroStation
{
    public static class Locks
    {
        public static bool AssociationLockEnabled { get; set; }
        public static bool AngleLockEnabled { get; set; }
        public static bool AxisLockEnabled { get; set; }
        public static bool CellStretchLockEnabled { get; set; }
        public static bool ConstructionPlaneLockEnabled { get; set; }
        public static bool DepthLockEnabled { get; set; }
        public static bool GraphicGroupLockEnabled { get; set; }
        public static bool GridLockEnabled { get; set; }
        public static bool IsometricLockEnabled { get; set; }
        public static bool LevelLockEnabled { get; set; }
        public static bool ScaleLockEnabled { get; set; }
        public static bool SnapLockEnabled { get; set; }
        public static bool TextNodeLockEnabled { get; set; }
        public static bool UnitLockEnabled { get; set; }
        public static bool AnnotationScaleLockEnabled { get; set; }
        public static bool PatternAssociationLockEnabled { get; set; }
        public static bool FenceClip { get; set; }
        public static bool FenceOverlap { get; set; }
        public static bool FenceVoid { get; set; }
        public static bool SharedCells { get; set; }
        public static bool TrueScaleCells { get; set; }
    }
}
