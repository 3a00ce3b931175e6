// Stand-in for the EC framework's property pane control (Bentley.ECObjects.UI.ECPropertyPane).
using System.Windows.Forms;

namespace Bentley.ECObjects.UI
{
    public partial class ECPropertyPane : UserControl
    {
        /// <summary>Raised before and after an editor changes a property in every instance shown (one undo step).</summary>
        public static event System.Action<ECEnumerablePropertyDescriptor> MultiInstanceBeforeChange, MultiInstanceAfterChange;

        public static void CallMultiInstanceBeforeChangeEvent(ECEnumerablePropertyDescriptor propertyDescriptor) => MultiInstanceBeforeChange?.Invoke(propertyDescriptor);

        public static void CallMultiInstanceAfterChangeEvent(ECEnumerablePropertyDescriptor propertyDescriptor) => MultiInstanceAfterChange?.Invoke(propertyDescriptor);
    }
}
