/*
 * Three lightweight EC primitive types, for a text font, a text style and a text angle, read and
 * write their values through delegates supplied at construction. A getter delegate returns the
 * stored value, and the get methods either return it or turn it into a string. An optional setter
 * delegate stores new values. When no setter is given, the property is read-only. String and int
 * writes are rejected. Double writes are rejected except by the angle type.
 */
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.ECObjectsException;
using Bentley.ECObjects.Schema;
using Bentley.Internal.MicroStation;
using System;
using Bentley.Properties;

namespace Bentley.Properties.TextProperties
{
    internal class LightWeightMstnFontType : LightweightPrimitiveType
    {
        /// <summary>
        /// The value comes back through the out parameter, and every read in this class goes
        /// through this delegate.
        /// </summary>
        public delegate void ValueDelegate (out object style, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue);
        public delegate void SetDelegate (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value);

        ValueDelegate m_valueDelegate;
        SetDelegate m_setDelegate;

        /// <summary>
        /// The setter may be null. SetNativeValue then throws ReadOnly, so passing null makes the
        /// property read-only.
        /// </summary>
        public LightWeightMstnFontType (ValueDelegate valueDelegate, SetDelegate setter)
            : base("MstnFont")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setter;
        }

        public override Type NativeCLRType
        {
            get
            {
                return typeof(Internal.MicroStation.MstnFont);
            }
        }

