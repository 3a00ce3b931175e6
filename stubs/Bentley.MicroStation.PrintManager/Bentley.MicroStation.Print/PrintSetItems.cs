// Stand-in for the print manager's item list (MicroStation print manager): the items of a print set or folder.
using System.Collections.Generic;

namespace Bentley.MicroStation.Print
{
    public class PrintSetItems : List<IPrintSetItem>, IPrintSetItems
    {
        public void Replace(IPrintSetItem oldItem, IPrintSetItem newItem) => this[IndexOf(oldItem)] = newItem;
    }
}
