/*
 * Adapts ordinary .NET properties, read and written through reflection, to the lightweight EC type
 * system. Each LightweightReflectionType wraps one PropertyInfo and sends every typed get or set
 * to it according to the property's CLR type. It throws CantConvert when the requested accessor
 * does not match that type. Doubles flagged as distances on a TextStyle are stored in UORs on the
 * object but exchanged with callers in meters, converted through the style's associated model
 * reference. TStyleClass is a lightweight class whose new instances are tied to the active model.
 */
using System;
using System.Reflection;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.ECObjectsException;
using System.Windows.Forms;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Geometry;
using Bentley.ECObjects;

namespace Bentley.Properties.Model
    {
    internal class LightweightReflectionType : LightweightPrimitiveType
        {
        private PropertyInfo m_propertyInfo;  ///< PropertyInfo for the native type value
        private bool m_distance;  ///< true if the type represents a distance in meters

        /// <summary>
        /// Every instance shares the base type name "ReflectedGenericType"; the wrapped
        /// PropertyInfo and the distance flag are the only state that differs between instances.
        /// </summary>
        public LightweightReflectionType(PropertyInfo propertyInfo, bool distance) 
            : base ("ReflectedGenericType")
            {
            m_propertyInfo = propertyInfo;
            m_distance = distance;
            }

        /// <summary>
        /// Return the native PropertyInfo type to interact with the property
        /// </summary>
        /// <value>
        /// Type of the property stored in m_propertyInfo.  If incorrect exceptions can be thrown.
        /// </value>
        public override Type NativeCLRType
            {
            get
                {
                return (m_propertyInfo.PropertyType);
                }
            }

        public override String GetStringValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal)
            {
            // The property type must be exactly string; nothing is converted, so an Int32 property
            // throws CantConvert instead of returning its text.
            if (m_propertyInfo.PropertyType == typeof(string))
                {
                // The "as" cast yields null when the property itself holds null.
                return (m_propertyInfo.GetValue(instanceData, null) as string);
                }
            else
                {
                throw new CantConvert("string", m_propertyInfo.PropertyType.Name);
                }
            }

        public override void SetStringValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal, string value)
            {
            if (m_propertyInfo.PropertyType == typeof(string))
                {
                m_propertyInfo.SetValue(instanceData, value, null);
                }
            else
                {
                throw new CantConvert("string", m_propertyInfo.PropertyType.Name);
                }
            }

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal)
            {
            // Doubles are routed through GetDoubleValue so that distance properties come back in
            // meters; every other type returns the raw boxed value from the getter.
            if (m_propertyInfo.PropertyType == typeof(Double))
                {
                return GetDoubleValue(instanceData, propertyData, arrayIndex, propVal);
                }
            else
                {
                return m_propertyInfo.GetValue(instanceData, null);
                }
            }

        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal, object value)
            {
            // Validation runs before any type dispatch, so a value rejected by propVal never
            // reaches the underlying object.
            propVal.Validate(value);
            if (m_propertyInfo.PropertyType == typeof(Double))
                {
                // The unboxing cast needs a boxed Double; a boxed Int32 or Single here raises
                // InvalidCastException rather than being widened.
                SetDoubleValue(instanceData, propertyData, arrayIndex, propVal, (Double)value);
                return;
                }
            else if (m_propertyInfo.PropertyType == typeof(Boolean))
                {
                // Explicitly convert it to boolean and set it.
                Boolean bvalue = Convert.ToBoolean(value);
                m_propertyInfo.SetValue(instanceData, bvalue, null);
                }
            else
                {
                TextStyle tstyle = instanceData as TextStyle;
                // The line spacing enum is recognised by its full type name string, not by a
                // typeof comparison.
                if (null != tstyle && String.Compare(m_propertyInfo.PropertyType.FullName, "Bentley.MicroStation.Text.LineSpacingType") == 0)
                    {
                    // The value is converted to UInt32 and mapped through the style's
                    // ConvertLineSpacingValue into LineSpacing, and the raw value is then still
                    // written through reflection below.
                    tstyle.LineSpacing = tstyle.ConvertLineSpacingValue(Convert.ToUInt32(value));
                    }

                m_propertyInfo.SetValue(instanceData, value, null);
                }
            }

        public override Int32 GetIntValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal)
            {
            if (m_propertyInfo.PropertyType == typeof(Int32))
                {
                return ((Int32)m_propertyInfo.GetValue(instanceData, null));
                }

            if (m_propertyInfo.PropertyType == typeof(uint))
                {
                // The unchecked cast reinterprets the bits, so a stored uint above Int32.MaxValue
                // comes back negative; for example, 4294967295 returns -1.
                return unchecked((Int32)(uint)m_propertyInfo.GetValue(instanceData, null));
                }

            // Any other property type falls back to the base class behaviour.
            return base.GetIntValue(instanceData, propertyData, arrayIndex, propVal);
            }

        public override void SetIntValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal, Int32 value)
            {
            // NativeCLRType returns the same PropertyType that the getter tests. The unchecked
            // cast is the inverse of GetIntValue, so -1 is stored as 4294967295.
            if (this.NativeCLRType == typeof(uint))
                {
                m_propertyInfo.SetValue(instanceData, unchecked((uint)value), null);
                }
            else if (this.NativeCLRType == typeof(Int32))
                {
                m_propertyInfo.SetValue(instanceData, value, null);
                }
            else
                {
                throw new CantConvert("int", m_propertyInfo.PropertyType.Name);
                }
            }

        public override Double GetDoubleValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal)
            {
            if (m_propertyInfo.PropertyType != typeof(Double))
                {
                // Non-double properties defer to the base implementation.
                return base.GetDoubleValue(instanceData, propertyData, arrayIndex, propVal);
                }

            Double value = (Double)m_propertyInfo.GetValue(instanceData, null);

            if (false == m_distance)
                {
                // Doubles that are not distances are returned unchanged.
                return (value);
                }


            TextStyle tStyle = instanceData as TextStyle;
            // A distance property on an object that is not a TextStyle has no model to convert
            // against, so the stored value is returned as is.
            if (null == tStyle)
                return (value);

            // The stored UOR value is converted to meters using the model that the style belongs
            // to.
            return PropertyManager.UORsToMeters(value, tStyle.AssociatedModelReference);
            }

        public override void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, Bentley.ECObjects.Instance.IECPropertyValue propVal, Double value)
            {
            TextStyle tStyle = instanceData as TextStyle;
            // A distance set on an object that is not a TextStyle is silently dropped; this also
            // keeps the next line from using a null style.
            if (null == tStyle && m_distance)
                return;

            // The conversion happens before the type check, so a non-double property still
            // converts and then throws CantConvert.
            Double val = m_distance ? PropertyManager.MetersToUORs(value, tStyle.AssociatedModelReference) : value;

            if (m_propertyInfo.PropertyType == typeof(Double))
                {
                m_propertyInfo.SetValue(instanceData, val, null);
                return;
                }
            else
                {
                throw new CantConvert("double", m_propertyInfo.PropertyType.Name);
                }
            }
        } //LightweightReflectionType


    /// <summary>
    /// Lightweight class whose constructor keeps the given schema in m_schema and whose instances
    /// are bound to the active model when created.
    /// </summary>
    internal class TStyleClass : LightweightClass
        {
        public TStyleClass(string name, IECSchema schema) : base(name)
            {
            m_schema = schema;
            }

        public override IECInstance CreateInstance(object instanceData)
            {
            // The base class builds the instance around instanceData.
            IECInstance instance = base.CreateInstance(instanceData);
            // Every instance made here gets ModelReference.Active as its ReferenceObject, whatever
            // model instanceData comes from.
            instance.ReferenceObject = ModelReference.Active;

            return (instance);
            }
        }
    }
