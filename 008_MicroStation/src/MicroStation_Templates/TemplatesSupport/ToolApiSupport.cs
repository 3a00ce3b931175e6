/*
 * Maps tool-setting and lock enum values to the data and names that tool settings use.
 * SetValueDescr fills a native value descriptor: it writes a type tag and then either an int or a
 * double read from an EC property value, and it passes the two string-valued settings to
 * SetValueDescrStringValue. The two GetPropertyNameFrom methods turn enum members into fixed
 * property-name strings and return null for any member they do not map. The methods share no
 * state, so they can be called in any order.
 */
using Bentley.ECObjects.Instance;

public partial class ToolApiSupport
    {
    /// <summary>
    /// Type tag written to valuedescr.type; SetValueDescr sets it only in the same case that writes
    /// data.int4.
    /// </summary>
    private const int OPENFORMAT_ACTION_TYPE_INT = 3;
    /// <summary>
    /// Type tag written to valuedescr.type; SetValueDescr sets it only in the same case that writes
    /// data.double8.
    /// </summary>
    private const int OPENFORMAT_ACTION_TYPE_DOUBLE = 4;
    /// <summary>
    /// Status that SetValueDescr returns for every setting it handles itself, and also for a
    /// setting that matches no case.
    /// </summary>
    private const int SUCCESS = 0;

    /// <summary>
    /// The private constructor stops callers from creating instances; the methods shown are all
    /// static.
    /// </summary>
    private ToolApiSupport()
        {
        }

    /// <summary>
    /// Picks a storage kind for each setting and copies the property value into the descriptor. For
    /// example, Angle writes tag 4 and data.double8 = propertyValue.DoubleValue, while Tab writes
    /// tag 3 and data.int4 = propertyValue.IntValue. valDesc is dereferenced with no check, so it
    /// must point to writable storage, and propertyValue must hold a value of the kind its case
    /// reads.
    /// </summary>
    public static unsafe int SetValueDescr(valuedescr* valDesc, ToolSettingsType setting, IECPropertyValue propertyValue)
        {
        // A setting that matches no case leaves the switch without writing anything to valDesc and
        // still returns SUCCESS.
        switch (setting)
            {
            // Integer settings (Snap, SnapOverrideMode, NearestMode, GridRef, TagIncrement, Tab,
            // GridMode, CapMode, both IGDSCompatible settings and IsoPlaneMode) write tag 3 and
            // only the int4 member.
            case ToolSettingsType.Snap:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.SnapOverrideMode:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.NearestMode:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            // Double settings (the angle, grid, stream, round-off and tolerance values and
            // AxisOrigin) write tag 4 and only the double8 member.
            case ToolSettingsType.Angle:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.GridUnit:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.GridRef:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.UnitRoundOff:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.TagIncrement:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.Tab:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.StreamDelta:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.StreamTolerance:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.StreamAngle:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.StreamArea:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.AxisAngle:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.GridMode:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.GridRatio:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.GridAngle:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.GridOrientation:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.AxisOrigin:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.CapMode:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.PatternTolerance:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            // Returns the helper's own status rather than SUCCESS, so any failure it reports
            // reaches the caller unchanged.
            case ToolSettingsType.CellLibrary:
                return ToolApiSupport.SetValueDescrStringValue(valDesc, propertyValue.StringValue);
            case ToolSettingsType.UnitRoundRatio:
                valDesc->type = OPENFORMAT_ACTION_TYPE_DOUBLE;
                valDesc->data.double8 = propertyValue.DoubleValue;
                break;
            case ToolSettingsType.IGDSCompatibleDimension:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.IGDSCompatibleMline:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            case ToolSettingsType.IsoPlaneMode:
                valDesc->type = OPENFORMAT_ACTION_TYPE_INT;
                valDesc->data.int4 = propertyValue.IntValue;
                break;
            // Other is filled from the string value like CellLibrary, but
            // GetPropertyNameFromSettingsType has no name for it and returns null.
            case ToolSettingsType.Other:
                return SetValueDescrStringValue(valDesc, propertyValue.StringValue);
            }
        // Reached after an int or double case breaks, or when no case matched.
        return SUCCESS;
        }

    /// <summary>
    /// Gives the property name for a tool setting. Most names equal the enum member name, but three
    /// do not, so the mapping cannot be replaced by ToString().
    /// </summary>
    public static string GetPropertyNameFromSettingsType(ToolSettingsType setting)
        {
        switch (setting)
            {
            // One of the three renamed members: Snap maps to KeyPoint, SnapOverrideMode to
            // SnapOverride, and NearestMode to SnapMode.
            case ToolSettingsType.Snap:
                return "KeyPoint";
            case ToolSettingsType.SnapOverrideMode:
                return "SnapOverride";
            case ToolSettingsType.NearestMode:
                return "SnapMode";
            case ToolSettingsType.Angle:
                return "Angle";
            case ToolSettingsType.GridUnit:
                return "GridUnit";
            case ToolSettingsType.GridRef:
                return "GridRef";
            case ToolSettingsType.UnitRoundOff:
                return "UnitRoundOff";
            case ToolSettingsType.TagIncrement:
                return "TagIncrement";
            case ToolSettingsType.Tab:
                return "Tab";
            case ToolSettingsType.StreamDelta:
                return "StreamDelta";
            case ToolSettingsType.StreamTolerance:
                return "StreamTolerance";
            case ToolSettingsType.StreamAngle:
                return "StreamAngle";
            case ToolSettingsType.StreamArea:
                return "StreamArea";
            case ToolSettingsType.AxisAngle:
                return "AxisAngle";
            case ToolSettingsType.GridMode:
                return "GridMode";
            case ToolSettingsType.GridRatio:
                return "GridRatio";
            case ToolSettingsType.GridAngle:
                return "GridAngle";
            case ToolSettingsType.GridOrientation:
                return "GridOrientation";
            case ToolSettingsType.AxisOrigin:
                return "AxisOrigin";
            case ToolSettingsType.CapMode:
                return "CapMode";
            case ToolSettingsType.PatternTolerance:
                return "PatternTolerance";
            case ToolSettingsType.CellLibrary:
                return "CellLibrary";
            case ToolSettingsType.UnitRoundRatio:
                return "UnitRoundRatio";
            case ToolSettingsType.IGDSCompatibleDimension:
                return "IGDSCompatibleDimension";
            case ToolSettingsType.IGDSCompatibleMline:
                return "IGDSCompatibleMline";
            case ToolSettingsType.IsoPlaneMode:
                return "IsoPlaneMode";
            // Covers ToolSettingsType.Other and any value not listed; callers must be ready for
            // null.
            default:
                return null;
            }
        }

    /// <summary>
    /// Gives the property name for a lock type. Several strings differ from the enum member in case
    /// or number: Boresite gives BoreSite, Graphicgroup gives GraphicGroup, and SharedCell gives
    /// SharedCells.
    /// </summary>
    public static string GetPropertyNameFromLockType(LockType lockType)
        {
        switch (lockType)
            {
            case LockType.Association:
                return "Association";
            case LockType.Snap:
                return "Snap";
            case LockType.Grid:
                return "Grid";
            case LockType.Unit:
                return "Unit";
            // The capital S here differs from the enum spelling, so keep the string exactly as
            // written.
            case LockType.Boresite:
                return "BoreSite";
            case LockType.Angle:
                return "Angle";
            case LockType.Textnode:
                return "TextNode";
            case LockType.Axis:
                return "Axis";
            case LockType.Scale:
                return "Scale";
            case LockType.Graphicgroup:
                return "GraphicGroup";
            case LockType.Level:
                return "Level";
            case LockType.FenceOverlap:
                return "FenceOverlap";
            case LockType.FenceClip:
                return "FenceClip";
            case LockType.FenceVoid:
                return "FenceVoid";
            case LockType.CellStretch:
                return "CellStretch";
            case LockType.Selection:
                return "Selection";
            case LockType.Construction:
                return "Construction";
            case LockType.Isometric:
                return "Isometric";
            case LockType.Depth:
                return "Depth";
            case LockType.UseAnnotationscale:
                return "UseAnnotationScale";
            // Plural form: the enum members SharedCell and TrueScaleCell map to SharedCells and
            // TrueScaleCells.
            case LockType.SharedCell:
                return "SharedCells";
            case LockType.TrueScaleCell:
                return "TrueScaleCells";
            // Any lock type not listed above gives null rather than a name.
            default:
                return null;
            }
        }
    }
