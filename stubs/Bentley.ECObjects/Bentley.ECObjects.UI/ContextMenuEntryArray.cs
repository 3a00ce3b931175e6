// Stand-in for Bentley.ECObjects.UI.ContextMenuEntryArray (EC framework UI): the entries of a context menu.
using System.Collections.Generic;

namespace Bentley.ECObjects.UI
{
    public class ContextMenuEntryArray : List<IECContextMenuEntry>
    {
    }
}
