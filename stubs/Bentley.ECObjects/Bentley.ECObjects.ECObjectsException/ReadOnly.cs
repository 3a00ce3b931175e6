// Stand-in for Bentley.ECObjects.ECObjectsException.ReadOnly (EC framework): a write to a read-only property value.
using System;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.ECObjectsException
{
    public class ReadOnly : InvalidOperationException
    {
        public ReadOnly(IECPropertyValue propertyValue)
            : base("property " + (propertyValue == null ? "" : propertyValue.AccessString) + " is read-only") { }

        /// <summary>An instance (by its id) that cannot be changed.</summary>
        public ReadOnly(string instanceId) : base("instance " + instanceId + " is read-only") { }
    }
}
