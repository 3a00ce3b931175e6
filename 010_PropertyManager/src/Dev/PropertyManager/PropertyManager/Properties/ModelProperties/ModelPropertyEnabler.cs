/*
 * Selector enums for model properties. LevelPropertySelector matches LevelEntryPropertySelector
 * name for name and value for value. ModelPropertySelector numbers model, reference, sheet and
 * named group properties in bands of hundreds. A third enum holds a tristate text style boolean.
 */
using System;

using Bentley.Geometry;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Lightweight;
using Bentley.ECObjects;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.XML;
using Bentley.EC.Persistence.Query;

namespace Bentley.Properties.Model
{
#region ENUMS
    /// <summary>
    /// Keep in step with LevelEntryPropertySelector, which has the same members and values.
    /// </summary>
    enum LevelPropertySelector
    {
        Code							= 100,
        Style							= 101,
        ElementStyle					= 102,
        Weight							= 103,
        ElementWeight					= 104,
        Lock							= 200,
        Display							= 201,
        Frozen							= 202,
        Plot							= 203,
        Snap							= 204,
        ByCell							= 205,
        External						= 206,
        ReadOnly						= 207,
        Hidden							= 208,
        ColorFlag						= 209,
        StyleFlag						= 210,
        WeightFlag						= 211,
        Name							= 300,
        Description						= 301,
        Color							= 400,
        ElementColor					= 401,
    }

    /// <summary>
    /// Bands run through the 100s, 200s, 300s, 400s and 500s; named group entries sit in sub-ranges
    /// inside the bands (140 to 144, 230 and 350 to 352), and RefSymbologyTemplate follows them at
    /// 360.
    /// </summary>
    enum ModelPropertySelector
    {
        Type							= 100,
        CellType						= 101,
        Slot							= 102,
        DisplayOverrides				= 103,
        NewLevelDisplay					= 104,
        GlobalLineStyleScale			= 105,
        Priority						= 106,
        ActivateStatus					= 107,
        Level							= 108,
        NestedAttachments				= 109,
        NestDepth						= 110,
        VisibleEdgeDisplay				= 111,
        /// <summary>
        /// Numbers 112 to 139 have no member; the named group fields resume at 140.
        /// </summary>
        NamedGroupForwardProp			= 140,
        NamedGroupBackwardProp			= 141,
        NamedGroupGroupProp				= 142,
        NamedGroupMemberCount			= 143,
        NamedGroupGroupCount			= 144,
        IsActive						= 200,
        Is3D							= 201,
        IsSheetEnabled					= 202,
        RefDisplay						= 203,
        RefSnap							= 204,
        RefLocate						= 205,
        RefDisplayRasterRefs			= 206,
        RefUseLights					= 207,
        /// <summary>
        /// No member uses 208, so RefScaleLineStyles follows RefUseLights at 209.
        /// </summary>
        RefScaleLineStyles				= 209,
        TreatAs3D						= 210,
        TreatAttachAsElement			= 211,
        TrueScale						= 212,
        ClipFront						= 213,
        ClipBack						= 214,
        PlotAs3D						= 215,
        UseActiveAnnotationScale		= 216,
        IgnoreAttachmentForLiveNest		= 217,
        Anonymous						= 218,
        IsPropagateAnnotationScale		= 219,
        NamedGroupSelectable			= 230,
        Description						= 300,
        DefaultRefLogical				= 301,
        Name							= 302,
        RefLogicalName					= 303,
        RefAttachName					= 304,
        RefDescription					= 305,
        SheetName						= 306,
        RefFoundFullPath				= 307,
        Presentation					= 308,
        NamedGroup						= 309,
        Revision						= 310,
        GeoCS							= 311,
        DrawingReferenceName			= 312,
        DrawingViewType					= 313,
        DrawingViewName					= 314,
        DrawingDiscipline				= 315,
        DrawingPurpose					= 316,
        NamedGroupName					= 350,
        NamedGroupDescription			= 351,
        NamedGroupType					= 352,
        RefSymbologyTemplate			= 360,
        /// <summary>
        /// The 400 band holds only SheetOrigin and RefOffset.
        /// </summary>
        SheetOrigin						= 400,
        RefOffset						= 401,
        SheetAnnotationScale			= 500,
        SheetWidth						= 501,
        SheetHeight						= 502,
        SheetRotation					= 503,
        SheetNumber						= 504,
        RefScale						= 505,
        LocalRotationAngle              = 506,
        RefTransparency                 = 507,
        DetailScale                     = 508,
    }
    
    /// <summary>
    /// Enum used to determine a tristate boolean for a textstyle
    /// </summary>
    enum TextStyleBoolTypeConverterStates
    {
        TRUE            = 1,
        FALSE           = 0,
        /// <summary>
        /// VARIES sits at -1, apart from the 0 and 1 of FALSE and TRUE; TextPropertyStates uses the
        /// same three names and values.
        /// </summary>
        VARIES          = -1
    }
#endregion
}
