// Stand-in for Bentley.ECObjects.ECObjectsException.ReadOnly (EC framework): a write to a read-only property value.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.ECObjectsException
{
    public class ReadOnly : InvalidOperationException
    {
        public ReadOnly(IECPropertyValue propertyValue)
            : base("property " + (propertyValue == null ? "" : propertyValue.AccessString) + " is read-only") { }
    }
}
