using System;
using System.Globalization;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Units;
using Bentley.ECObjects.UI;
using Bentley.Internal.MicroStation;
using Bentley.Units.Core;

namespace Bentley.Properties
{
    /// <summary>
    /// Formats and converts UORs and DGN working units. Implements a type converter for distance properties.
    /// </summary>
    /// <remarks>
    /// Distance type converter recognizes various syntax for coordinate string representation such
    /// as 'engineering', 'architectural', etc.
    /// Examples of formatted representations: 12'-0.5", 0.5m, -3h<-15°42'34"<-1.03u20<3°, 2.75ftU 3.25in
    /// Given the place (cell, text, dimension, member, line string, element) where the coordinate is to be used, the right unit
    /// of measurement and separators are applied to format the coordinate to string and, vice versa, to interpret an input string as an appropriate coordinate.
    /// If the syntax attributes, such as units, or separators, are missing in the input string, the default settings are used.
    /// For example, if the user types in "3", and the default unit settings is "Master", the result value 
    /// will be the value equal to "3 Master units".
    /// </remarks>
    class DistanceTypeConverter : ECCustomFormatTypeConverter, IECPropertyValueFormatter
    {
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            if (value is double)
            {
                double valInMeter = (double)value;
                // The disconnect marker is tested on the value as stored, before any unit
                // conversion can alter it.
                if (PropertyManager.IsDisconnect(valInMeter))
                    return PropertyManager.Instance.DisconnectString;
                //  We want to show the distance in the units of the provided ModelReference.
                UnitInitialization.Initialize();
                // Converts the stored unit to meters. The true flag is the display direction, and
                // ConvertFromString passes false.
                PropertyManager.ConvertECUnits(StandardUnits.METRE, propVal, ref valInMeter, true);

                ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true); 
                if (null == mr)
                    return null;
                // Distance uses a single factor, so 2.5 m at 1000 UORs per meter is 2500 UORs.
                double valInUors = valInMeter * mr.UORsPerMeter;
                return CoordinateFormatter.CoordinateToString(valInUors, mr, -1, false);
            }
            return value as string;
        }

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == mr)
                return null;

            double distanceInUors;
            // Any nonzero status from the parser is reported as NotSupportedException, so
            // unparsable text throws here instead of returning null.
            if (0 != CoordinateFormatter.CoordinateFromString(out distanceInUors, value, mr, -1, true))
                throw new NotSupportedException();

            // The value represented by distance in UORs must be stored as meters.
            double distanceInMeter = distanceInUors / mr.UORsPerMeter;
            // The EC unit conversion runs after the UOR-to-meter division, so the returned value
            // is in the property's own unit.
            UnitInitialization.Initialize();
            PropertyManager.ConvertECUnits(StandardUnits.METRE, propVal, ref distanceInMeter, false);
            return distanceInMeter;
        }

        #region IECPropertyValueFormatter 

        public IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            // Unlike area and volume, the distance provider takes no extra flag.
            return DistanceFormatProvider.CreateFormatControllerInstance(mode, initializeAll);
        }

        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double masterUnitInUors = model.UORsPerMeter;
            double distanceInUors = propertyValue.DoubleValue * masterUnitInUors;
            return DistanceFormatProvider.GetFormattedString(distanceInUors, formatControl, model);
        }

        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            // This is meters per master unit. At 304.8 UORs per master unit and 1000 per meter it
            // gives 0.3048, so 10 master units become 3.048 m. ConvertToExpressionType divides by
            // the same ratio to restore the master-unit value.
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            double distanceInMaster = (double)value;
            double distanceInMeter = distanceInMaster * masterUnitInUors;
            return distanceInMeter;
        }

        public object ConvertToExpressionType(IECPropertyValue propertyValue)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            double distanceInMeter = propertyValue.DoubleValue;
            double distanceInMaster = distanceInMeter / masterUnitInUors;
            return distanceInMaster;
        }

        public object GetValueContext(IECPropertyValue propertyValue)
        {
            return PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
        }

        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            // DWG format controllers and null are serialized unchanged. Other controllers have
            // both the "Master" and "Secondary" unit sets preprocessed on a Clone() result.
            if (   (null != formatControl)
                && (formatControl.ClassDefinition != DistanceFormatProvider.GetDWGFormatControllerClass()))
            {
                formatControl = (IECInstance)formatControl.Clone();
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "Master");
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "Secondary");
            }
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            IECInstance instance = PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
            // This must post-process the same two prefixes, "Master" and "Secondary", that
            // CreatePersistentFromFormatInstance preprocessed.
            if (instance.ClassDefinition != DistanceFormatProvider.GetDWGFormatControllerClass())
            {
                BaseFormatProvider.PostProcessDeserializedUnits(instance, "Master");
                BaseFormatProvider.PostProcessDeserializedUnits(instance, "Secondary");
            }
            return instance;
        }

        public string CreateStringFromFormatInstance(IECInstance formatControl)
        {
            return PropertyFormatter.CreateStringFromFormatInstance(formatControl);
        }

        public IECInstance CreateFormatInstanceFromString(string serializedFormatControl)
        {
            return PropertyFormatter.CreateFormatInstanceFromString(serializedFormatControl);
        }

        #endregion IECPropertyValueFormatter

        #region IECPropertyValueFormatterUI

        public virtual IECInstance ConvertFormatControlToMode(int mode, IECInstance formatControl)
        {
            return DistanceFormatProvider.ConvertFormatControlToMode(mode, formatControl);
        }

        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
        {
            return DistanceFormatProvider.GetDWGFormatString(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
        {
            return DistanceFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
        {
            DistanceFormatProvider.HandlePropertyValueChanged(out refresh, changedProperty);
        }

        #endregion IECPropertyValueFormatterUI

    }   //  End class DistanceTypeConverter

}
