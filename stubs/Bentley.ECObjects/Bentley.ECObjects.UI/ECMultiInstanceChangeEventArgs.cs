// Stand-in for Bentley.ECObjects.UI.ECMultiInstanceChangeEventArgs (EC framework UI): tells that a property control
// changes (or changed) one property in every instance it shows.
using System;

namespace Bentley.ECObjects.UI
{
    public class ECMultiInstanceChangeEventArgs : EventArgs
    {
        public ECMultiInstanceChangeEventArgs(ECEnumerablePropertyDescriptor propertyDescriptor) { PropertyDescriptor = propertyDescriptor; }

        public ECEnumerablePropertyDescriptor PropertyDescriptor { get; }
    }
}
