// Stand-in for Bentley.EC.AbstractUI.IECToolBarProvider (EC framework): an extension that gives the EC browser tool
// bars for the context named in the extended parameters.
using Bentley.Collections;
using Bentley.ECSystem.Session;

namespace Bentley.EC.AbstractUI
{
    public interface IECToolBarProvider
    {
        AUICommandItemList[] GetToolBars(ECSession session, IExtendedParameters extendedParameters);
    }
}
