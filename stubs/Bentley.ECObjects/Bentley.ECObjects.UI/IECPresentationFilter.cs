// Stand-in for Bentley.ECObjects.UI.IECPresentationFilter (EC framework UI): decides whether a property is shown,
// read-only or hidden in a control.
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public interface IECPresentationFilter
    {
        PresentationFilterReturnValue FilterProperty(string requestor, string controlType, string propertyEnabler, string category,
            string stateFileName, IECPropertyValue propertyValue, ECInstanceListSet instanceListSet);
    }
}
