// Stand-in for the print manager's common part of print set items (MicroStation print manager): a named item holding
// its custom properties and property values in memory (the print set and its print definitions).
using System;
using System.Collections.Generic;

namespace Bentley.MicroStation.Print
{
    public abstract class PrintSetItem
    {
        /// <summary>The values set by access string (the print organizer's property enabler shows them).</summary>
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        protected static Exception NotInStandIn(string what) => new NotSupportedException(what + " is not in the print manager stand-in");

        public event PropertyValueChangedDelegate OnPropertyValueChanged;

        public string Name
        {
            get { return (string)GetPropertyValue(PrintSetItemPropertyName.Name); }
            set { SetPropertyValue(PrintSetItemPropertyName.Name, value); }
        }

        public Guid Key { get; } = Guid.NewGuid();
        public bool IsModified { get; set; }
        public IDictionary<string, string> CustomProperties { get; } = new Dictionary<string, string>();
        public bool EnablePropertyChangedEvent { get; set; } = true;
        public IDictionary<string, Bentley.Print.FileSpec> AssociatedFileSpecs { get; } = new Dictionary<string, Bentley.Print.FileSpec>();

        public void SetCustomPropertiesModified() => IsModified = true;

        public int ArrayPropertyCount(string accessString) => throw NotInStandIn("ArrayPropertyCount");
        public int ArrayPropertyIsFixedSize(string accessString) => throw NotInStandIn("ArrayPropertyIsFixedSize");
        public bool ArrayPropertyRemoveAt(string accessString, int arrayIndex) => throw NotInStandIn("ArrayPropertyRemoveAt");
        public bool ArrayPropertyClear(string accessString) => throw NotInStandIn("ArrayPropertyClear");
        public IPrintSetItem Copy(bool generateUniqueKey) => throw NotInStandIn("Copy");

        /// <summary>The value of an access string (a copy of a cloneable value), else null.</summary>
        public object GetPropertyValue(string accessString)
        {
            if (accessString == PrintSetItemPropertyName.Key) return Key;
            return Values.TryGetValue(accessString, out var value) ? (value as ICloneable)?.Clone() ?? value : null;
        }

        /// <summary>Keeps the value (a copy of a cloneable value); the key cannot be set.</summary>
        public bool SetPropertyValue(string accessString, object propertyValue)
        {
            if (accessString == PrintSetItemPropertyName.Key) return false;
            Values[accessString] = (propertyValue as ICloneable)?.Clone() ?? propertyValue;
            IsModified = true;
            if (EnablePropertyChangedEvent) OnPropertyValueChanged?.Invoke(this, accessString);
            return true;
        }
    }
}