        /// <summary>
        /// There are three outcomes. A null value gives an empty string. An MstnFont gives its
        /// name. Any other object, such as a boxed number, throws CantConvert.
        /// </summary>
        public override string GetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object font = null;
            m_valueDelegate(out font, instanceData, propertyData, arrayIndex, propVal);
            if (font == null)
            {
                return string.Empty;
            }
            if (font is MstnFont)
            {
                return (font as MstnFont).GetName();
            }
            else
            {
                throw new CantConvert("string", "MstnFont");
            }
        }

        /// <summary>
        /// The delegate's result is returned unchanged, with no type check, so null or a non-font
        /// object passes straight through.
        /// </summary>
        public override object GetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object font;
            m_valueDelegate(out font, instanceData, propertyData, arrayIndex, propVal);
            return font;
        }

        /// <summary>
        /// The read-only check comes before Validate, and Validate comes before the setter. A
        /// rejected value therefore never reaches the setter delegate.
        /// </summary>
        public override void SetNativeValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            if (m_setDelegate == null)
            {
                throw new ReadOnly(propVal);
            }
            propVal.Validate(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, value);
        }

        /// <summary>
        /// String, int and double writes always throw, so SetNativeValue is the only way to change
        /// a font.
        /// </summary>
        public override void SetStringValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
        {
            // The exception names the type of the instance data, not the type of the incoming
            // value.
            throw new CantConvert(instanceData.GetType().Name, "MstnFont");
        }

        public override void SetIntValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
        {
            throw new CantConvert(instanceData.GetType().Name, "MstnFont");
        }

        public override void SetDoubleValue (object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
            throw new CantConvert(instanceData.GetType().Name, "MstnFont");
        }
    }

    /// <summary>
    /// This class follows the font type's delegate pattern under the name "TextStyle", but unlike
    /// the other two types it is public.
    /// </summary>
    public class LightWeightTextStyleType : LightweightPrimitiveType
    {
        public delegate void ValueDelegate(out object style, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value);

        ValueDelegate m_valueDelegate;
        SetDelegate m_setDelegate;

        public LightWeightTextStyleType(ValueDelegate valueDelegate, SetDelegate setter)
            : base("TextStyle")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setter;
        }

        public override Type NativeCLRType
        {
            get
            {
                return typeof (Internal.MicroStation.TextStyle);
            }
        }

        /// <summary>
        /// Unlike the font type, a null value is not turned into an empty string. Null fails the
        /// TextStyle type test and throws CantConvert.
        /// </summary>
        public override string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object val;

            m_valueDelegate(out val, instanceData, propertyData, arrayIndex, propVal);

            // Only a TextStyle object yields a string, and that string is its Name.
            if (val is Internal.MicroStation.TextStyle)
            {
                return (val as Internal.MicroStation.TextStyle).Name;
            }
            else
            {
                throw new CantConvert("string", "TextStyle");
            }
        }

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object val;
            m_valueDelegate(out val, instanceData, propertyData, arrayIndex, propVal);
            return val;
        }

        /// <summary>
        /// Text styles can only be assigned as native objects; string, int and double writes always
        /// throw.
        /// </summary>
        public override void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
        {
            throw new CantConvert(instanceData.GetType().Name, "TextStyle");
        }

        public override void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
        {
            throw new CantConvert(instanceData.GetType().Name, "TextStyle");
        }

        public override void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
            throw new CantConvert(instanceData.GetType().Name, "TextStyle");
        }

        /// <summary>
        /// The checks run in the same order as in the font type: read-only first, then validation,
        /// then the setter delegate.
        /// </summary>
        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            if (m_setDelegate == null)
            {
                throw new ReadOnly(propVal);
            }

            propVal.Validate(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, value);
        }
    }

    /// <summary>
    /// Angles are reported to the schema as plain doubles. The getter may also supply a
    /// TextPropertyStates value when the angle is not uniform.
    /// </summary>
    internal class LightWeightTextAngleType : LightweightPrimitiveType
    {
        public delegate void ValueDelegate(out object angle, object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue);
        public delegate void SetDelegate(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propValue, object value);

        ValueDelegate m_valueDelegate;
        SetDelegate m_setDelegate;

        public LightWeightTextAngleType(ValueDelegate valueDelegate, SetDelegate setter)
            : base("TextAngle")
        {
            m_valueDelegate = valueDelegate;
            m_setDelegate = setter;
        }

        /// <summary>
        /// For a LightweightPrimitiveType, NativeCLRType is used for the schema converter to convert the property to/from the CLR, so if the data layer
        /// puts data in in the wrong CLR type, the Schema Converter will fail somewhere. This value is what the schema converter will set the CLR type
        /// of the Class/Element to when you ask for its property value.
        /// </summary>
        public override Type NativeCLRType
        {
            get
            {
                return typeof (double);
            }
        }


        /// <summary>
        /// The delegate must supply a non-null value, because GetType is called on it before any
        /// conversion.
        /// </summary>
        public override string GetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object angle;
            m_valueDelegate(out angle, instanceData, propertyData, arrayIndex, propVal);

            // A TextPropertyStates marker is shown as the localized "VariesAcross" text instead of
            // a number. For example, a marker value yields that text, while 0.5 yields "0.5".
            if (angle.GetType() == typeof(TextPropertyStates))
            {
                return PropertyManager.GetLocalizedString("VariesAcross");
            }

            return angle.ToString();
        }

        public override object GetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal)
        {
            object angle;
            m_valueDelegate(out angle, instanceData, propertyData, arrayIndex, propVal);
            return angle;
        }

        /// <summary>
        /// String and int writes throw, but unlike the other two types, doubles can be written
        /// here.
        /// </summary>
        public override void SetStringValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, string value)
        {
            throw new CantConvert(instanceData.GetType().Name, "angle");
        }

        public override void SetIntValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, int value)
        {
            throw new CantConvert(instanceData.GetType().Name, "angle");
        }

        /// <summary>
        /// The double is boxed and sent to the same setter delegate as SetNativeValue, after the
        /// same read-only check and validation.
        /// </summary>
        public override void SetDoubleValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, double value)
        {
            if (m_setDelegate == null)
            {
                throw new ReadOnly(propVal);
            }

            propVal.Validate(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, value);
        }

        /// <summary>
        /// Any object reaches the setter once Validate accepts it. This includes the
        /// TextPropertyStates marker, if validation lets it through.
        /// </summary>
        public override void SetNativeValue(object instanceData, object propertyData, int arrayIndex, IECPropertyValue propVal, object value)
        {
            if (m_setDelegate == null)
            {
                throw new ReadOnly(propVal);
            }

            propVal.Validate(value);
            m_setDelegate(instanceData, propertyData, arrayIndex, propVal, value);
        }
    }
}
