// Stand-in for the host's Print dialog (MicroStation "plotdlg" assembly): the print set the Print dialog works on,
// made by the host's print manager on first request with the print definitions of the active design file; the first
// (the active model's) is made the print definition being printed (MicroStationManaged.ActivePrintDefinition).
using Bentley.Print;
using HostStandIn;

namespace Bentley.MicroStation.Print
{
    public static class PrintDialog
    {
        static IPrintSet printSet;

        public static IPrintSet GetPrintDialogPrintSet()
        {
            if (printSet == null)
            {
                printSet = PrintManagerProxy.GetLocalPrintManager().CreatePrintSet();
                printSet.Name = "Print dialog";
                foreach (var definition in printSet.CreatePrintDefinitions(new FileSpec(Session.ActiveFile.Path), null))
                    printSet.Items.Add(definition);
                printSet.IsModified = false;
                MicroStationManaged.ActivePrintDefinition = printSet.GetPrintDefinitionList(null, true)[0];
            }
            return printSet;
        }
    }
}
