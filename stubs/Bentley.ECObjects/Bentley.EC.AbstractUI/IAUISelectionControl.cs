// Stand-in for Bentley.EC.AbstractUI.IAUISelectionControl (EC framework): a control (tree, grid) holding selected
// display items.
using System.Collections.Generic;
using Bentley.ECObjects.Instance;

namespace Bentley.EC.AbstractUI
{
    public interface IAUISelectionControl
    {
        void SelectIECInstances(IEnumerable<IECInstance> instances);
        IEnumerable<AUIDisplayItem> SelectedDisplayItems { get; }
        int SelectedDisplayItemsCount { get; }
    }
}
