/*
 * Reads template data and names element parameter arrays. GetPropertyValue pulls one property from
 * the EC instance of a given class on a template node, and GetArrayNameFromElementParameterType
 * turns an enum member into its array name.
 */
using Bentley.ECObjects.Instance;
using Bentley.MicroStation.Templates.Support;

public partial class TemplateApiSupport
{
    /// <summary>
    /// With no access modifier this constructor is private, so the static methods are used without
    /// creating an instance.
    /// </summary>
    TemplateApiSupport()
    { }

    /// <summary>
    /// Returns null unless both the node and an instance of className on that node exist. Otherwise
    /// it returns whatever the instance reports for wPropertyName.
    /// </summary>
    public static IECPropertyValue GetPropertyValue(string wPropertyName, string className, ECXDataTreeNode templateInstance)
    {
        // A null node is treated as "no value" and does not throw.
        if (null != templateInstance)
        {
            IECInstance instance = templateInstance.GetECInstanceByClassName(className);
            if (null != instance)
            {
                // The property name is passed through as given; this method does no lookup or
                // fallback of its own.
                return instance.GetPropertyValue(wPropertyName);
            }
        }

        // Reached when the node is null or has no instance of the requested class.
        return null;
    }


    /// <summary>
    /// Each array name spells its enum member exactly, e.g. Levels gives "Levels" and
    /// AreaPatternIsAnnotation gives "AreaPatternIsAnnotation".
    /// </summary>
    public static string GetArrayNameFromElementParameterType(ElementParameterType param)
    {
        switch (param)
        {
            case ElementParameterType.Levels:
                return "Levels";
            case ElementParameterType.Colors:
                return "Colors";
            case ElementParameterType.Weights:
                return "Weights";
            case ElementParameterType.LineStyles:
                return "LineStyles";
            case ElementParameterType.LineStyleParams:
                return "LineStyleParams";
            case ElementParameterType.ElementClasses:
                return "ElementClasses";
            case ElementParameterType.Transparencies:
                return "Transparencies";
            case ElementParameterType.Priorities:
                return "Priorities";
            case ElementParameterType.AreaModes:
                return "AreaModes";
            case ElementParameterType.FillColors:
                return "FillColors";
            case ElementParameterType.FillModes:
                return "FillModes";
            case ElementParameterType.CellNames:
                return "CellNames";
            case ElementParameterType.Scales:
                return "Scales";
            case ElementParameterType.Terminators:
                return "Terminators";
            case ElementParameterType.TerminatorScales:
                return "TerminatorScales";
            case ElementParameterType.ActivePoints:
                return "ActivePoints";
            case ElementParameterType.TextStyles:
                return "TextStyles";
            case ElementParameterType.TextStyleOverrides:
                return "TextStyleOverrides";
            case ElementParameterType.PatternCells:
                return "PatternCells";
            case ElementParameterType.PatternDeltas:
                return "PatternDeltas";
            case ElementParameterType.PatternAngles:
                return "PatternAngles";
            case ElementParameterType.PatternScales:
                return "PatternScales";
            case ElementParameterType.AreaPatternDeltas:
                return "AreaPatternDeltas";
            case ElementParameterType.AreaPatternAngles:
                return "AreaPatternAngles";
            case ElementParameterType.MlineStyles:
                return "MlineStyles";
            case ElementParameterType.DimensionStyles:
                return "DimensionStyles";
            case ElementParameterType.AreaPatternIsAnnotation:
                return "AreaPatternIsAnnotation";
            // Any member not listed gives null, so callers must check for it before using the
            // name.
            default:
                return null;
        }
    }
}
