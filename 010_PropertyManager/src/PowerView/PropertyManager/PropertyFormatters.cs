/*
 * Defines the value formatters the property pane uses, one per value type, each tied to a matching
 * format provider. BasePropertyFormatter supplies the shared behaviour: editor conversions and DWG
 * format strings go to BaseFormatProvider, persistence goes to PropertyFormatter, and Register
 * binds a formatter to the extended type of a type name. Each subclass's Initialize registers one
 * instance of that subclass. GetFormatControl asks the subclass's provider for a control instance,
 * and GetFormattedString hands the value to that provider. Most of the formatters return an empty
 * string for a null value before reading it.
 */
using System;
using Bentley.ECObjects;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.UI;

namespace Bentley.Properties
{
    /// <summary>
    /// Base of the value formatters the property pane uses per type: the format-control instance of a mode and the
    /// value formatted under it.
    /// </summary>
    public abstract class BasePropertyFormatter : IECPropertyValueFormatter
    {
        public abstract IECInstance GetFormatControl(int mode, bool initializeAll);
        public abstract string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl);

        /// <summary>
        /// The same control is returned for every mode unless a subclass overrides this.
        /// </summary>
        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            return formatControl;
        }

        /// <summary>
        /// Turning null property values into editor values and back is left to BaseFormatProvider,
        /// and the two methods are expected to be used as a pair.
        /// </summary>
        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
        {
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
        {
            // By default, a change to a format property never asks the pane to refresh.
            refresh = false;
        }

        public IECInstance CreateFormatInstanceFromPersistent(byte[] serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromPersistent(serializedFormatControl);
        }

        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
        {
            // Subclasses that do not override this get the general-property DWG format string, and
            // requiredVersionNumber is set by that call.
            return BaseFormatProvider.GetDWGFormatStringForGeneralProperties(out requiredVersionNumber, maximumVersionNumber, property, formatControl);
        }

        /// <summary>Registers the formatter for the (primitive or extended) type of that name.</summary>
        internal static void Register(string typeName, IECPropertyValueFormatter formatter)
        {
            // Primitive type names and names such as "PropertyManagerFileName" both go through
            // CreateExtendedType, so the pane finds every formatter by an extended type.
            ECPropertyPane.SetExtendedTypePropertyValueFormatter(ECPropertyPane.CreateExtendedType(typeName), formatter);
        }
    }

    /// <summary>Formats string values (case conversion).</summary>
    public class StringPropertyFormatter : BasePropertyFormatter
    {
        /// <summary>
        /// The formatter is registered under the name of the primitive string type, so plain string
        /// properties use it.
        /// </summary>
        public static void Initialize() { Register(ECObjects.ECObjects.StringType.Name, new StringPropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return StringFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            // The value is passed as StringValue with no IsNull test, so StringFormatProvider
            // decides how a null value looks.
            return StringFormatProvider.GetFormattedString(propVal.StringValue, formatControl);
        }
    }
}

namespace Bentley.Properties
{
    /// <summary>Formats boolean values (True/False, Yes/No, On/Off words); other values as their string.</summary>
    public class BooleanPropertyFormatter : BasePropertyFormatter
    {
        public static void Initialize() { Register(ECObjects.ECObjects.BooleanType.Name, new BooleanPropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return BooleanFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            // A null value is shown as an empty string rather than as one of the true/false words.
            if (propVal.IsNull)
                return string.Empty;
            // a property of another value type shown as "Boolean" (a closed element's Fill is an ElementColor): its string
            if (!(propVal.NativeValue is bool flag))
                return propVal.StringValue;
            // flag is the bool taken from the pattern test above, and the third argument is passed
            // as null.
            return BooleanFormatProvider.GetFormattedString(flag, formatControl, null);
        }
    }

    /// <summary>Formats date-time values with the format of the control.</summary>
    public class DateTimePropertyFormatter : BasePropertyFormatter
    {
        public static void Initialize() { Register(ECObjects.ECObjects.DateTimeType.Name, new DateTimePropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return DateTimeFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            if (propVal.IsNull)
                return string.Empty;
            // The cast requires NativeValue to be a DateTime for every non-null value; any other
            // type throws InvalidCastException.
            return DateTimeFormatProvider.GetFormattedString((DateTime)propVal.NativeValue, formatControl);
        }
    }

    /// <summary>Formats double values with the accuracy of the control.</summary>
    public class DoublePropertyFormatter : BasePropertyFormatter
    {
        public static void Initialize() { Register(ECObjects.ECObjects.DoubleType.Name, new DoublePropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return DoubleFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            if (propVal.IsNull)
                return string.Empty;
            // DoubleValue is used instead of NativeValue, so the provider always receives a
            // double.
            return DoubleFormatProvider.GetFormattedDouble(propVal.DoubleValue, formatControl);
        }
    }

    /// <summary>Formats integer values.</summary>
    public class IntegerPropertyFormatter : BasePropertyFormatter
    {
        public static void Initialize() { Register(ECObjects.ECObjects.IntegerType.Name, new IntegerPropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return IntegerFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            if (propVal.IsNull)
                return string.Empty;
            // Convert.ToInt64 widens an int such as 42 to 42L, so int and long native values both
            // reach the provider as a long.
            return IntegerFormatProvider.GetFormattedInteger(Convert.ToInt64(propVal.NativeValue), formatControl);
        }
    }

    /// <summary>Formats file sizes (bytes, kilobytes, megabytes); properties get it through the extended type "PropertyManagerFileSize".</summary>
    public class FilesizePropertyFormatter : BasePropertyFormatter
    {
        public static IECInstance FileSizeExtendedType
        {
            // Each read calls CreateExtendedType again instead of keeping one instance.
            get { return ECPropertyPane.CreateExtendedType("PropertyManagerFileSize"); }
        }

        /// <summary>
        /// This binds through the extended-type property instead of Register, which amounts to the
        /// same CreateExtendedType and SetExtendedTypePropertyValueFormatter calls.
        /// </summary>
        public static void Initialize() { ECPropertyPane.SetExtendedTypePropertyValueFormatter(FileSizeExtendedType, new FilesizePropertyFormatter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return FilesizeFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            if (propVal.IsNull)
                return string.Empty;
            // The whole property value is handed over unconverted, not a number taken from it.
            return FilesizeFormatProvider.GetFormattedString(propVal, formatControl);
        }
    }

    /// <summary>Formats file names (path, root, extension parts); properties get it through the extended type "PropertyManagerFileName".</summary>
    public class FileNameConverter : BasePropertyFormatter
    {
        /// <summary>
        /// Registered under the extended-type name, so only properties declared with that extended
        /// type use this formatter.
        /// </summary>
        public static void Initialize() { Register("PropertyManagerFileName", new FileNameConverter()); }

        public override IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return FileNameFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public override string GetFormattedString(IECPropertyValue propVal, IECInstance formatControl)
        {
            // As for strings, no IsNull test is made, and StringValue goes straight to
            // FileNameFormatProvider.
            return FileNameFormatProvider.GetFormattedString(propVal.StringValue, formatControl);
        }
    }
}
