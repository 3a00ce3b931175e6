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
        /// <summary>The instance; for a member of a struct array, the member's value (its ArrayIndex is the member's index).</summary>
        public IECValueContainer Container => instance.ArrayIndex >= 0 ? new LightweightStructMemberValue(instance) : (IECValueContainer)instance;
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

        public bool IsArray => false;
        public bool IsStruct => false;
        public bool IsPrimitive => true;
        public IECNamedValueContainer ContainedValues => null;
        public void SetToNull() => NativeValue = null;

        /// <summary>Throws when the value is not of the property's native type.</summary>
        public void Validate(object value)
        {
            if (value != null && !LwType.NativeCLRType.IsInstanceOfType(value))
                throw new ECObjectsException.CantConvert(value.GetType().Name, LwType.Name);
        }

        public override string ToString() => AccessString + "=" + StringValue;
    }
}
