namespace Bentley.Building.Mechanical.ComponentLibrary.HvacComponents
{
    /// <summary>
    /// The port IDs of a cross (HvacRoundReducerCross): main, run, then the branches in turn.
    /// </summary>
    public enum BMHvacEITInstancePort
    {
        Main = 1,
        Run = 2,
        Branch_1 = 3,
        Branch_2 = 4
    }

    /// <summary>
    /// The port IDs of an inline device with a second inlet (DualInletVariableAirVolumeDevice).
    /// </summary>
    public enum CheckIOPortIDs
    {
        Main = 1,
        Run = 2,
        Inlet2 = 3
    }

    /// <summary>
    /// The port names of an inline device with a second inlet, as the ports' Name.
    /// </summary>
    public enum PortName
    {
        MAIN_PORT,
        RUN_PORT,
        INLET2_PORT
    }

    /// <summary>
    /// The port IDs of a two-port fitting (RoundOffset).
    /// </summary>
    public enum FittingTransitionPorts
    {
        MAIN_PORT = 1,
        RUN_PORT = 2
    }

    /// <summary>
    /// The option with which a body set is saved (BMGatheredElement.SaveBodySet): the main surface, saved as usual.
    /// </summary>
    public static class ShapeBodySetNames
    {
        public const int MainSurface = 0;
    }

    /// <summary>
    /// The option with which body and cutting tool sets are saved (BMGatheredElement.SaveBodySet / SaveCuttingToolSet /
    /// SetCuttingToolSubsetKeepPoint): the body, saved as usual.
    /// </summary>
    public static class BMdCreationType
    {
        public const int Body = 0;
    }

    /// <summary>
    /// The fill mode handed to BMApplication.Create*Element: 0 not filled (as the other callers pass).
    /// </summary>
    public static class MsdFillType
    {
        public const int NotFilled = 0;
    }

    /// <summary>
    /// Angles the HVAC fittings draw arcs with, in radians.
    /// </summary>
    public static class Constants
    {
        public const double PI = System.Math.PI;
        public const double HalfPI = System.Math.PI / 2.0;
    }
}
