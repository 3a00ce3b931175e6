// Stand-in for the EC framework's property pane (Bentley.ECObjects.UI.ECPropertyPane), second half: the static
// registry the pane reads: extended types with their type converters, UI editors and value formatters, categories,
// and the per-property presentation settings (category, priority, hidden, read-only ...).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Bentley.ECObjects.Expressions;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.UI
{
    public partial class ECPropertyPane
    {
        public enum PropertyCategory
        {
            All = -1, AllCategories = -1, None = 0, Standard, General, GeneralCategory, Geometry, Setup, Element, DefineByStandard,
            Appearance, BSplineElement, BaseInformation, Basic, Bounding, BsplineInformation, ComponentInformation, Content,
            CurrentSymbologyAttributes, DisplayCategory, Fill, Ignore, IndexedMesh, Line, Linestyles, Material,
            ModificationInformation, NamedGroup, Position, Presentation, Primary, PropCategory_BSpline, PropCategory_Compound,
            Rotation, SharedCell, SymbologyAttributes,
        }

        public enum PropertyExtendedType
        {
            Undefined = -1, None = 0, Default, Standard,
            ELEMENT_ANGLE, ELEMENT_AREA, ELEMENT_CLASSIFICATION, ELEMENT_COORDINATES, ELEMENT_DIRECTIONANGLE, ELEMENT_DISTANCE,
            ELEMENT_MATERIAL, ELEMENT_NAMEDSCALE, ELEMENT_POPUPARRAY, ELEMENT_PROJECTIONMAPNAMED, ELEMENT_PROJECTIONMAPPING,
            ELEMENT_SCALE, ELEMENT_TEMPLATES, ELEMENT_TEXTSTYLE, ELEMENT_UNITLESS_COORDINATES, ELEMENT_VOLUME,
            COLOR_DISPLAYPRIORITY, COLOR_LEVEL, COLOR_LINESTYLE, COLOR_RGB, COLOR_TRANSPARENCY, COLOR_WEIGHT, DETAIL_SYMBOLREF,
            Angle, AnnotationScale, AnnotationScale3, Area, Boolean, Color, ColorByte, ColorIndex, ColorOrNull, Coordinates,
            DPoint3d, DPoint3dXYZ, Distance, DistanceLong, Double, DoubleValue, ElementClass, ElementRotate, ExpandedDialog,
            FontStyle, HasSirefTracking, HasTrackPoints, IntegerIncremental, KnotData, LWAngle, LWInteger, LWPointer, LWString,
            Length, Level, LevelNumber, LineStyle, LineWeight, LineWidth, LinetypeStyle, Linkage, LocalizationDoubleSpin,
            LocalizationRadius, LocalizationSurfaceArea, LocalizationX, Location, Material, ModelWeighted, Percent, Percentage,
            Point, Point3d, Priority, PropertyCategory, Ratio, ReadOnlyIfNotPolygon, Resource, RotationAngle, RotationView,
            Scale, Scale2, ScaleFactor, Style, SymbolTemplate, Tabular, Tangent, Template, Thickness, Transparency, Value,
            Vector, ViewAngle, Weight, Width,
        }

        /// <summary>What the pane knows of one extended type.</summary>
        public class ExtendedTypeInfo
        {
            public IECInstance Instance;
            public Type TypeConverter;
            public Type UIEditor;
            public IECPropertyValueFormatter Formatter;
        }

        /// <summary>The presentation settings of one property.</summary>
        public class PropertySettings
        {
            public IECInstance Category;
            public string ExtendedType;
            public string MemberExtendedType;
            public int Priority;
            public bool Hidden, HideMembers, RequiresRefresh, RequiresReload, IgnoreZ, AlwaysExpand, MembersIndependent, MemberNameFromValue, StandardValuesOnly;
            public string TrueString, FalseString, DWGPropertyName, DWGFormat;
            public string[] StandardNames;
            public int[] StandardValues;
        }

        static readonly Dictionary<string, ExtendedTypeInfo> s_extendedTypes = new Dictionary<string, ExtendedTypeInfo>(StringComparer.OrdinalIgnoreCase);
        static readonly ConditionalWeakTable<IECProperty, PropertySettings> s_propertySettings = new ConditionalWeakTable<IECProperty, PropertySettings>();
        static readonly ConditionalWeakTable<IECClass, object> s_dontShowNull = new ConditionalWeakTable<IECClass, object>();
        static readonly Dictionary<string, string> s_extendedTypeNames = new Dictionary<string, string>
        {
            { "ELEMENT_ANGLE", "Angle" }, { "ELEMENT_AREA", "Area" }, { "ELEMENT_CLASSIFICATION", "ElementClass" },
            { "ELEMENT_COORDINATES", "Coordinates" }, { "ELEMENT_DIRECTIONANGLE", "DirectionAngle" }, { "ELEMENT_DISTANCE", "Distance" },
            { "ELEMENT_VOLUME", "Volume" }, { "ELEMENT_SCALE", "Scale" }, { "ELEMENT_NAMEDSCALE", "NamedScale" },
            { "ELEMENT_TEXTSTYLE", "TextStyle" }, { "ELEMENT_UNITLESS_COORDINATES", "UnitlessCoordinates" },
            { "ELEMENT_PROJECTIONMAPPING", "ProjectionMapping" }, { "ELEMENT_PROJECTIONMAPNAMED", "ProjectionMapNamed" },
            { "ELEMENT_MATERIAL", "Material" }, { "ELEMENT_TEMPLATES", "Templates" }, { "ELEMENT_POPUPARRAY", "PopupArray" },
            { "COLOR_LEVEL", "Level" }, { "COLOR_RGB", "Color" }, { "COLOR_WEIGHT", "Weight" }, { "COLOR_LINESTYLE", "LineStyle" },
            { "COLOR_TRANSPARENCY", "Transparency" }, { "COLOR_DISPLAYPRIORITY", "DisplayPriority" }, { "DETAIL_SYMBOLREF", "DetailSymbolRef" },
            { "Template", "Templates" }, { "SymbolTemplate", "DetailSymbolRef" },   // the element header's template references
        };

        static IECClass s_extendedTypeClass, s_categoryClass, s_booleanStringsClass;

        /// <summary>The name the pane knows an extended type by.</summary>
        public static string GetExtendedTypeName(PropertyExtendedType extendedType) =>
            s_extendedTypeNames.TryGetValue(extendedType.ToString(), out var name) ? name : extendedType.ToString();

        static IECClass MakeClass(string name, params string[] intProperties)
        {
            var ecClass = new ECClass(name);
            ecClass.Add(new ECProperty("Name", ECObjects.StringType));
            ecClass.Add(new ECProperty("DisplayLabel", ECObjects.StringType));
            ecClass.Add(new ECProperty("Description", ECObjects.StringType));
            foreach (var p in intProperties) ecClass.Add(new ECProperty(p, ECObjects.IntegerType));
            return ecClass;
        }

        static ExtendedTypeInfo Info(string name)
        {
            lock (s_extendedTypes)
            {
                if (!s_extendedTypes.TryGetValue(name, out var info))
                {
                    s_extendedTypeClass = s_extendedTypeClass ?? MakeClass("ExtendedType");
                    var instance = s_extendedTypeClass.CreateInstance();
                    instance["Name"].StringValue = name;
                    s_extendedTypes[name] = info = new ExtendedTypeInfo { Instance = instance };
                }
                return info;
            }
        }

        static ExtendedTypeInfo Info(IECInstance extendedType) => Info(extendedType["Name"].StringValue);

        public static IECInstance CreateExtendedType(string name) => Info(name).Instance;
        public static IECInstance CreateExtendedType(PropertyExtendedType extendedType) => Info(GetExtendedTypeName(extendedType)).Instance;

        public static void SetExtendedTypeTypeConverter(IECInstance extendedType, Type converterType) => Info(extendedType).TypeConverter = converterType;
        public static void SetExtendedTypeTypeConverter(PropertyExtendedType extendedType, Type converterType) => Info(GetExtendedTypeName(extendedType)).TypeConverter = converterType;
        public static void SetExtendedTypeWinFormUIEditor(IECInstance extendedType, Type editorType) => Info(extendedType).UIEditor = editorType;
        public static void SetExtendedTypeWinFormUIEditor(PropertyExtendedType extendedType, Type editorType) => Info(GetExtendedTypeName(extendedType)).UIEditor = editorType;
        public static void SetExtendedTypePropertyValueFormatter(IECInstance extendedType, IECPropertyValueFormatter formatter) => Info(extendedType).Formatter = formatter;
        public static void SetExtendedTypePropertyValueFormatter(PropertyExtendedType extendedType, IECPropertyValueFormatter formatter) => Info(GetExtendedTypeName(extendedType)).Formatter = formatter;

        /// <summary>The registered extended type of that name, or null.</summary>
        public static ExtendedTypeInfo GetExtendedTypeInfo(string name)
        {
            lock (s_extendedTypes) return s_extendedTypes.TryGetValue(name ?? "", out var info) ? info : null;
        }

        /// <summary>The value formatter registered for the extended (or primitive) type of that name, or null.</summary>
        public static IECPropertyValueFormatter GetPropertyValueFormatter(string name) => GetExtendedTypeInfo(name)?.Formatter;

        public static PropertySettings GetSettings(IECProperty property) => s_propertySettings.GetValue(property, p => new PropertySettings());

        /// <summary>The name of the property's extended type, or null when it has none.</summary>
        public static string GetExtendedTypeName(IECProperty property) => GetSettings(property).ExtendedType;

        /// <summary>The type converter of the property's extended type, or null.</summary>
        public static Type GetTypeConverter(IECProperty property) => GetExtendedTypeInfo(GetExtendedTypeName(property))?.TypeConverter;

        /// <summary>The formatter of the property's extended type, else of its type's name, or null.</summary>
        public static IECPropertyValueFormatter GetPropertyValueFormatter(IECProperty property) =>
            GetPropertyValueFormatter(GetExtendedTypeName(property)) ?? GetPropertyValueFormatter(property.Type?.Name);

        /// <summary>The name AutoCAD knows the property by, or null when it has none.</summary>
        public static string GetDWGPropertyName(IECProperty property) => GetSettings(property).DWGPropertyName;

        public static void SetExtendedType(IECProperty property, IECInstance extendedType) => GetSettings(property).ExtendedType = extendedType["Name"].StringValue;
        public static void SetExtendedType(IECProperty property, PropertyExtendedType extendedType) => GetSettings(property).ExtendedType = GetExtendedTypeName(extendedType);
        public static void SetMemberExtendedType(IECProperty property, IECInstance extendedType) => GetSettings(property).MemberExtendedType = extendedType["Name"].StringValue;
        public static void SetRequiresRefresh(IECProperty property) => GetSettings(property).RequiresRefresh = true;
        public static void HideMembers(IECProperty property, bool hide) => GetSettings(property).HideMembers = hide;

        /// <summary>The entry of that name among the menu entries, or null.</summary>
        public static IECContextMenuEntry FindContextMenuEntryByName(IEnumerable<IECContextMenuEntry> entries, string name)
        {
            foreach (var entry in entries)
                if ((entry as ECContextMenuEntry)?.Name == name) return entry;
            return null;
        }

        public static void SetMemberExtendedType(IECProperty property, PropertyExtendedType extendedType) => GetSettings(property).MemberExtendedType = GetExtendedTypeName(extendedType);

        public static IECInstance CreateCategory(string name, string displayLabel, string description, int priority)
        {
            s_categoryClass = s_categoryClass ?? MakeClass("Category", "Priority");
            var category = s_categoryClass.CreateInstance();
            category["Name"].StringValue = name;
            category["DisplayLabel"].StringValue = displayLabel ?? name;
            category["Description"].StringValue = description;
            category["Priority"].IntValue = priority;
            return category;
        }

        public static IECInstance CreateCategory(string name, string displayLabel, string description, int priority, bool expand)
        {
            var category = CreateCategory(name, displayLabel, description, priority);
            s_expandedCategories.GetValue(category, c => new object());
            return category;
        }

        static readonly ConditionalWeakTable<IECInstance, object> s_expandedCategories = new ConditionalWeakTable<IECInstance, object>();

        /// <summary>The DWG format string of the property, if one was set.</summary>
        public static string GetDWGFormat(IECProperty property) => GetSettings(property).DWGFormat;

        public static IECInstance CreateStandardCategoryAttribute(PropertyCategory category) =>
            CreateCategory(category.ToString(), category.ToString(), null, 0);

        public static void SetCategory(IECProperty property, IECInstance category) => GetSettings(property).Category = category;
        public static void SetCategory(IECProperty property, PropertyCategory category) => SetCategory(property, CreateStandardCategoryAttribute(category));
        public static void SetPriority(IECProperty property, int priority) => GetSettings(property).Priority = priority;
        public static void HideProperty(IECProperty property) => GetSettings(property).Hidden = true;
        public static void HideProperty(IECProperty property, bool hide, bool hideMembers) => GetSettings(property).Hidden = hide;
        public static void SetRequiresReload(IECProperty property) => GetSettings(property).RequiresReload = true;
        public static void SetIgnoreZ(IECProperty property) => GetSettings(property).IgnoreZ = true;
        public static void SetAlwaysExpand(IECProperty property, bool expand) => GetSettings(property).AlwaysExpand = expand;
        public static void SetMembersIndependent(IECProperty property) => GetSettings(property).MembersIndependent = true;
        public static void SetMemberNameFromValue(IECProperty property) => GetSettings(property).MemberNameFromValue = true;
        public static void SetDWGPropertyName(IECProperty property, string dwgName) => GetSettings(property).DWGPropertyName = dwgName;

        public static void SetDontShowNullProperties(IECClass ecClass) => s_dontShowNull.GetValue(ecClass, c => new object());
        public static bool GetDontShowNullProperties(IECClass ecClass) => s_dontShowNull.TryGetValue(ecClass, out _);

        public static void SetStandardIntValues(IECProperty property, bool mustBeFromList, string[] displayStrings, int[] values)
        {
            var settings = GetSettings(property);
            settings.StandardValuesOnly = mustBeFromList;
            settings.StandardNames = displayStrings;
            settings.StandardValues = values;
        }

        public static IECInstance CreateBooleanDisplayStringsAttribute(string trueString, string falseString)
        {
            s_booleanStringsClass = s_booleanStringsClass ?? MakeClass("BooleanDisplayStrings");
            var strings = s_booleanStringsClass.CreateInstance();
            strings["Name"].StringValue = trueString;
            strings["DisplayLabel"].StringValue = falseString;
            return strings;
        }

        public static void SetBooleanDisplayStrings(IECProperty property, string trueString, string falseString)
        {
            var settings = GetSettings(property);
            settings.TrueString = trueString;
            settings.FalseString = falseString;
        }

        /// <summary>Copies of the instances, edited in a modal dialog and handed back with AcceptModalCopy.</summary>
        public static ECInstanceListSet MakeModalCopy(ECInstanceListSet instanceListSet)
        {
            var copy = new ECInstanceListSet();
            foreach (ECInstanceList list in instanceListSet)
            {
                var listCopy = new ECInstanceList { Has2DData = list.Has2DData, Has3DData = list.Has3DData };
                foreach (IECInstance instance in list) listCopy.Add((IECInstance)instance.Clone());
                copy.Add(listCopy);
            }
            return copy;
        }

        /// <summary>Writes every value the copy changed back to the matching original instance.</summary>
        public static void AcceptModalCopy(ECInstanceListSet target, ECInstanceListSet source)
        {
            for (int l = 0; l < target.Count && l < source.Count; l++)
                for (int i = 0; i < target[l].Count && i < source[l].Count; i++)
                    foreach (IECPropertyValue value in source[l][i])
                    {
                        var original = target[l][i][value.AccessString];
                        if (original != null && !Equals(original.NativeValue, value.NativeValue))
                            original.NativeValue = value.NativeValue;
                    }
        }
    }
}
