// Stand-in for Bentley.ECObjects.Lightweight.LightweightPropertyHelper (EC framework): makes a lightweight property
// with its label, priority, category, read-only flag and the pane settings of its kind.
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.UI;

namespace Bentley.ECObjects.Lightweight
{
    public static class LightweightPropertyHelper
    {
        public static LightweightProperty CreateProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false)
        {
            var property = new LightweightProperty(name, type, propertyData) { IsReadOnly = isReadOnly, Priority = priority };
            if (displayLabel != null) property.DisplayLabel = displayLabel;
            ECPropertyPane.SetPriority(property, priority);
            if (category != null) ECPropertyPane.SetCategory(property, category);
            return property;
        }

        static LightweightProperty Create(string name, string displayLabel, IECLightweightType type, object propertyData, int priority,
            IECInstance category, bool isReadOnly, ECPropertyPane.PropertyExtendedType extendedType)
        {
            var property = CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);
            if (extendedType != ECPropertyPane.PropertyExtendedType.None && extendedType != ECPropertyPane.PropertyExtendedType.Undefined)
                ECPropertyPane.SetExtendedType(property, extendedType);
            return property;
        }

        public static LightweightProperty CreateStringProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);

        public static LightweightProperty CreateFileNameProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);

        public static LightweightProperty CreateDateTimeProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);

        public static LightweightProperty CreateDoubleProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);

        public static LightweightProperty CreateDistanceProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            Create(name, displayLabel, type, propertyData, priority, category, isReadOnly, ECPropertyPane.PropertyExtendedType.ELEMENT_DISTANCE);

        public static LightweightProperty CreateAngleProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            Create(name, displayLabel, type, propertyData, priority, category, isReadOnly, ECPropertyPane.PropertyExtendedType.ELEMENT_ANGLE);

        public static LightweightProperty CreateDPoint3dProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            Create(name, displayLabel, type, propertyData, priority, category, isReadOnly, ECPropertyPane.PropertyExtendedType.ELEMENT_COORDINATES);

        public static LightweightProperty CreateColorProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            Create(name, displayLabel, type, propertyData, priority, category, isReadOnly, ECPropertyPane.PropertyExtendedType.COLOR_RGB);

        public static LightweightProperty CreateIntProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, ECPropertyPane.PropertyExtendedType extendedType = ECPropertyPane.PropertyExtendedType.None,
            bool isReadOnly = false, string[] standardNames = null, int[] standardValues = null)
        {
            var property = Create(name, displayLabel, type, propertyData, priority, category, isReadOnly, extendedType);
            if (standardNames != null && standardValues != null) ECPropertyPane.SetStandardIntValues(property, true, standardNames, standardValues);
            return property;
        }

        public static LightweightProperty CreateInt64Property(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, ECPropertyPane.PropertyExtendedType extendedType = ECPropertyPane.PropertyExtendedType.None,
            bool isReadOnly = false, string[] standardNames = null, int[] standardValues = null) =>
            CreateIntProperty(name, displayLabel, type, propertyData, priority, category, extendedType, isReadOnly, standardNames, standardValues);

        public static LightweightProperty CreateBooleanProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false, string trueString = null, string falseString = null)
        {
            var property = CreateProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly);
            if (trueString != null || falseString != null) ECPropertyPane.SetBooleanDisplayStrings(property, trueString, falseString);
            return property;
        }

        public static LightweightProperty CreateOnOffProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateBooleanProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly, "On", "Off");

        public static LightweightProperty CreateTrueFalseProperty(string name, string displayLabel, IECLightweightType type, object propertyData,
            int priority, IECInstance category, bool isReadOnly = false) =>
            CreateBooleanProperty(name, displayLabel, type, propertyData, priority, category, isReadOnly, "True", "False");
    }
}
