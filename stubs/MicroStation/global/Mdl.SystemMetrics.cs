// Stand-in for the Windows function user32 GetSystemMetrics that the material picker (007) lays itself out by: the
// metrics come from WinForms' SystemInformation; an index the stand-in does not know gives 0, as Windows does.
using System.Windows.Forms;

public static unsafe partial class Mdl
{
    public static int GetSystemMetrics(int nIndex)
    {
        switch (nIndex)
        {
            case 2: return SystemInformation.VerticalScrollBarWidth;   // SM_CXVSCROLL
            case 38: return SystemInformation.IconSpacingSize.Width;   // SM_CXICONSPACING
            case 49: return SystemInformation.SmallIconSize.Width;     // SM_CXSMICON
            // Windows answers every index it defines, but this stub gives 0 for every index other
            // than these three.
            default: return 0;
        }
    }
}
