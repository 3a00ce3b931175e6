namespace Bentley.Building.Mechanical.ComponentLibrary.Tray
{
    /// <summary>
    /// Port IDs of the tray components (the IDs their constructors give the ports).
    /// </summary>
    public enum ePort
    {
        Main = 1,
        Run = 2
    }
}
