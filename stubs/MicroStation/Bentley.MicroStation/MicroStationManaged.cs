// Stand-in for MicroStation's managed host class Bentley.MicroStation.MicroStationManaged (reached by reflection):
// what is being printed. The host sets these while a print runs and clears them after; in the console stand-in the
// Print dialog (stubs/plotdlg) sets the print definition of its print set.
namespace Bentley.MicroStation
{
    public static class MicroStationManaged
    {
        /// <summary>The print definition being printed (an IPrintDefinition), or null.</summary>
        public static object ActivePrintDefinition { get; set; }
        /// <summary>The EC surrogate of the print definition being printed, or null.</summary>
        public static object ActivePrintDefinitionSurrogate { get; set; }
        /// <summary>The EC surrogate of the print set being printed, or null.</summary>
        public static object ActivePrintSetSurrogate { get; set; }

        public static object GetActivePrintDefinition() => ActivePrintDefinition;
        public static object GetActivePrintDefinitionSurrogate() => ActivePrintDefinitionSurrogate;
        public static object GetActivePrintSetSurrogate() => ActivePrintSetSurrogate;
    }
}
