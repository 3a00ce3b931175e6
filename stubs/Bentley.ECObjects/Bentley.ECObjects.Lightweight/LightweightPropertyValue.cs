// Stand-in for the EC framework's lightweight property value: reads and writes one value of the object behind a
// lightweight instance through the property's type; a write is refused when the value is read-only.
using System;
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
        public IECValueContainer Container => instance;
        public bool IsAlwaysNull => false;

        IECLightweightType LwType => property.LightweightType;

        public bool IsReadOnly
        {
            get
            {
                if (instance.IsReadOnly || NullAnswer == LWIsNullReturnValue.IsNullAndReadonly) return true;
                var check = property.IsReadOnlyDelegate ?? (LwType as LightweightPrimitiveType)?.IsReadOnlyDelegate ?? instance.LightweightClass.IsReadOnlyDelegate;
                if (check != null) return check(instance.InstanceData, property.PropertyData, arrayIndex, this);
                return property.IsReadOnly;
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
