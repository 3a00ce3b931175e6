namespace Bentley.Building.Mechanical.ComponentLibrary.Equipment
{
    /// <summary>
    /// Status of a nozzle in the nozzle manager, written into the nozzle's NOZMGR_STATUS property by the
    /// IScriptNozzleHolder equipment scripts (StorageTank.CreateNozzles): the nozzle was created by the script.
    /// </summary>
    public enum StatusAttributes
    {
        Created = 1,
    }
}
