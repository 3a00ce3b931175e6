// Stand-in for Bentley.ECObjects.UI.IECContextMenuProvider (EC framework UI): adds entries to a property control's
// context menu.
using System.ComponentModel;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.UI
{
    public interface IECContextMenuProvider
    {
        IECContextMenuEntry[] GetMenuItems(string requestor, string controlType, bool isEditingValue, string category,
            ICustomTypeDescriptor typeDescriptor, IECPropertyValue firstPropertyValue, ECEnumerablePropertyDescriptor propertyDescriptor,
            object control, ContextMenuEntryArray menuCollection);
    }
}
