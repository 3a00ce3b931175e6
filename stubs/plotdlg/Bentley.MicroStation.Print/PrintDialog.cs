// Stand-in for the host's Print dialog (MicroStation "plotdlg" assembly): the print set the Print dialog works on,
// made by the host's print manager on first request.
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
                printSet.IsModified = false;
            }
            return printSet;
        }
    }
}
