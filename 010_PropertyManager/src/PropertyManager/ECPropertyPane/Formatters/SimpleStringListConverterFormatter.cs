using System;
using System.ComponentModel;
using System.Windows.Forms;
using Bentley.UI;
using Bentley.Interop;
using Bentley.MicroStation;
using Bentley.Internal;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.UI;
using Bentley.ECObjects.Units;


namespace Bentley.Properties
{
    /// <summary>
    /// This class implement the IECPropertyValueFormatter and subclasses the class ECSimpleStringListTypeConverter to provide specific behavior
    /// for a string typed property value.
    /// It is an abstract class that should be subclassed and can then be used as a standard Property Converter for
    /// String Type ECProperties that inherit string formatting attributes as defined in SF_StringFormatAttributes.ecschema.xml.
    /// 
    /// It contains a default implementation mapping the ECProperty standard formatting members to the ECPropertyPane Format Editor.
    /// To change this mapping, override the methods: 
    ///             GetFormatControl, 
    ///             ConvertFormatControlToMode, 
    ///             ConvertToEditorFormatInstance, 
    ///             ConvertFromEditorFormatInstance and 
    ///             HandleFormatPropertyValueChanged.
    /// </summary>
    /// <remarks> This class is internal and cannot be inherited outside of this assembly</remarks>
    internal abstract class SimpleStringListConverterFormatter : ECSimpleStringListTypeConverter, IECPropertyValueFormatter
    {
        #region Constructors
        /// <summary>
        /// Same constructor pattern as SimpleListConverterFormatter. TextStyleTypeConverter passes
        /// true here because its list depends on the current styles.
        /// </summary>
        public SimpleStringListConverterFormatter(bool cantCache)
            : base(cantCache)
        {
        }
        public SimpleStringListConverterFormatter()
            : this(false)
        {
        }
        #endregion

        #region IECPropertyValueFormatter Members
        /// <summary />
        public object ConvertToExpressionType(IECPropertyValue propertyValue)
        {
            // Expressions see the string value; ConvertFromExpressionType returns whatever it is
            // given.
            return propertyValue.StringValue;
        }

        /// <summary />
        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            // All-default controls yield null, so nothing is stored for them.
            if (StringFormatProvider.IsAllDefault(formatControl))
                return null;

            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        /// <summary />
        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
        {
            // Formatting applies to the default display string of the value.
            string defaultDisplayString = ECMultiInstancePropertyAdapter.GetDefaultDisplayString(propertyValue);
            return StringFormatProvider.GetFormattedString(defaultDisplayString, formatControl);
        }

        /// <summary />
        public string CreateStringFromFormatInstance(IECInstance formatControl)
        {
            return PropertyFormatter.CreateStringFromFormatInstance(formatControl);
        }

        /// <summary />
        public object GetValueContext(IECPropertyValue propertyValue)
        {
            // String values are not model-relative, so there is no context.
            return null;
        }

        /// <summary />
        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
        {
            // No unit or model scaling applies to string values.
            return value;
        }

        /// <summary />
        public IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            // Uses the standard string format options.
            return StringFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        /// <summary />
        public IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromString(serializedFormatControl);
        }

        /// <summary />
        public IECInstance CreateFormatInstanceFromPersistent(byte[] serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromPersistent(serializedFormatControl);
        }

        /// <summary>
        /// Converts a format control to a new format control, but only when mode is a valid display mode for strings
        /// </summary>
        /// <param name="mode">one of the display modes for strings (DWG mode is *not* handled here)</param>
        /// <param name="formatControl">a string format control</param>
        /// <returns>a string format control in the requested mode</returns>
        /// <remarks>mode is intended to be one of the string format modes defined by the PropertyManager</remarks>
        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            // Identity for every mode.
            return formatControl;
        }

        /// <summary>
        /// Build a dwg format string for the appropriate DWG 
        /// </summary>
        /// <param name="requiredVersionNumber"></param>
        /// <param name="maximumVersionNumber"></param>
        /// <param name="lengthInUors"></param>
        /// <param name="formatControl"></param>
        /// <remarks>formatControl is not the source of every parameter, hence this function's unusual signature</remarks>
        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
        {
            // Shares the general-property DWG format builder.
            return BaseFormatProvider.GetDWGFormatStringForGeneralProperties(out requiredVersionNumber, maximumVersionNumber, property, formatControl);
        }

        /// <summary>
        /// Converts string, percentage, and unit property values to editor properties values
        /// </summary>
        /// <param name="instanceWithNullPropertyValues">instance with null property values</param>
        /// <returns>instance with valid property values that can be edited by editors</returns>
        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
        {
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        /// <summary>
        /// Converts editor property values to native value types
        /// </summary>
        /// <param name="instanceWithoutNullPropertyValues">instance getting changed by an editor</param>
        /// <returns>instance with editor property values turned into string, percentage, and unit based properties</returns>
        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        /// <summary>
        /// Handles property value changed events raised by IECPropertyGrid
        /// </summary>
        /// <param name="refresh">true if IECPropertyGrid should refresh</param>
        /// <param name="changedProperty">property value that changed</param>
        /// <remarks>This method will be called only for property values that are part of the format control</remarks>
        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
        {
            // Format changes never ask the grid to refresh.
            refresh = false;
        }

        #endregion
    }
}
