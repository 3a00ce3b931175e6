/*
 * Declares the fixed numeric tables and display converters that a partial property-pane enabler
 * class, derived from BaseElementPropertyEnabler, works with. PropertyIndex gives each element
 * property a fixed integer identity, grouped in numeric bands, with 0 reserved for properties
 * whose delegates take no index. SortPriority holds integer weights that mostly descend within
 * each group. Four small enums hold mode codes. Four nested converters turn EC property values
 * into pane content: one supplies the hatch cell list as standard values, and three render
 * named-group arrays, named-group structs and knot structs as read-only text. None of the
 * converters keep fields, so each call depends only on the arguments passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Globalization;
using System.Resources;
using System.ComponentModel;

using Bentley.MicroStation.WinForms;
using Bentley.MicroStation.WinForms.ECPropertyPane;
using Bentley.Internal;
using Bentley.Internal.MicroStation;
using Bentley.Internal.MicroStation.Elements;

using Bentley.ECObjects.UI;
using Bentley.ECObjects.Schema;
using Bentley.ECObjects.Instance;

namespace Bentley.Properties
    {
    /// <summary>
    /// Provides the custom property pane enabler
    /// </summary>
    public partial class MstnElementPropertyEnabler : BaseElementPropertyEnabler
        {
        #region Constants
        /// <summary>
        /// Every member has an explicit value, so adding, removing or reordering names never
        /// renumbers the others. The values sit in bands with unused gaps between them; for
        /// example, 29 to 49 and 62 to 99 hold no member. As the members stand, no two share a
        /// value, so casting any listed integer back to this type gives exactly one name.
        /// </summary>
        private enum PropertyIndex
            {
            /// <summary>
            /// Zero is also default(PropertyIndex), so a field or array slot of this type that is
            /// never assigned reads as Ignore.
            /// </summary>
            Ignore                  =       0,      // a property whose delegates take no index
            /// <summary>
            /// Members 1 through 28 run consecutively with no gap, from ElementDescr up to
            /// DisplayStyle. This is the only band that starts right after Ignore.
            /// </summary>
            ElementDescr            =       1,
            Level                   =       2,
            Color                   =       3,
            /// <summary>
            /// Weight (4) comes before Style (5) here, while SortPriority gives Style 470000 and
            /// Weight 460000, so the index order and the priority order of these two are reversed.
            /// </summary>
            Weight                  =       4,
            Style                   =       5,
            ElementClass            =       6,
            Locked                  =       7,
            New                     =       8,
            Modified                =       9,
            Hidden                  =       10,
            Snappable               =       11,
            SolidHole               =       12,
            ViewDependent           =       13,
            GraphicGroup            =       14,
            Model                   =       15,
            ModifiedTime            =       16,
            Priority                =       17,
            Transparency            =       18,
            Dimensionality          =       19,
            ElementSize             =       20,
            FilePos                 =       21,
            FillType                =       22,
            FillColor               =       23,
            ElementTemplate         =       24,
            Thickness               =       25,
            Linkages                =       26,
            XAttributes             =       27,
            DisplayStyle            =       28,
            /// <summary>
            /// LineStyleParams at 50 opens a consecutive band that ends at LSThroughCorner (61).
            /// SortPriority declares LS-prefixed members only through LSCornerMode and has no
            /// LSThroughCorner name.
            /// </summary>
            LineStyleParams         =       50,
            LSScale                 =       51,
            LSWidthMode             =       52,
            LSStartWidth            =       53,
            LSEndWidth              =       54,
            LSGlobalWidth           =       55,
            LSTrueWidth             =       56,
            LSShiftMode             =       57,
            LSDistancePhase         =       58,
            LSFractionPhase         =       59,
            LSCornerMode            =       60,
            LSThroughCorner         =       61,
            /// <summary>
            /// From 100 the band skips values: 109, 116 to 119, 127 to 129 and 134 carry no member,
            /// so Delta is 110 rather than 109 and ScaleX is 135 rather than 134.
            /// </summary>
            Start                   =       100,
            End                     =       101,
            Length                  =       102,
            DeltaX                  =       103,
            DeltaY                  =       104,
            DeltaZ                  =       105,
            Direction               =       106,
            /// <summary>
            /// Area (107) precedes Perimeter (108) here, while SortPriority gives Perimeter 300000
            /// and Area 290000, so the two orders differ.
            /// </summary>
            Area                    =       107,
            Perimeter               =       108,
            Delta                   =       110,
            Width                   =       111,
            ZDepth                  =       112,
            Volume                  =       113,
            SurfaceArea             =       114,
            Normal                  =       115,
            PrimaryAxis             =       120,
            SecondaryAxis           =       121,
            StartAngle              =       122,
            SweepAngle              =       123,
            Rotation                =       124,
            Center                  =       125,
            Radius                  =       126,
            Origin                  =       130,
            CellName                =       131,
            NumElements             =       132,
            CellType                =       133,
            ScaleX                  =       135,
            ScaleY                  =       136,
            ScaleZ                  =       137,
            /// <summary>
            /// The band from 150 to 160 leaves 157 unused, which is why DetailAreaSize is 158 and
            /// not 157.
            /// </summary>
            SymbolType              =       150,
            IsAnnotation            =       151,
            FlipSectionMarker       =       152,
            Title                   =       153,
            SubTitle                =       154,
            RefText                 =       155,
            SheetText               =       156,
            DetailAreaSize          =       158,
            AnnotationPurpose       =       159,
            DesignHistory           =       160,
            /// <summary>
            /// 174 to 186 run consecutively and hold the rotation, insertion, second-centre,
            /// second-radius and cap members.
            /// </summary>
            RotationX               =       174,
            RotationY               =       175,
            RotationZ               =       176,
            InsertionPoint          =       177,
            Center1                 =       178,
            Center2                 =       179,
            Radius1                 =       180,
            Radius2                 =       181,
            MLDistance              =       182,
            CapLine                 =       183,
            CapInnerArcs            =       184,
            CapOuterArc             =       185,
            CapAngle                =       186,
            /// <summary>
            /// AnnotationLinks at 200 stands alone. The next member, PrimaryVector, begins a
            /// consecutive run from 228 to 236.
            /// </summary>
            AnnotationLinks         =       200,
            PrimaryVector           =       228,
            SecondaryVector         =       229,
            StartPoint              =       230,
            EndPoint                =       231,
            EndAngle                =       232,
            AxisRatio               =       233,
            LocalRotationAngle      =       234,
            LocalRotationView       =       235,
            ElevationAngle          =       236,
            /// <summary>
            /// 250 to 280 run without a gap across the Mesh, PolygonMesh and FaceVisibility
            /// members, ending with IsEstimatedVolume at 280.
            /// </summary>
            MeshVertexCount         =       250,
            MeshFaceCount           =       251,
            MeshEdgeCount           =       252,
            MeshHiddenEdgeCount     =       253,
            MeshBoundaryEdgeCount   =       254,
            MeshInteriorEdgeCount   =       255,
            MeshPlanar              =       256,
            MeshSurfaceArea         =       257,
            MeshFaceData            =       258,
            MeshFaceIndex           =       259,
            MeshFaceSize            =       260,
            MeshFaceVertexIndices   =       261,
            MeshFaceVertices        =       262,
            MeshFaceNormalIndices   =       263,
            MeshFaceNormals         =       264,
            MeshFaceParameterIndices=       265,
            MeshFaceParameters      =       266,
            MeshFaceColorIndices    =       267,
            MeshFaceColors          =       268,
            MeshVertexData          =       269,
            MeshVertexIndex         =       270,
            MeshVertex              =       271,
            PolygonMeshRowCount     =       272,
            PolygonMeshColCount     =       273,
            PolygonMeshRowsClosed   =       274,
            PolygonMeshColsClosed   =       275,
            FaceVisibilityEdge1     =       276,
            FaceVisibilityEdge2     =       277,
            FaceVisibilityEdge3     =       278,
            FaceVisibilityEdge4     =       279,
            IsEstimatedVolume       =       280,
            /// <summary>
            /// RangeLow and RangeHigh take the adjacent values 290 and 291, and 281 to 289 are
            /// unused.
            /// </summary>
            RangeLow                =       290,
            RangeHigh               =       291,
            /// <summary>
            /// 300 to 309 run consecutively through the text and tag members. Font here pairs by
            /// name with nothing in SortPriority, which uses FontName instead.
            /// </summary>
            TextString              =       300,
            TagSetName              =       301,
            TagName                 =       302,
            TagType                 =       303,
            TagValue                =       304,
            TagUserOrigin           =       305,
            Font                    =       306,
            Justification           =       307,
            Height                  =       308,
            AnnotationScale         =       309,
            /// <summary>
            /// The hatch band starts at 321, leaving 310 to 320 unused, and runs without a gap to
            /// HatchEcsOrigin at 332.
            /// </summary>
            HatchName               =       321,
            HatchScale              =       322,
            HatchSpace              =       323,
            HatchCross              =       324,
            HatchAngle              =       325,
            HatchOrigin             =       326,
            HatchArea               =       327,
            HatchAssoc              =       328,
            HatchStyle              =       329,
            HatchSource             =       330,
            HatchCell               =       331,
            HatchEcsOrigin          =       332,
            /// <summary>
            /// The named-group members take 340 to 344. SortPriority also has a separate
            /// NamedGroups name in its first block, distinct from NamedGroupGroupProp.
            /// </summary>
            NamedGroupName          =       340,
            NamedGroupDescription   =       341,
            NamedGroupForwardProp   =       342,
            NamedGroupBackwardProp  =       343,
            NamedGroupGroupProp     =       344,
            /// <summary>
            /// 360 to 364 hold the Ole members. The matching SortPriority name for the locked
            /// aspect ratio is OleLockedAspect, not OleLockedAspectRatio.
            /// </summary>
            OleTransparent          =       360,
            OleLockedAspectRatio    =       361,
            OleRotationMode         =       362,
            OleSizeX                =       363,
            OleSizeY                =       364,
            /// <summary>
            /// DimStyle, TextStyle and DetailSymbolTemplate take 370 to 372.
            /// </summary>
            DimStyle                =       370,
            TextStyle               =       371,
            DetailSymbolTemplate    =       372,
            /// <summary>
            /// 400 to 494 form the largest consecutive band, with no gap: B-spline curve and
            /// surface members up to 487, then the Polygrid members from 488. Several U and V
            /// variants here share a single name in SortPriority.
            /// </summary>
            BSplineDegree           =       400,
            BSplineOrder            =       401,
            BSplineUOrder           =       402,
            BSplineVOrder           =       403,
            BSplineClosed           =       404,
            BSplineDwgClosed        =       405,
            BSplineUClosed          =       406,
            BSplineVClosed          =       407,
            BSplineRational         =       408,
            BSplineURuleCount       =       409,
            BSplineVRuleCount       =       410,
            BSplineSurfaceArea      =       411,
            BSplineLength           =       412,
            BSplinePlanar           =       413,
            BSplineControlPolygon   =       414,
            BSplineUData            =       415,
            BSplineVData            =       416,
            BSplineControlPointData =       417,
            BSplineUControlPointData=       418,
            BSplineVControlPointData=       419,
            BSplinePhysicallyClosed =       420,
            BSplineUPhysicallyClosed=       421,
            BSplineVPhysicallyClosed=       422,
            /// <summary>
            /// The longer names below break the column alignment, but each value is still explicit,
            /// so the layout has no effect on the numbers.
            /// </summary>
            BSplineUControlPointRowCount=   423,
            BSplineUControlPointRowIndex=   424,
            BSplineVControlPointColumnCount=425,
            BSplineVControlPointColumnIndex=426,
            BSplineControlPointCount=       427,
            BSplineUControlPointCount=      428,
            BSplineVControlPointCount=      429,
            BSplineControlPoints=           430,
            BSplineControlPointsWeights=    431,
            BSplineUControlPoints=          432,
            BSplineUControlPointsWeights=   433,
            BSplineVControlPoints=          434,
            BSplineVControlPointsWeights=   435,
            BSplinePoint=                   436,
            BSplineUPoint=                  437,
            BSplineVPoint=                  438,
            BSplineWeight=                  439,
            BSplineUWeight=                 440,
            BSplineVWeight=                 441,
            BSplineFitPointData=            442,
            BSplineFitPointCount=           443,
            BSplineFitPoints=               444,
            BSplineKnotData=                445,
            BSplineUKnotData=               446,
            BSplineVKnotData=               447,
            BSplineUniform=                 448,
            BSplineUUniform=                449,
            BSplineVUniform=                450,
            BSplineKnotCount=               451,
            BSplineUKnotCount=              452,
            BSplineVKnotCount=              453,
            BSplineKnots=                   454,
            BSplineUKnots=                  455,
            BSplineVKnots=                  456,
            BSplineStartPointData=          457,
            BSplineEndPointData=            458,
            BSplineTangentMethod=           459,
            BSplineStartTangentSource=      460,
            BSplineEndTangentSource=        461,
            BSplineStartPoint=              462,
            BSplineEndPoint=                463,
            BSplineStartTangent=            464,
            BSplineEndTangent=              465,
            BSplineDwgEndTangent=           466,
            BSplineBoundaryData=            467,
            BSplineBoundaryClockwiseSense=  468,
            BSplineBoundaryCount=           469,
            BSplineBoundaryIndex=           470,
            BSplineBoundaryPointData=       471,
            BSplineBoundaryPointCount=      472,
            BSplineBoundaryPoints=          473,
            BSplineKnotValue=               474,
            BSplineKnotMultiplicity=        475,
            BSplineSurfaceBoundaryCurvesData=476,
            BSplineSurfacePreciseTrimCount=  477,
            BSplineSurfacePreciseTrimIndex=  478,
            BSplineSurfacePreciseTrimCurve=  479,
            BSplineSurfacePreciseTrimShow=   480,
            BSplineSurfacePreciseTrimOrder=  481,
            BSplineSurfacePreciseTrimClosed=  482,
            BSplineSurfacePreciseTrimPoleCount=  483,
            BSplineSurfacePreciseTrimPole=  484,
            BSplineSurfacePreciseTrimWeight=  485,
            BSplineSurfacePreciseTrimKnotCount=  486,
            BSplineSurfacePreciseTrimKnot=  487,
            /// <summary>
            /// The polygrid block continues straight on from the last precise-trim member at 487
            /// and takes 488 to 494.
            /// </summary>
            PolygridMeshType        =       488,
            PolygridMeshRowCount    =       489,
            PolygridMeshColCount    =       490,
            PolygridMeshRowDensity  =       491,
            PolygridMeshColDensity  =       492,
            PolygridMeshRowsClosed  =       493,
            PolygridMeshColsClosed  =       494,
            /// <summary>
            /// The reference members run consecutively from 500 to 515. RefUseAnnotationScale (513)
            /// precedes RefGeoAttach (514), while SortPriority places RefGeoAttach (430000) above
            /// RefUseAnnotationScale (420000).
            /// </summary>
            RefFileName             =       500,
            RefModelName            =       501,
            RefLogical              =       502,
            RefDescription          =       503,
            RefDisplay              =       504,
            RefSnap                 =       505,
            RefLocate               =       506,
            RefScaleLS              =       507,
            RefDisplayRR            =       508,
            RefUseLights            =       509,
            RefTransparency         =       510,
            RefScale                =       511,
            RefOffset               =       512,
            RefUseAnnotationScale   =       513,
            RefGeoAttach            =       514,
            RefSymbologyTemplate    =       515,
            /// <summary>
            /// The view band starts at 550 and leaves 552 and 557 unused, so UpperOrigin is 553 and
            /// BGColor is 558.
            /// </summary>
            Name                    =       550,
            Description             =       551,
            UpperOrigin             =       553,
            ActiveZ                 =       554,
            AspectRatio             =       555,
            CameraPosition          =       556,
            BGColor                 =       558,
            ViewType                =       559,
            Discipline              =       560,
            ViewPurpose             =       561,
            /// <summary>
            /// After 561 the values jump to 570 and then run without a gap to Markers at 596.
            /// </summary>
            ACSTriad                =       570,
            Background              =       571,
            BoundaryDisplay         =       572,
            Camera                  =       573,
            ClipVolume              =       574,
            ClipBack                =       575,
            ClipFront               =       576,
            Constructions           =       577,
            Dimensions              =       578,
            DataFields              =       579,
            Displayset              =       580,
            FastCells               =       581,
            FastCurves              =       582,
            Fill                    =       583,
            Grid                    =       584,
            LevelOverrides          =       585,
            LineStyles              =       586,
            LineWeights             =       587,
            PatternAndBump          =       588,
            Patterns                =       589,
            DefaultLighting         =       590,
            ViewTags                =       591,
            ViewText                =       592,
            ViewTextNodes           =       593,
            ViewTransparency        =       594,
            BaseDisplayStyle        =       595,
            Markers                 =       596,
            /// <summary>
            /// The clip-mask members come in four blocks of four (Forward, Backward, Cut, Outside),
            /// each ordered DisplayStyle, Display, Snap, Locate. SortPriority ranks them Display,
            /// Snap, Locate, DisplayStyle instead; for example, ForwardDisplayStyle is 600 here but
            /// the lowest of its four in priority.
            /// </summary>
            ForwardDisplayStyle     =       600,
            ForwardDisplay          =       601,
            ForwardSnap             =       602,
            ForwardLocate           =       603,
            BackwardDisplayStyle    =       604,
            BackwardDisplay         =       605,
            BackwardSnap            =       606,
            BackwardLocate          =       607,
            CutDisplayStyle         =       608,
            CutDisplay              =       609,
            CutSnap                 =       610,
            CutLocate               =       611,
            OutsideDisplayStyle     =       612,
            OutsideDisplay          =       613,
            OutsideSnap             =       614,
            OutsideLocate           =       615,
            /// <summary>
            /// 616 to 620 are unused, and the crop members then run from 621 to 634. ClipWidth
            /// (630) precedes ClipOrigin (633) here, while SortPriority ranks ClipOrigin above
            /// ClipWidth.
            /// </summary>
            LeftCrop                =       621,
            RightCrop               =       622,
            FrontCrop               =       623,
            BackCrop                =       624,
            TopCrop                 =       625,
            BottomCrop              =       626,
            FlipDirection           =       627,
            FrontDepth              =       628,
            BackDepth               =       629,
            ClipWidth               =       630,
            TopHeight               =       631,
            BottomHeight            =       632,
            ClipOrigin              =       633,
            PreserveUp              =       634,
            /// <summary>
            /// This is the highest value in the enum, and 635 to 639 hold no member.
            /// </summary>
            DwgCustomObjectProperties =     640,
            }

        #endregion Constants

        #region Sorting Priority Constants
        /// <summary>
        /// Only four codes are named, leaving 1 to 4 and 7 unnamed. Casting any other integer to
        /// this type still compiles and yields a value with no name, for which Enum.IsDefined
        /// returns false.
        /// </summary>
        private enum DwgPolygridMeshType
            {
            /// <summary>
            /// Zero is also the default of this type, so an unassigned value reads as Bilinear.
            /// </summary>
            Bilinear      = 0,
            Biquadratic   = 5,      /* TFSPLINE_FORMAT_SrfFormBiquadratic */
            Bicubic       = 6,      /* TFSPLINE_FORMAT_SrfFormBicubic */
            Bezier        = 8,      /* TFSPLINE_FORMAT_SrfFormBezier */
            };
        /// <summary>
        /// The values are implicit: None is 0, Constant is 1 and Tapered is 2. Inserting a member
        /// ahead of Tapered would move Tapered to 3.
        /// </summary>
        private enum LineStyleWidthMode
            {
            /// <summary>
            /// As the first member, None takes 0, which is also default(LineStyleWidthMode).
            /// </summary>
            None,
            Constant,        /* LINESTYLE_WIDTHMODE_Constant */
            Tapered,         /* LINESTYLE_WIDTHMODE_Tapered */
            }
        /// <summary>
        /// The implicit values are FromLineStyle 0, Break 1 and Through 2, so the default of this
        /// type is FromLineStyle.
        /// </summary>
        private enum LineStyleCornerMode
            {
            FromLineStyle,
            Break,           /* LINESTYLE_CORNERMODE_Break */
            Through,         /* LINESTYLE_CORNERMODE_Through */
            }
        /// <summary>
        /// The implicit values run from None 0 to Centered 3. Because they are positional, adding a
        /// new second member would shift Distance from 1 to 2 and every later member up by one.
        /// </summary>
        private enum LineStyleShiftMode
            {
            None,
            Distance,       /* LINESTYLE_SHIFTMODE_Distance */
            Fraction,       /* LINESTYLE_SHIFTMODE_Fraction */
            Centered,       /* LINESTYLE_SHIFTMODE_Centered */
            }

        #region SortingPriority

        /// <summary>
        /// Unlike PropertyIndex, many values repeat, both across groups and within one:
        /// ElementDescr, Model, ElementID, Start, PrimaryAxis, Origin, Name and others all equal
        /// 500000. C# allows this. Such members compare equal, and when the shared value is turned
        /// back into text, Enum.ToString cannot tell which of those names was meant.
        /// </summary>
        private enum SortPriority
            {
            /// <summary>
            /// The first block descends in steps of 10000, from ElementDescr at 500000 to
            /// OleRotationMode at 380000, with no value skipped.
            /// </summary>
            ElementDescr            = 500000,       //    Description
            Level                   = 490000,
            Color                   = 480000,
            Style                   = 470000,
            Weight                  = 460000,
            ElementClass            = 450000,
            FillType                = 440000,
            FillColor               = 430000,
            Template                = 420000,
            Transparency            = 410000,
            Priority                = 400000,
            OleTransparent          = 390000,
            OleRotationMode         = 380000,
            /// <summary>
            /// The second block restarts at 500000. It skips 480000 and 470000 after ModifiedTime,
            /// and 360000 between NamedGroups (370000) and Thickness (350000).
            /// </summary>
            Model                   = 500000,       //    Opened Model
            ModifiedTime            = 490000,       //    Modified Time
            SolidHole               = 460000,       //    SolidHole Status
            Dimensionality          = 450000,       //    Dimensionality
            Snappable               = 440000,
            ViewDependent           = 430000,
            Modified                = 420000,       //    Modified Status
            New                     = 410000,       //    New Status
            Locked                  = 400000,       //    Locked Status
            Hidden                  = 390000,       //    Hidden
            GraphicGroup            = 380000,
            NamedGroups             = 370000,
            Thickness               = 350000,
            LineStyleParams         = 340000,       //    Rolloutitem Line Style Params
            /// <summary>
            /// DisplayStyle at 339009 sits just below LineStyleParams (340000), so it ranks below
            /// it but above any member at 339000 or less.
            /// </summary>
            DisplayStyle            = 339009,

            /// <summary>
            /// The LS members descend from 199999 to 199977, mostly two apart, with 199997 and
            /// 199985 unused. The whole run sits far below LineStyleParams at 340000.
            /// </summary>
            LSScale                 = 199999,
            LSWidthMode             = 199995,
            LSStartWidth            = 199993,
            LSEndWidth              = 199991,
            LSGlobalWidth           = 199989,
            LSTrueWidth             = 199987,
            LSShiftMode             = 199983,
            LSDistancePhase         = 199981,
            LSFractionPhase         = 199979,
            LSCornerMode            = 199977,

            /// <summary>
            /// This block descends by 1000 from 511000 to 506000. None of these six names has a
            /// same-named PropertyIndex member.
            /// </summary>
            MultilineStyle          = 511000,
            ProfileCount            = 510000,
            Profiles                = 509000,
            StartCap                = 508000,
            EndCap                  = 507000,
            Joints                  = 506000,

            /// <summary>
            /// Distance and CapLine share 510000. The cap members then descend by 1000, in the same
            /// order as their PropertyIndex values 183 to 186.
            /// </summary>
            Distance                = 510000,       //    Dimensioning Distance
            CapLine                 = 510000,
            CapInnerArcs            = 509000,
            CapOuterArc             = 508000,
            CapAngle                = 507000,

            /// <summary>
            /// RangeHigh at 485000 fits between RangeLow (490000) and ElementSize (480000), keeping
            /// the two range members next to each other.
            /// </summary>
            ElementID               = 500000,       //    Element ID
            RangeLow                = 490000,
            RangeHigh               = 485000,
            ElementSize             = 480000,       //    ElementSize
            Filenum                 = 470000,
            FilePos                 = 460000,       //    Location

            /// <summary>
            /// Linkages and XAttributes continue the 10000 steps below FilePos (460000).
            /// </summary>
            Linkages                = 450000,       //    Linkages
            XAttributes             = 440000,

            /// <summary>
            /// PointCount at 600000 is the highest value in the geometry block. TotalLength, Volume
            /// and Perimeter all share 300000.
            /// </summary>
            PointCount              = 600000,
            Start                   = 500000,
            End                     = 450000,
            Length                  = 400000,
            Direction               = 390000,
            /// <summary>
            /// ElevationAngle at 389000 ranks just below Direction (390000), and Delta at 359999
            /// ranks just below DeltaZ (360000).
            /// </summary>
            ElevationAngle          = 389000,
            DeltaX                  = 380000,
            DeltaY                  = 370000,
            DeltaZ                  = 360000,
            Delta                   = 359999,
            Segments                = 350000,
            TotalLength             = 300000,       //    Total Length
            Volume                  = 300000,       //    Volume
            /// <summary>
            /// SurfaceArea (295000) falls between the 300000 members and Area (290000), even though
            /// it is declared after Volume and before Area.
            /// </summary>
            SurfaceArea             = 295000,       //    Surface Area
            Area                    = 290000,       //    Area
            Perimeter               = 300000,       //    Perimeter
            Width                   = 285000,       //    Width
            ZDepth                  = 280000,
            ContinuousLS            = 200000,

            /// <summary>
            /// Center and Center1 share 480000, InsertionPoint and StartAngle share 470000, and
            /// Rotation and RotationX share 450000. RotationY and RotationZ step down by one from
            /// there.
            /// </summary>
            PrimaryAxis             = 500000,
            SecondaryAxis           = 490000,
            Center                  = 480000,
            Center1                 = 480000,
            Radius1                 = 477000,
            Center2                 = 475000,
            Radius2                 = 473000,
            InsertionPoint          = 470000,
            StartAngle              = 470000,
            SweepAngle              = 460000,
            EndAngle                = 459000,
            Rotation                = 450000,
            RotationX               = 450000,
            RotationY               = 449999,
            RotationZ               = 449998,
            RotationAxis            = 449900,
            RotationView            = 449800,
            /// <summary>
            /// Normal is declared before the vector and point pairs but has the lower value,
            /// 400000. Only the value counts, not the position in the declaration.
            /// </summary>
            Normal                  = 400000,
            /// <summary>
            /// Each pair is split by exactly 1, so PrimaryVector (440001) ranks just above
            /// SecondaryVector (440000), and StartPoint just above EndPoint. PrimaryVector also
            /// equals ScaleZ.
            /// </summary>
            PrimaryVector           = 440001,
            SecondaryVector         = 440000,
            StartPoint              = 430001,
            EndPoint                = 430000,

            AxisRatio               = 420000,
            /// <summary>
            /// Radius at 100000 ranks below every other member of the geometry block. AxisRatio
            /// (420000) and NumElements share a value.
            /// </summary>
            Radius                  = 100000,       //    Radius size
            CellName                = 470000,       //    CellName
            CellType                = 460000,       //    Celltype
            NumElements             = 420000,
            /// <summary>
            /// Origin is declared after CellName but carries the higher value, 500000. ScaleX to
            /// ScaleZ step down by one from 440003.
            /// </summary>
            Origin                  = 500000,       //    Origin
            ScaleX                  = 440003,       //    Scale
            ScaleY                  = 440002,
            ScaleZ                  = 440001,

            //View -----------
            Name                    = 500000,       //    Name
            /// <summary>
            /// In the view block, Description (490000) and ViewType (470000) leave 480000 unused.
            /// </summary>
            Description             = 490000,       //    Description
            ViewType                = 470000,
            Discipline              = 460000,
            ViewPurpose             = 450000,
            /// <summary>
            /// ViewOrigin to BGColor rise from 930000 to 990000, skipping 980000. They are the
            /// largest values in the whole enum, and BGColor is the maximum.
            /// </summary>
            ViewOrigin              = 930000,
            UpperOrigin             = 940000,  //UpperOrigin
            ActiveZ                 = 950000,       //    Active Z
            AspectRatio             = 960000,       //    Aspect Ratio
            CameraPosition          = 970000,  //CameraPosition
            BGColor                 = 990000,
            /// <summary>
            /// BaseDisplayStyle at 510000 tops the view-flag list, which then descends to Markers
            /// at 280000. Most steps are 10000; BoundaryDisplay, PatternAndBump and DefaultLighting
            /// use 5000 steps.
            /// </summary>
            BaseDisplayStyle        = 510000,       //   Base display Style
            ACSTriad                = 500000,
            Background              = 490000,
            BoundaryDisplay         = 485000,
            Camera                  = 480000,
            ClipVolume              = 470000,
            ClipBack                = 460000,
            ClipFront               = 450000,
            Constructions           = 440000,
            Dimensions              = 430000,
            DataFields              = 420000,
            Displayset              = 410000,
            FastCells               = 400000,
            FastCurves              = 390000,
            Fill                    = 380000,
            Grid                    = 370000,
            LevelOverrides          = 360000,
            LineStyles              = 350000,
            LineWeights             = 340000,
            PatternAndBump          = 335000,
            Patterns                = 330000,
            DefaultLighting         = 325000,
            ViewTags                = 320000,
            ViewText                = 310000,
            ViewTextNodes           = 300000,
            ViewTransparency        = 290000,
            Markers                 = 280000,

            //View ClipMask  -----------
            ForwardDisplay          = 500000,       //    Display
            /// <summary>
            /// The four clip-mask groups each occupy a 40000-wide slice, from 500000 down to
            /// 350000. Within each slice the order is Display, Snap, Locate, then DisplayStyle.
            /// </summary>
            ForwardSnap             = 490000,       //    Allow Snapping
            ForwardLocate           = 480000,       //    Allow Locating
            ForwardDisplayStyle     = 470000,       //    Display Style
            BackwardDisplay          = 460000,      //    Display
            BackwardSnap             = 450000,      //    Allow Snapping
            BackwardLocate           = 440000,      //    Allow Locating
            BackwardDisplayStyle     = 430000,       //    Display Style
            CutDisplay               = 420000,      //    Display
            CutSnap                  = 410000,      //    Allow Snapping
            CutLocate                = 400000,      //    Allow Locating
            CutDisplayStyle          = 390000,       //    Display Style
            OutsideDisplay           = 380000,      //    Display
            OutsideSnap              = 370000,      //    Allow Snapping
            OutsideLocate            = 360000,      //    Allow Locating
            OutsideDisplayStyle      = 350000,       //    Display Style

            //Drawing  -------------
            SymbolType              = 500000,       //   Symbol type
            /// <summary>
            /// FlipSectionMarker and DetailAreaSize share 500000 with SymbolType. Title to
            /// SheetText step up by one above them, so Title (500004) ranks highest.
            /// </summary>
            FlipSectionMarker       = 500000,       //   flip section marker
            Title                   = 500004,       //   Title
            SubTitle                = 500003,       //   Subtitle
            RefText                 = 500002,       //   Ref text
            SheetText               = 500001,       //   Sheet text
            DetailAreaSize          = 500000,       //   Detail area size
            /// <summary>
            /// IsAnnotation and AnnotationScale drop to 400000 and 390000. AnnotationLinks returns
            /// to 500000.
            /// </summary>
            IsAnnotation            = 400000,        //   is annotation
            AnnotationScale         = 390000,        //   Annotation Scale
            AnnotationLinks         = 500000,        //   DocumentationReferencer links

            //OLE  ---------------
            OleLockedAspect         = 510000,
            /// <summary>
            /// OleScaleX to OleSizeY descend by 10000 below OleLockedAspect (510000). The first
            /// block also has OleTransparent (390000) and OleRotationMode (380000).
            /// </summary>
            OleScaleX               = 500000,       //   Scale X
            OleScaleY               = 490000,       //   Scale Y
            OleSizeX                = 480000,       //   Size X
            OleSizeY                = 470000,       //   Size Y


            //Tag  ------------
            TagUserOrigin         = 490000,       //    TagUserOrigin
            /// <summary>
            /// The tag members descend by 10000 from TagUserOrigin at 490000 to TagValue at 450000.
            /// No tag member uses 500000.
            /// </summary>
            TagSetName            = 480000,       //    TagSetName
            TagName               = 470000,       //    TagName
            TagType               = 460000,       //    TagType
            TagValue              = 450000,       //    TagValue

            /// <summary>
            /// The mesh counts descend by 10000 from 500000. MeshIsEstimatedVolume at 28600 is the
            /// lowest value in the mesh block, below even MeshVertex (120000).
            /// </summary>
            MeshVertexCount       = 500000,       //    Mesh Vertex Count
            MeshFaceCount         = 490000,       //    Mesh Face Count
            MeshEdgeCount         = 480000,       //    Mesh Edge Count
            MeshHiddenEdgeCount   = 470000,       //    Mesh Hidden Edge Count
            MeshBoundaryEdgeCount = 460000,       //    Mesh Boundary Edge Count
            MeshInteriorEdgeCount = 450000,       //    Mesh Interior Edge Count
            MeshIsEstimatedVolume = 28600,
            MeshSurfaceArea       = 295000,       //    Mesh Surface Area
            MeshPlanar            = 290000,       //    Mesh Planar

            /// <summary>
            /// The per-face entries descend by 10000 from 250000 to 150000, and the per-vertex
            /// entries continue from 140000 down to 120000, in the same order as PropertyIndex 258
            /// to 271.
            /// </summary>
            MeshFaceData          = 250000,
            MeshFaceIndex         = 240000,       //    Mesh Face Index
            MeshFaceSize          = 230000,       //    Mesh Face Size
            MeshFaceVertexIndices = 220000,       //    Mesh Face Vertex Indices
            MeshFaceVertices      = 210000,       //    Mesh Face Vertices
            MeshFaceNormalIndices = 200000,       //    Mesh Face Normal Indices
            MeshFaceNormals       = 190000,       //    Mesh Face Normals
            MeshFaceParameterIndices=180000,      //    Mesh Face Parameter Indices
            MeshFaceParameters    = 170000,       //    Mesh Face Parameters
            MeshFaceColorIndices  = 160000,       //    Mesh Face Color Indices
            MeshFaceColors        = 150000,       //    Mesh Face Colors

            MeshVertexData        = 140000,
            MeshVertexIndex       = 130000,       //    Mesh Vertex Indices
            MeshVertex            = 120000,       //    Mesh Vertex


            //Text ------------
            TextString            = 250000,       //    String
            /// <summary>
            /// TextStyle (290000) ranks highest among the text members. TextString and TextHeight
            /// share 250000.
            /// </summary>
            TextStyle             = 290000,       //    Text Style
            FontName              = 280000,       //    Font
            Justification         = 270000,       //    Justification
            LineSpacing           = 260000,       //    Line Spacing
            TextHeight            = 250000,       //    Height
            TextWidth             = 240000,       //    Width

            /// <summary>
            /// DimStyleName and TextStyleName are separate names from the TextStyle member above,
            /// even though TextStyleName and FontName both equal 280000.
            /// </summary>
            DimStyleName          = 290000,       //    DimStyle
            TextStyleName         = 280000,

            DetailSymbolTemplate  = 280000,       //    DetailSymbol Template

            /// <summary>
            /// The material and projection members descend from 280000. ProjectionOrigin (230000)
            /// and ProjectionScale (210000) leave 220000 unused.
            /// </summary>
            AttachedMaterial      = 280000,       //    Attached Material
            AssignedMaterial      = 270000,       //    Assigned Material
            FaceAttachedMaterial  = 260000,       //    Face Attached Material
            ProjectionGroup       = 250000,       //    Projection Group
            ProjectionMapping     = 240000,       //    Mapping Mode
            ProjectionOrigin      = 230000,       //    Mapping Origin
            ProjectionScale       = 210000,       //    Projection Scale
            ProjectionAngle       = 200000,       //    Projection Angle

            //HatchLink-ID-------------

            HatchSource             = 491000,       //    Source
            /// <summary>
            /// HatchSource at 491000 ranks just above HatchCell and HatchName, which share 490000.
            /// HatchEcsOrigin at 100000 ranks below the rest of the hatch block.
            /// </summary>
            HatchCell               = 490000,       //    Cell
            HatchName               = 490000,
            HatchScale              = 480000,       //    Scale
            HatchSpace              = 470000,       //    Spacing
            HatchCross              = 460000,       //    CrossHatch
            HatchAngle              = 450000,       //    Angle
            HatchOrigin             = 440000,       //    Origin
            HatchArea               = 430000,       //    Area
            HatchAssoc              = 420000,       //    Associativity
            HatchStyle              = 410000,       //    Style
            HatchEcsOrigin          = 100000,

            //BSpline------------
            BSplineOrder                =   500000,
            /// <summary>
            /// This block has one name where PropertyIndex often has U and V variants; for example,
            /// BSplineRuleCount stands alongside BSplineURuleCount and BSplineVRuleCount there.
            /// BSplineUData and BSplineVData are the only U/V names here.
            /// </summary>
            BSplineClosed               =   490000,
            BSplineRational             =   470000,
            BSplineRuleCount            =   460000,
            BSplineLength               =   300000,
            BSplineSurfaceArea          =   295000,
            BSplinePlanar               =   290000,
            BSplineControlPolygon       =   280000,
            BSplineUData                =   277000,
            BSplineVData                =   273000,
            BSplineControlPointData     =   270000,
            BSplinePhysicallyClosed     =   260000,
            BSplineControlPointRowColCount  =   257000,
            BSplineControlPointRowColIndex  =   253000,
            BSplineControlPointCount        =   250000,
            BSplineControlPoints            =   240000,
            BSplinePoint                    =   230000,
            BSplineWeight                   =   220000,
            /// <summary>
            /// The fit-point members are declared after BSplineWeight but carry higher values
            /// (265000, 255000 and 235000), so they interleave with the control-point members.
            /// </summary>
            BSplineFitPointData             =   265000,
            BSplineFitPointCount            =   255000,
            BSplineFitPoints                =   235000,
            BSplineKnotData                 =   210000,
            BSplineUniform              =   200000,
            BSplineKnotCount            =   190000,
            BSplineKnots                    =   180000,
            /// <summary>
            /// BSplineKnotValue and BSplineKnotMultiplicity step down by one from BSplineKnots
            /// (180000), so they rank between it and BSplineStartPointData (170000).
            /// </summary>
            BSplineKnotValue            =   179999,
            BSplineKnotMultiplicity     =   179998,
            BSplineStartPointData       =   170000,
            BSplineEndPointData         =   160000,
            BSplineStartEndPoint        =   158000,
            BSplineTangentMethod        =   156000,
            BSplineTangentSource        =   154000,
            BSplineTangent              =   152000,
            BSplineBoundaryData         =   150000,
            BSplineBoundaryClockwiseSense   =   148000,
            BSplineBoundaryCount        =   145000,
            BSplineBoundaryIndex        =   143000,
            BSplineBoundaryPointData    =   140000,
            BSplineBoundaryPointCount   =   130000,
            BSplineBoundaryPoints       =   120000,
            BSplineSurfaceBoundaryCurvesData    =   118000,
            /// <summary>
            /// The precise-trim members descend by 1000 to 112000 and then by 100 to 111500.
            /// </summary>
            BSplineSurfacePreciseTrimCount      =   117000,
            BSplineSurfacePreciseTrimIndex      =   116000,
            BSplineSurfacePreciseTrimCurve      =   115000,
            BSplineSurfacePreciseTrimShow       =   114000,
            BSplineSurfacePreciseTrimOrder      =   113000,
            BSplineSurfacePreciseTrimClosed     =   112000,
            BSplineSurfacePreciseTrimPoleCount  =   111900,
            BSplineSurfacePreciseTrimPole       =   111800,
            BSplineSurfacePreciseTrimWeight     =   111700,
            BSplineSurfacePreciseTrimKnotCount  =   111600,
            BSplineSurfacePreciseTrimKnot       =   111500,

            //NamedGroup  -----------------
            NamedGroupName              =    490000,         //    Named group name link instance
            /// <summary>
            /// The named-group members descend by 10000 from NamedGroupName at 490000 to
            /// NamedGroupGroupProp at 450000.
            /// </summary>
            NamedGroupDescription       =    480000,         //    Named group description
            NamedGroupForwardProp       =    470000,         //    forward properties
            NamedGroupBackwardProp      =    460000,         //    backward properties
            NamedGroupGroupProp         =    450000,         //    named groups

            /// <summary>
            /// The reference members descend by 10000 from 570000. 450000 is unused between
            /// RefScale and RefOffset.
            /// </summary>
            RefFileName             =   570000,         //    Reference Filename
            RefModelName            =   560000,         //    Reference Model Name
            RefLogical              =   550000,         //    Reference Logical Name
            RefDescription          =   540000,         //    Reference Description
            RefDisplay              =   530000,
            RefSnap                 =   520000,
            RefLocate               =   510000,
            RefScaleLS              =   500000,
            RefDisplayRR            =   490000,
            RefUseLights            =   480000,
            RefTransparency         =   470000,
            RefScale                =   460000,
            RefOffset               =   440000,
            RefGeoAttach            =   430000,         //    Reference GEOSPATIAL Attachment
            RefUseAnnotationScale   =   420000,
            RefSymbologyTemplate    =   410000,
            /// <summary>
            /// PreserveUp (250000) ranks above the crop and clip members, which step down by one to
            /// BottomHeight at 249987.
            /// </summary>
            PreserveUp              =   250000,
            LeftCrop                =   249999,
            RightCrop               =   249998,
            FrontCrop               =   249997,
            BackCrop                =   249996,
            TopCrop                 =   249995,
            BottomCrop              =   249994,
            FlipDirection           =   249993,
            ClipOrigin              =   249992,
            ClipWidth               =   249991,
            FrontDepth              =   249990,
            BackDepth               =   249989,
            TopHeight               =   249988,
            BottomHeight            =   249987,
            /// <summary>
            /// DwgCustomObjectProperties shares 500000 with many other members.
            /// </summary>
            DwgCustomObjectProperties =  500000,
            }

        #endregion Sorting Priority
        #endregion Sorting Priority Constants


        /// <summary>
        /// Extended property type converter to handle hatch cell display
        /// </summary>
        internal class HatchCellTypeConverter : ECSimpleStringListTypeConverter
            {
            /// <summary>
            /// The standard-value list is built from the hatch region behind the property's
            /// instance. It holds entries only when that region's DefinitionType is
            /// PatternSource.Cell, so a non-cell hatch, or a missing one, offers no choices.
            /// </summary>
            protected override ICollection GetStandardValueMemberArray (IECPropertyValue propertyValue,
                                                                        ECEnumerablePropertyDescriptor propertyDescriptor)
                {
                // Each call starts with a fresh list, so results from one property value are never
                // mixed into another.
                ArrayList values = new ArrayList();

                // With no instance there is nothing to read, so the empty list comes back at once.
                // The cast that follows is direct, not 'as': a non-null ReferenceObject that is
                // not a HatchRegion throws InvalidCastException, while a null one passes the cast
                // and is stopped by the null test.
                if (null == propertyValue.Instance)
                    return values;

                    // Get the hatch reference
                HatchRegion hatchRef = (HatchRegion) propertyValue.Instance.ReferenceObject;
                // Must be a cell hatch!
                if (null != hatchRef && HatchRegion.PatternSource.Cell == hatchRef.DefinitionType)
                    HatchRegion.GetPatternCellList(values);

                // This point is reached both for a cell hatch, with whatever GetPatternCellList
                // placed in the list, and for a null or non-cell hatch, with the list still empty.
                return values;
                }
            }
        /// <summary>
        /// Extended property type converter to handle named group list display
        /// </summary>
        internal class NamedGroupArrayTypeConverter : ECCustomFormatTypeConverter
            {
            /// <summary>
            /// Constructor
            /// </summary>
            public NamedGroupArrayTypeConverter()
                : base(true)
                {
                }

            /// <summary></summary>
            public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex, CultureInfo culture, string externalString)
                {
                // Not editable
                return null;
                }

            /// <summary></summary>
            public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex)
                {
                // Can't edit this
                return false;
                }

            /// <summary></summary>
            public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                    int unusedIndex, CultureInfo culture, object value)
                {
                // This is a string array property
                IECArrayValue arrayProp = propVal as IECArrayValue;

                // The text depends only on the number of elements in the array, not on the value
                // argument. Anything that is not an IECArrayValue, including null, falls through
                // to the empty string.
                if (null != arrayProp)
                    {
                    // Are we part of only one or multiple group?
                    int count = arrayProp.Count;
                    // Exactly one element selects the singular resource. Every other count,
                    // including 0, goes to the plural resource with the count as its only format
                    // argument; for a count of 3, the integer 3 is passed to String.Format.
                    if (1 == count)
                        return PropertyManager.GetLocalizedString("MemberOfSingle");
                    else
                        return String.Format(PropertyManager.GetLocalizedString("MemberOfPlural"), count);
                    }

                // Empty text, never null, is shown when propVal is not an array value.
                return String.Empty;
                }
            }
            /// <summary>
            /// Extended property type converter to handle named group struct display
            /// </summary>
        internal class NamedGroupStructTypeConverter : ECCustomFormatTypeConverter
            {
            /// <summary>
            /// Constructor
            /// </summary>
            public NamedGroupStructTypeConverter()
                : base(true)
                {
                }

            /// <summary></summary>
            public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex, CultureInfo culture, string externalString)
                {
                // Not editable
                return null;
                }

            /// <summary></summary>
            public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex)
                {
                // Can't edit this
                return false;
                }

            /// <summary></summary>
            public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                    int unusedIndex, CultureInfo culture, object value)
                {
                // This is a struct property
                IECStructValue structVal = propVal as IECStructValue;
                // The displayed text is only the struct's Name member. Any other members of the
                // struct are not shown.
                if (null != structVal)
                    {
                    return structVal["Name"].StringValue;
                    }

                // Empty text, never null, is returned when propVal is not a struct value.
                return String.Empty;
                }
            }
            /// <summary>
            /// Extended property type converter to handle knots
            /// </summary>
        internal class KnotStructTypeConverter : ECCustomFormatTypeConverter
            {
            /// <summary>
            /// Constructor
            /// </summary>
            public KnotStructTypeConverter()
                : base(true)
                {
                }

            /// <summary></summary>
            public override object ConvertFromString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex, CultureInfo culture, string externalString)
                {
                // Not editable
                return null;
                }

            /// <summary></summary>
            public override bool CanConvertFromString(IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                      int unusedIndex)
                {
                // Can't edit this
                return false;
                }

            /// <summary></summary>
            public override string ConvertToString (IECPropertyValue propVal, ECEnumerablePropertyDescriptor propertyDescriptor,
                                                    int unusedIndex, CultureInfo culture, object value)
                {
                // This is a struct property
                IECStructValue structVal = propVal as IECStructValue;
                // Only a struct value can be formatted. A non-struct or null propVal gives the
                // empty string below.
                if (null != structVal)
                    {
                    return String.Format("{0,-9:F4}, {1}",
                                         Convert.ToDouble (structVal["Value"].StringValue),
                                         structVal["Multiplicity"].StringValue);
                    }

                // Empty text, never null, is returned when propVal is not a struct value.
                return String.Empty;
                }
            }

        }
    }
