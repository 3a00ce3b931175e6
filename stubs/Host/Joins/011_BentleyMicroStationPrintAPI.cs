// Joins 011_BentleyMicroStationPrintAPI to the host: MicroStation's Print dialog works on a print set, which plug-ins
// reach through PrintManagerProxy (the print manager and the Print dialog are the host's, loaded by name).
// "host print dialog" opens the Print dialog stand-in and prints its print set and the printer configuration folder.
using Bentley.MicroStation.Print;
using HostStandIn;

namespace Host.Joins
{
    public static class PrintApiJoin
    {
        [HostKeyin("host print dialog")]
        public static void PrintDialog(string unparsed)
        {
            var printSet = PrintManagerProxy.GetPrintDialogPrintSet();
            Session.Out.WriteLine($"print set {printSet.Name}: {printSet.GetPrintDefinitionCount(true)} print definitions");
            var folder = PrintManagerProxy.GetLocalPrintManager().GetMsPltcfgPathFirstDir();
            Session.Out.WriteLine("printer configurations: " + (folder ?? "(MS_PLTCFG_PATH not defined)"));
        }
    }
}
