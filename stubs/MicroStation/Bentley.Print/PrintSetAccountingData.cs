// Stand-in for Bentley.Print.PrintSetAccountingData (MicroStation print library): accounting data of a publish run;
// the print API only creates and hands it on.
namespace Bentley.Print
{
    public class PrintSetAccountingData
    {
    }
}
