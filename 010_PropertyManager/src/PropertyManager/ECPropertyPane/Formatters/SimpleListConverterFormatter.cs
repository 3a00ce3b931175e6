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
    /// This class implement the IECPropertyValueFormatter and subclasses the class ECSimpleListTypeConverter to provide specific behavior
    /// for a type converter property value.
    /// It is an abstract class that should be subclasses and can only be used as a standard Property Converter, for
    /// TypeConverter Type ECProperties that inherit string formatting attributes from the ECProperty they hold.
    /// 
    /// It base implementation provide the maping to the ECProperty standard formatting members to the ECPropertyPane Format Editor.
    /// To change this mapping, override the methods: 
    ///             GetFormatControl, 
    ///             ConvertFormatControlToMode, 
    ///             ConvertToEditorFormatInstance, 
    ///             ConvertFromEditorFormatInstance and 
    ///             HandleFormatPropertyValueChanged.
    /// </summary>
    /// <remarks> This class is internal and cannot be inherited outside of this assembly</remarks>
    internal abstract class SimpleListConverterFormatter : ECSimpleListTypeConverter, IECPropertyValueFormatter
    {
        #region Constructors
        /// <summary>
        /// cantCache is forwarded to ECSimpleListTypeConverter. The parameterless constructor
        /// passes false, so subclasses whose list can change must call this overload with true.
        /// </summary>
        public SimpleListConverterFormatter(bool cantCache)
            : base(cantCache)
        {
        }
        public SimpleListConverterFormatter()
            : this(false)
        {
        }
        #endregion

        #region IECPropertyValueFormatter Members

        /// <summary>
        /// Returns a value to be used to create an expression operand node.
        /// Values are like integers in that they are not defined with respect to the active model.  
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public object ConvertToExpressionType(IECPropertyValue propertyValue)
        {
            // Expressions work with the display string, not the underlying list value.
            // ConvertFromExpressionType hands values back unchanged.
            return propertyValue.StringValue;
        }

        /// <summary>
        /// Allows for more efficient persisting of the single instance chosen by the user as the format for a
        /// property. This persistent byte array must be stored in your element and then retrieved and later turned
        /// into an instance again.
        /// </summary>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            // An all-default format control is not persisted: null is returned. Readers must
            // accept a null byte array for such properties.
            if (StringFormatProvider.IsAllDefault(formatControl))
                return null;

            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        /// <summary>
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
        {
            // Formatting is applied to the default display string, so it is the list label, not
            // the stored value, that gets padded or cased.
            string defaultDisplayString = ECMultiInstancePropertyAdapter.GetDefaultDisplayString(propertyValue);
            return StringFormatProvider.GetFormattedString(defaultDisplayString, formatControl);
        }

        /// <summary>
        /// Creates a string from the single instance chosen by the user as the format for a property.
        /// </summary>
        /// <param name="formatControl"></param>
        /// <returns></returns>
        public string CreateStringFromFormatInstance(IECInstance formatControl)
        {
            return PropertyFormatter.CreateStringFromFormatInstance(formatControl);
        }

        /// <summary>
        /// Returns a context used in the rest of the interface.  No context needed for type-converter values
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public object GetValueContext(IECPropertyValue propertyValue)
        {
            // List values do not depend on a model, so there is no context.
            return null;
        }

        /// <summary>
        /// Returns a value to be used to create an expression operand node.
        /// Values are like integers in that they are not defined with respect to the active model. therefore this method does nothing
        /// and simply returns the value provided.
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
        {
            return value;
        }

        /// <summary>
        /// Returns an IECInstance that defines the formatting options. These options correspond to the standard
        /// string formatting options.
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            // The format options are the standard string formatting options, not list-specific
            // ones.
            return StringFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        /// <summary>
        /// Fill out an intance from a string derived from a previous call to this.CreateStringFromFormatInstance
        /// </summary>
        /// <param name="serializedFormatControl"></param>
        public IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromString(serializedFormatControl);
        }

        /// <summary>
        /// Creates a new instance from a persistent byte array that was returned by CreatePersistentFromFormatInstance
        /// </summary>
        /// <remarks>
        /// This method will be called when you retrieve a previously saved byte array containing the format 
        /// control that the user chose.
        /// </remarks>
        public IECInstance CreateFormatInstanceFromPersistent(byte[] serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromPersistent(serializedFormatControl);
        }

        /// <summary>
        /// Converts a format control to a new format control, but only when mode is a valid display mode
        /// </summary>
        /// <param name="mode">one of the display modes (DWG mode is *not* handled here)</param>
        /// <param name="formatControl">a string format control</param>
        /// <returns>the format control, unchanged</returns>
        /// <remarks>mode is intended to be a BentleyDefaultMode</remarks>
        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            // Identity for every mode; string formats have no mode-dependent variants.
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
            // Shares the general-property DWG format builder rather than a list-specific one.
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
