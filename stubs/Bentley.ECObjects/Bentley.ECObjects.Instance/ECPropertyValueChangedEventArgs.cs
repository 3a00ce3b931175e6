// Stand-in for Bentley.ECObjects.Instance.ECPropertyValueChangedEventArgs (EC framework): which value changed.
using System;

namespace Bentley.ECObjects.Instance
{
    public class ECPropertyValueChangedEventArgs : EventArgs
    {
        public ECPropertyValueChangedEventArgs(IECPropertyValue propertyValue)
        {
            PropertyValue = propertyValue;
        }

        public IECPropertyValue PropertyValue { get; }
    }
}
