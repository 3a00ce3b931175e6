/*
 * Formats and parses volume property values by reusing the area formatting machinery, with cubic
 * instead of square scaling. ConvertToString maps the stored value with ConvertECUnits against
 * METRE_CUBED, cubes UORsPerMeter to reach cubic UORs, and lets the model format the result.
 * ConvertFromString parses through AreaFromString and scales back. The formatter members send
 * format controllers, formatted strings and DWG strings through AreaFormatProvider, and convert
 * between stored values and master-unit volumes for expressions. Format controllers are serialized
 * through PropertyFormatter, with unit processing skipped for DWG-class controllers. Numeric paths
 * return null when no model reference is found.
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
    class VolumeTypeConverter : ECCustomFormatTypeConverter, IECPropertyValueFormatter
    {
        public override string ConvertToString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, object value)
        {
            if (value is double)
            {
                ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
                if (null == mr)
                    return null;
                double volumeInCubicMeters = (double)value;
                UnitInitialization.Initialize();
                PropertyManager.ConvertECUnits(StandardUnits.METRE_CUBED, propVal, ref volumeInCubicMeters, true);
                double metersToUORs = mr.UORsPerMeter; //  UORsPerMeter
                // Volume scales with the cube of length. For example, 2 with UORsPerMeter 1000
                // becomes 2 × 1000³ = 2,000,000,000 before VolumeToString formats it.
                volumeInCubicMeters *= (metersToUORs * metersToUORs * metersToUORs);
                return CoordinateFormatter.VolumeToString(volumeInCubicMeters, mr, false);
            }
            return value as string;
        }

        public override object ConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor, int componentIndex, CultureInfo culture, string value)
        {
            ModelReference mr = PropertyManager.GetModelRefFromInstance(propVal.Instance, true);
            if (null == mr)
                return null;
            double metersToUORs = mr.UORsPerMeter; //  UORsPerMeter
            double volumeInUorsCube = CoordinateFormatter.AreaFromString(value, mr) * mr.UORsPerMasterUnit; //  square UORs of the number, times UORs per master unit
            // Dividing by the cube mirrors ConvertToString. With UORsPerMasterUnit and
            // UORsPerMeter both 1000, a parsed 3,000,000 becomes 3,000,000 × 1000 / 1,000,000,000
            // = 3.
            double volumeInCubicMeters = volumeInUorsCube / (metersToUORs * metersToUORs * metersToUORs);
            UnitInitialization.Initialize();
            // The false flag makes this the return leg of the ConvertECUnits call that
            // ConvertToString makes with true, and Initialize comes first as it does on that path.
            PropertyManager.ConvertECUnits(StandardUnits.METRE_CUBED, propVal, ref volumeInCubicMeters, false);
            return volumeInCubicMeters;
        }

        #region IECPropertyValueFormatter 

        public IECInstance GetFormatControl(int mode, bool initializeAll)
        {
            // Uses the same provider as AreaTypeConverter; in the shown code, only the false
            // second argument sets the volume controller apart.
            return AreaFormatProvider.CreateFormatControllerInstance(mode, false, initializeAll);
        }

        public string GetFormattedString(IECPropertyValue propertyValue, IECInstance formatControl)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double metersToUORs = model.UORsPerMeter;
            // No ConvertECUnits step runs here. DoubleValue is scaled straight by the cube of
            // UORsPerMeter and formatted by AreaFormatProvider.
            double volumeInUorsCube = propertyValue.DoubleValue * metersToUORs * metersToUORs * metersToUORs;
            return AreaFormatProvider.GetFormattedString(volumeInUorsCube, formatControl, model);
        }

        public object ConvertFromExpressionType(IECPropertyValue propertyValue, object value)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double volumeInMaster = (double)value;
            // The ratio works out to meters per master unit, and it is cubed for volume. With 10
            // UORs per master unit and 10000 per meter the ratio is 0.001, so 1,000,000,000
            // becomes 1,000,000,000 × 0.001³ = 1, returned as volumeInUorsCubedUors.
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            double volumeInUorsCubedUors = volumeInMaster * masterUnitInUors * masterUnitInUors * masterUnitInUors;
            return volumeInUorsCubedUors;
        }

        public object ConvertToExpressionType(IECPropertyValue propertyValue)
        {
            ModelReference model = PropertyManager.GetModelRefFromInstance(propertyValue.Instance);
            if (null == model)
                return null;
            double volumeInUorsCubedUors = propertyValue.DoubleValue;
            double masterUnitInUors = model.UORsPerMasterUnit / model.UORsPerMeter;
            // Inverse of ConvertFromExpressionType: with the same 0.001 ratio, dividing 1 by
            // 0.001³ gives back 1,000,000,000.
            double volumeInMaster = volumeInUorsCubedUors / (masterUnitInUors * masterUnitInUors * masterUnitInUors);
            return volumeInMaster;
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
                // Preprocessing works on the Clone result, leaving the caller's reference as
                // passed. Null controllers and DWG-class controllers go to PropertyFormatter
                // unchanged.
                formatControl = (IECInstance)formatControl.Clone();
                BaseFormatProvider.PreprocessUnitsForSerialization(formatControl, "");
            }
            return PropertyFormatter.CreatePersistentFromFormatInstance(formatControl);
        }

        public IECInstance CreateFormatInstanceFromPersistent(byte[] formatControl)
        {
            IECInstance instance = PropertyFormatter.CreateFormatInstanceFromPersistent(formatControl);
            // Skips post-processing for DWG-class controllers, matching the serialization side so
            // that a controller goes through the same unit steps when stored and when restored.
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
            return BaseFormatProvider.ConvertToEditorPropertyValues(instanceWithNullPropertyValues);
        }

        public virtual IECInstance ConvertFromEditorFormatInstance(IECInstance instanceWithoutNullPropertyValues)
        {
            return BaseFormatProvider.ConvertFromEditorPropertyValues(instanceWithoutNullPropertyValues);
        }

        public virtual void HandleFormatPropertyValueChanged(out bool refresh, IECPropertyValue changedProperty)
        {
            // Always reports that no refresh is needed, whereas AreaTypeConverter lets
            // AreaFormatProvider decide.
            refresh = false;
        }

        #endregion IECPropertyValueFormatterUI

    }   //  End class VolumeTypeConverter

}
