// Stand-in for Bentley.ECObjects.UI.ECFilterList (EC framework UI): presentation filters asked in turn; the first
// opinion other than NoOpinion wins.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public class ECFilterList : List<IECPresentationFilter>
    {
        public PresentationFilterReturnValue FilterProperty(string requestor, string controlType, string propertyEnabler, string category,
            string stateFileName, IECPropertyValue propertyValue, ECInstanceListSet instanceListSet)
        {
            foreach (var filter in this)
            {
                var result = filter.FilterProperty(requestor, controlType, propertyEnabler, category, stateFileName, propertyValue, instanceListSet);
                if (result != PresentationFilterReturnValue.NoOpinion) return result;
            }
            return PresentationFilterReturnValue.NoOpinion;
        }
    }
}
