/*
 * Formats and parses area property values for the property UI and the expression engine, using the
 * element's model reference to move between stored values, square UORs and master units.
 * ConvertToString and ConvertFromString are inverse paths: ConvertECUnits against METRE_SQUARED,
 * then scaling by the square of UORsPerMeter, and back again. The IECPropertyValueFormatter
 * members do three things. They scale stored values into square UORs for AreaFormatProvider, or
 * into master-unit areas for expressions. They also serialize format controllers through
 * PropertyFormatter, with unit processing before and after. Every numeric path returns null when
 * the instance yields no model reference.
 */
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
    /// Shares AreaFormatProvider with VolumeTypeConverter. In the shown code the two differ in the
    /// second argument to CreateFormatControllerInstance and in the power applied to UORsPerMeter.
    /// </summary>
    class AreaTypeConverter : ECCustomFormatTypeConverter, IECPropertyValueFormatter
    {
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            // Non-double values fall through to the last line: strings are returned as they are
            // and anything else becomes null.
            if (value is double)
            {
                ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
                if (null == mr)
                    return null;
                double areaInSqrMeters = (double)value;
                UnitInitialization.Initialize();
                // ConvertECUnits is called with true here and with false in ConvertFromString, so
                // the two calls are opposite legs of one mapping against METRE_SQUARED. Initialize
                // is called just before it on both paths.
                PropertyManager.ConvertECUnits(StandardUnits.METRE_SQUARED, propVal, ref areaInSqrMeters, true);
                double metersToUORs = mr.UORsPerMeter; //  UORsPerMeter
                // Area scales with the square of length, so the factor is squared. For example, 2
                // with UORsPerMeter 1000 becomes 2 × 1000 × 1000 = 2,000,000 before AreaToString
                // formats it for the model.
                areaInSqrMeters *= (metersToUORs * metersToUORs);
                return CoordinateFormatter.AreaToString(areaInSqrMeters, mr);
            }
            return value as string;
        }

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == mr)
                return null;
            double metersToUORs = mr.UORsPerMeter; //  UORsPerMeter
            double areaInUORsSqr = CoordinateFormatter.AreaFromString(value, mr);
            // Undoes the squared scale of ConvertToString. A parsed 2,000,000 with UORsPerMeter
            // 1000 gives 2,000,000 / 1,000,000 = 2, and the ConvertECUnits call that follows maps
            // it to the property's own units.
            double areaInSqrMeters = areaInUORsSqr / (metersToUORs * metersToUORs);
            UnitInitialization.Initialize();
            PropertyManager.ConvertECUnits(StandardUnits.METRE_SQUARED, propVal, ref areaInSqrMeters, false);
            return areaInSqrMeters;
        }

        #region IECPropertyValueFormatter 

        public IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            return AreaFormatProvider.CreateFormatControllerInstance(mode, true, initializeAll);
        }

        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double masterUnitInUors = model.UORsPerMeter;
            // No ConvertECUnits step runs here, unlike ConvertToString. DoubleValue is scaled
            // straight by the square of UORsPerMeter and handed to the provider, whatever the name
            // distanceInUors suggests.
            double distanceInUors = propertyValue.DoubleValue * masterUnitInUors * masterUnitInUors;
            return AreaFormatProvider.GetFormattedString(distanceInUors, formatControl, model);
        }

        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double areaInMaster = (double)value;
            // UORsPerMasterUnit / UORsPerMeter works out to meters per master unit, and it is
            // squared for area. With 10 UORs per master unit and 10000 per meter the ratio is
            // 0.001, so 5000 becomes 5000 × 0.001² = 0.005.
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            double areaInMeter  = areaInMaster * masterUnitInUors * masterUnitInUors;
            return areaInMeter;
        }

        public object ConvertToExpressionType(IECPropertyValue propertyValue)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double areaInMeter = propertyValue.DoubleValue;
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            // Inverse of ConvertFromExpressionType: with the same 0.001 ratio, dividing 0.005 by
            // 0.001² gives back 5000.
            double areaInMaster = areaInMeter / (masterUnitInUors * masterUnitInUors);
            return areaInMaster;
        }

        public object GetValueContext(IECPropertyValue propertyValue)
        {
            return PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
        }

        public byte[] CreatePersistentFromFormatInstance(IECInstance formatControl)
        {
            if (   (null != formatControl)
                && (formatControl.ClassDefinition != AreaFormatProvider.GetDWGFormatControllerClass()))
            {
                // Preprocessing works on the Clone result rather than on the caller's instance.
                // Null controllers and DWG-class controllers skip this step and reach
                // PropertyFormatter as given.
                formatControl = (IECInstance)formatControl.Clone();
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "");
            }
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            IECInstance instance = PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
            // Mirrors CreatePersistentFromFormatInstance. DWG-class controllers were stored
            // without unit preprocessing, so they skip post-processing here, and both sides pass
            // the same second argument.
            if (instance.ClassDefinition != AreaFormatProvider.GetDWGFormatControllerClass())
            {
                BaseFormatProvider.PostProcessDeserializedUnits(instance, "");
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
            return AreaFormatProvider.ConvertFormatControlToMode(mode, formatControl);
        }

        public virtual string GetDWGFormatString(out int requiredVersionNumber, int maximumVersionNumber, IECProperty property, IECInstance formatControl)
        {
            return AreaFormatProvider.GetDWGFormatString(out requiredVersionNumber, maximumVersionNumber, formatControl);
        }

        public virtual IECInstance ConvertToEditorFormatInstance(IECInstance instanceWithNullPropertyValues)
        {
            // Conversion to the editor form goes through AreaFormatProvider, while the way back in
            // ConvertFromEditorFormatInstance goes through BaseFormatProvider.
            return AreaFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
        {
            // Lets AreaFormatProvider decide whether the editor must refresh; the volume converter
            // always reports false instead.
            AreaFormatProvider.HandlePropertyValueChanged(out refresh, changedProperty);
        }

        #endregion IECPropertyValueFormatterUI

    }   //  End class AreaTypeConverter

}
