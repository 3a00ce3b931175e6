// Stand-in for Bentley.ECObjects.UI.ECMenuProviderList (EC framework UI): the context-menu providers of a control.
using System.Collections.Generic;

namespace Bentley.ECObjects.UI
{
    public class ECMenuProviderList : List<IECContextMenuProvider>
    {
    }
}
