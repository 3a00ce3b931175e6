// Stand-in for Bentley.EC.AbstractUI.IAUICommandManagerExtension (EC framework): an extension that gives the EC
// browser commands for a display item.
using Bentley.Collections;
using Bentley.ECSystem.Session;

namespace Bentley.EC.AbstractUI
{
    public interface IAUICommandManagerExtension
    {
        AUICommandItemList GetCommandItems(ECSession session, AUIDisplayItem displayItem, IExtendedParameters context);
    }
}
