// Stand-in for the EC framework's lightweight property value: reads and writes one value of the object behind a
// lightweight instance through the property's type; a write is refused when the value is read-only.
using System;
using System.Linq;
using System.Globalization;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.ECObjects.Lightweight
{
    public class LightweightPropertyValue : IECPropertyValue
    {
        readonly LightweightInstance instance;
        readonly LightweightProperty property;
        readonly int arrayIndex;

        public LightweightPropertyValue(LightweightInstance instance, LightweightProperty property, int arrayIndex)
        {
            this.instance = instance;
            this.property = property;
            this.arrayIndex = arrayIndex;
        }

        public IECProperty Property => property;
        public IECType Type => property.Type;
        public IECInstance Instance => instance;
        public string AccessString => property.Name;
        public int ArrayIndex => arrayIndex;
        /// <summary>For a member of an array, the array value; else the instance, or for a member of a struct array the
        /// member's value (its ArrayIndex is the member's index).</summary>
        public virtual IECValueContainer Container => LwType is LightweightArrayType ? new LightweightArrayValue(instance, property, instance.ArrayIndex) : Owner;
        protected IECValueContainer Owner => instance.ArrayIndex >= 0 ? new LightweightStructMemberValue(instance) : (IECValueContainer)instance;
        public bool IsAlwaysNull => false;

        IECLightweightType LwType => property.LightweightType;

        public bool IsReadOnly
        {
            get
            {
                if (instance.IsReadOnly || NullAnswer == LWIsNullReturnValue.IsNullAndReadonly) return true;
                // Read-only when any of the property's, its type's and its class's delegates says so (the class's: e.g. a
                // locked element); with no delegate, the property's flag.
                var checks = new[] { property.IsReadOnlyDelegate, (LwType as LightweightType)?.IsReadOnlyDelegate, instance.LightweightClass.IsReadOnlyDelegate };
                if (checks.All(c => c == null)) return property.IsReadOnly;
                return checks.Any(c => c != null && c(instance.InstanceData, property.PropertyData, arrayIndex, this));
            }
        }

        LWIsNullReturnValue NullAnswer =>
            LwType.IsNullDelegate == null ? LWIsNullReturnValue.DontCare : LwType.IsNullDelegate(instance.InstanceData, property.PropertyData, arrayIndex, this);

        public bool IsNull
        {
            get
            {
                var answer = NullAnswer;
                if (answer >= LWIsNullReturnValue.Null) return true;
                if (answer == LWIsNullReturnValue.Valid) return false;
                return NativeValue == null;
            }
        }

        public bool TryGetStringValue(out string value)
        {
            value = IsNull ? null : StringValue;
            return !IsNull;
        }

        public bool TryGetDoubleValue(out double value)
        {
            value = IsNull ? 0.0 : DoubleValue;
            return !IsNull;
        }

        public object NativeValue
        {
            get { return LwType.GetNativeValue(instance.InstanceData, property.PropertyData, arrayIndex, this); }
            set
            {
                if (IsReadOnly) throw new ECObjectsException.ReadOnly(this);
                LwType.SetNativeValue(instance.InstanceData, property.PropertyData, arrayIndex, this, value);
                instance.OnPropertyValueChanged(this);
            }
        }

        public string StringValue
        {
            get { return LwType.GetStringValue(instance.InstanceData, property.PropertyData, arrayIndex, this); }
            set
            {
                if (IsReadOnly) throw new ECObjectsException.ReadOnly(this);
                LwType.SetStringValue(instance.InstanceData, property.PropertyData, arrayIndex, this, value);
                instance.OnPropertyValueChanged(this);
            }
        }

        public double DoubleValue
        {
            get { return LwType.GetDoubleValue(instance.InstanceData, property.PropertyData, arrayIndex, this); }
            set
            {
                if (IsReadOnly) throw new ECObjectsException.ReadOnly(this);
                LwType.SetDoubleValue(instance.InstanceData, property.PropertyData, arrayIndex, this, value);
                instance.OnPropertyValueChanged(this);
            }
        }

        public int IntValue
        {
            get { return LwType.GetIntValue(instance.InstanceData, property.PropertyData, arrayIndex, this); }
            set
            {
                if (IsReadOnly) throw new ECObjectsException.ReadOnly(this);
                LwType.SetIntValue(instance.InstanceData, property.PropertyData, arrayIndex, this, value);
                instance.OnPropertyValueChanged(this);
            }
        }

        public virtual bool IsArray => false;
        public bool IsStruct => false;
        public bool IsPrimitive => !IsArray;
        public virtual IECNamedValueContainer ContainedValues => null;
        public void SetToNull() => NativeValue = null;

        /// <summary>Throws when the value is not of the property's native type.</summary>
        public void Validate(object value)
        {
            if (value != null && !LwType.NativeCLRType.IsInstanceOfType(value))
                throw new ECObjectsException.CantConvert(value.GetType().Name, LwType.Name);
        }

        public override string ToString() => AccessString + "=" + StringValue;
    }

    /// <summary>The value of an array property (what the pane's converters take as an IECArrayValue): member N is read
    /// with array index N (its Container is this value); a member of an array of structs is a struct value
    /// (IECStructValue) of its members.</summary>
    public class LightweightArrayValue : LightweightPropertyValue, IECArrayValue, IECValueContainer, IECNamedValueContainer
    {
        public LightweightArrayValue(LightweightInstance instance, LightweightProperty property, int arrayIndex) : base(instance, property, arrayIndex) { }

        public int Count => IntValue;
        public override bool IsArray => true;
        public override IECNamedValueContainer ContainedValues => this;
        public override IECValueContainer Container => Owner;
        public IECClass ClassDefinition => Instance.ClassDefinition;

        public IECPropertyValue this[int index]
        {
            get
            {
                var structClass = ((LightweightArrayType)Type).StructClass;
                var instance = (LightweightInstance)Instance;
                return structClass == null ? new LightweightPropertyValue(instance, (LightweightProperty)Property, index)
                    : (IECPropertyValue)new LightweightStructMemberValue(new LightweightInstance(structClass, instance.InstanceData) { ArrayIndex = index, ArrayValue = this, ReferenceObject = instance.ReferenceObject });
            }
        }

        /// <summary>The member written "[index]".</summary>
        public IECPropertyValue this[string accessString] => GetPropertyValue(accessString);
        public IECPropertyValue GetPropertyValue(string accessString) =>
            int.TryParse(accessString.Trim('[', ']'), out var index) && index >= 0 && index < Count ? this[index] : null;

        public void RemoveAt(int index) => throw new ECObjectsException.ReadOnly(this);

        public System.Collections.Generic.IEnumerator<IECPropertyValue> GetEnumerator() => Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
        public System.Collections.IEnumerator GetEnumerator(bool includeNulls) => this.Where(v => includeNulls || !v.IsNull).GetEnumerator();
    }
}
