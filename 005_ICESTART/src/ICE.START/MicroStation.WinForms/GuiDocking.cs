using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Bentley.MicroStation.WinForms
{
    #region Enums

    /// <summary>
    /// The types of windows that can be attached to a  MicroStation's frame window.
    /// </summary>
    public enum AttachmentType
    {
        /// <summary>
        /// The non-zero values are distinct single bits, so a value can be tested with a mask. None
        /// is 0 and has no bits set.
        /// </summary>
        None = 0,
        Peer = 1,
        ToolSettings = 2,
        GuiDockable = 4,
        Popup = 8,
    }

    /// <summary>
    /// Color indexes that can be used for icon foreground and background colors.
    /// </summary>
    public enum ColorIndex : int
    {
        /// <summary>
        /// The default color.
        /// </summary>
        Default = -1,
        /// <summary>
        /// The background color of controls.
        /// </summary>
        ControlBackground = -2,
        /// <summary>
        /// Indexes 0 through 17 name indexed colors. The negative values are markers such as
        /// default, control background, foreground and by-cell.
        /// </summary>
        Black = 0,
        Blue = 1,
        Green = 2,
        Cyan = 3,
        Red = 4,
        Magenta = 5,
        Yellow = 6,
        White = 7,
        LightGrey = 8,
        DarkGrey = 9,
        MediumGrey = 10,
        Transparent = 11,
        DarkBlue = 12,
        Turquoise = 13,
        DarkGreen = 14,
        Maroon = 15,
        Violet = 16,
        DarkYellow = 17,
        /// <summary>
        /// No color given: the default color.
        /// </summary>
        None = Default,
        /// <summary>
        /// Invalid, NotSpecified and Null share Default's value of -1, so they compare equal.
        /// ToString on -1 may return any one of these names.
        /// </summary>
        Invalid = Default,
        NotSpecified = Default,
        Null = Default,
        /// <summary>
        /// The background color of controls.
        /// </summary>
        Background = ControlBackground,
        /// <summary>
        /// The foreground color of controls.
        /// </summary>
        Foreground = -3,
        /// <summary>
        /// The color of the cell that holds the element.
        /// </summary>
        ByCell = -4,
    }

    /// <summary>
    /// Specifies where an icon comes from.
    /// </summary>
    public enum IcoSourceType
    {
        /// <summary>
        /// The input field comes from a Dgn Icon File
        /// </summary>
        Dgnlib = 3,
        /// <summary>
        /// The iciocn file has been compiled resouce
        /// </summary>
        Dll_or_Exe = 2,
        /// <summary>
        /// The input field comes from a Resource*.r or *.bmv file
        /// </summary>
        ResourceFile = 1,
        /// <summary>
        /// The icon comes from a Dgn Icon File (a design file or DGN library)
        /// </summary>
        DGNIcon = Dgnlib,
        /// <summary>
        /// DGNIcon and FromLibrary are aliases for Dgnlib (3). Code that switches on this type
        /// cannot have separate cases for them.
        /// </summary>
        FromLibrary = Dgnlib,
    }

    /// <summary>
    /// Defines the Icon placements for members of Iconcmds in MicroStation
    /// </summary>
    public enum IconId : int
    {
        /// <summary>
        /// Icon ids are negative values, passed to native calls as int. The constructors cast
        /// IconId to int before using it.
        /// </summary>
        TypeSheetModel = -79,
        TypeNormalModel = -78,
        FilledCircle = -77,
        ColorBoundary = -76,
        ToggleOn24Pt = -75,
        ToggleOff24Pt = -74,
        ToggleOn18Pt = -73,
        ToggleOff18Pt = -72,
        ToggleOn14Pt = -71,
        ToggleOff14Pt = -70,
        ToggleOn12Pt = -69,
        ToggleOff12Pt = -68,
        ToggleOn10Pt = -67,
        ToggleOff10Pt = -66,
        ToggleOn8Pt = -65,
        ToggleOff8Pt = -64,
        LineStyle7M = -63,
        LineStyle6M = -62,
        LineStyle5M = -61,
        LineStyle4M = -60,
        LineStyle3M = -59,
        LineStyle2M = -58,
        LineStyle1M = -57,
        LineStyle0M = -56,
        LineWeight15M = -55,
        LineWeight14M = -54,
        LineWeight13M = -53,
        LineWeight12M = -52,
        LineWeight11M = -51,
        LineWeight10M = -50,
        LineWeight9M = -49,
        LineWeight8M = -48,
        LineWeight7M = -47,
        LineWeight6M = -46,
        LineWeight5M = -45,
        LineWeight4M = -44,
        LineWeight3M = -43,
        LineWeight2M = -42,
        LineWeight1M = -41,
        LineWeight0M = -40,
        LineStyle7Wide = -39,
        LineStyle6Wide = -38,
        LineStyle5Wide = -37,
        LineStyle4Wide = -36,
        LineStyle3Wide = -35,
        LineStyle2Wide = -34,
        LineStyle1Wide = -33,
        LineStyle0Wide = -32,
        LineStyleCustDlg = -31,
        LineStyleEdit = -30,
        LineStyleCustom = -29,
        /// <summary>
        /// The line-weight ids run from -26 down to -11 in reverse order, so LineWeight0 is -11 and
        /// LineWeight15 is -26.
        /// </summary>
        LineWeight15 = -26,
        LineWeight14 = -25,
        LineWeight13 = -24,
        LineWeight12 = -23,
        LineWeight11 = -22,
        LineWeight10 = -21,
        LineWeight9 = -20,
        LineWeight8 = -19,
        LineWeight7 = -18,
        LineWeight6 = -17,
        LineWeight5 = -16,
        LineWeight4 = -15,
        LineWeight3 = -14,
        LineWeight2 = -13,
        LineWeight1 = -12,
        LineWeight0 = -11,
        /// <summary>
        /// The by-cell and by-level ids sit in a separate range near -60500, not next to the
        /// numbered weights and styles.
        /// </summary>
        LineWeightByCell = -60507,
        LineWeightByLevel = -60506,
        LineStyle7 = -10,
        LineStyle6 = -9,
        LineStyle5 = -8,
        LineStyle4 = -7,
        LineStyle3 = -6,
        LineStyle2 = -5,
        LineStyle1 = -4,
        LineStyle0 = -3,
        /// <summary>
        /// These are the general ByCell and ByLevel ids. They differ from the line-weight by-cell
        /// and by-level ids above.
        /// </summary>
        ByCell = -60518,
        ByLevel = -60517,
        WarningMessage9x9 = -40065,
        Gradient = -15309,
        PlaceFenceBlock = -40001,
        BlankMessageIcon = -40060,
        NamedFenceDelete = -15603,
        GradientTab = -15312,
        ColorBookTab = -15311,
        TrueColorTab = -15310,
        IndexedColorTab = -15313,
        ToggleCheck = -14001,
        FromLibTextStyle = -6311,
        ChangedLibTextStyle = -6310,
        LockedTextStyle = -6309,
        TextStyleBrowse = -6308,
        ActiveTextStyle = -6307,
        TextStyle = -6306,
        TextRSCFont = -6305,
        TextSHXFont = -6304,
        TextTTFont = -6303,
        TextHideDetails = -6302,
        TextShowDetails = -6301,
        SharedFile_31x31_Color = -6860,
        SharedFile_23x23_Color = -6859,
        SharedFile_19x17_Color = -6858,
        AutocadFile_31x31_Color = -6857,
        AutocadFile_23x23_Color = -6856,
        /// <summary>
        /// This shares -97 with AutocadFile_15x15_Color, so both names resolve to the same icon and
        /// compare equal.
        /// </summary>
        AutocadFile_16x16_Color = -97,
        MicroStation_2D_31x31_Color = -6854,
        MicroStation_2D_23x23_Color = -6853,
        MicroStation_2D_19x17_Color = -6852,
        MicroStation_2D_15x15_Color = -6851,
        MicroStationFileV7_31x31_Color = -6850,
        MicroStationFileV7_23x23_Color = -6849,
        MicroStationFileV7_19x17_Gray = -6848,
        MicroStationFileV7_19x17_Color = -6847,
        MicroStationFileV7_15x15_Gray = -6846,
        MicroStationFileV7_15x15_Color = -6845,
        Signed_31x31_Color = -6844,
        Signed_23x23_Color = -6843,
        Signed_19x17_Color = -6842,
        Signed_15x15_Color = -6841,
        Protected_31x31_Color = -6840,
        Protected_23x23_Color = -6839,
        Protected_19x17_Color = -6838,
        Protected_15x15_Color = -6837,
        MicroStationFile_31x31_Color = -6836,
        MicroStationFile_23x23_Color = -6835,
        UnknownFileLG = -6834,
        UnknownFileMD = -6833,
        UnknownFile = -6832,
        RemoteDrive = -6831,
        CDRom = -6830,
        RemovableDrive = -6829,
        LocalDrive = -6828,
        CurrentMacDirectoryFolderMD = -6827,
        OpenMacDirectoryFolderMD = -6826,
        MacDirectoryFolderMD = -6825,
        CurrentMacDirectoryFolderLG = -6824,
        OpenMacDirectoryFolderLG = -6823,
        MacDirectoryFolderLG = -6822,
        CurrentMacDirectoryFolder = -6821,
        OpenMacDirectoryFolder = -6820,
        MacDirectoryFolder = -6819,
        CurrentVolumeFolderMD = -6818,
        OpenVolumeFolderMD = -6817,
        VolumeFolderMD = -6816,
        CurrentVolumeFolderLG = -6815,
        OpenVolumeFolderLG = -6814,
        VolumeFolderLG = -6813,
        CurrentVolumeFolder = -6812,
        OpenVolumeFolder = -6811,
        VolumeFolder = -6810,
        CurrentDirectoryFolderMD = -6809,
        OpenDirectoryFolderMD = -6808,
        SubDirectoryFolderMD = -6807,
        CurrentDirectoryFolderLG = -6806,
        OpenDirectoryFolderLG = -6805,
        SubDirectoryFolderLG = -6804,
        CurrentDirectoryFolder = -6803,
        OpenDirectoryFolder = -6802,
        SubDirectoryFolder = -6801,
        Is3D_15x15 = -106,
        Is2D_15x15 = -105,
        Viewport_19x17_Gray = -104,
        Viewport_15x15_Gray = -103,
        Viewport_19x17_Color = -102,
        Viewport_15x15_Color = -101,
        AutocadFile_19x17_Gray = -100,
        AutocadFile_15x15_Gray = -99,
        AutocadFile_19x17_Color = -98,
        AutocadFile_15x15_Color = -97,
        MicroStationFile_19x17_Gray = -96,
        MicroStationFile_15x15_Gray = -95,
        MicroStationFile_19x17_Color = -94,
        MicroStationFile_15x15_Color = -93,
        CheckerBoard_15x15 = -92,
        ViewGroupTemp_19x17 = -91,
        ViewGroup_19x17 = -90,
        DimStyle_15x15 = -89,
        LevelLockMark = -88,
        UnusedMark = -87,
        MicroStationOnline = -86,
        CheckMark = -85,
        SmallUpTriangle = -84,
        Binoculars = -83,
        Globe = -82,
        SendMail = -81,
        VBAIDE = -80,
        /// <summary>
        /// These two ids are not adjacent to the other preference icons and count downward.
        /// </summary>
        PrefIconBox1 = -15401,
        PrefIconBox2 = -15402,
        /// <summary>
        /// These four names are aliases for the color tab ids, so Swatches24 == IndexedColorTab and
        /// so on.
        /// </summary>
        Swatches24 = IndexedColorTab,
        TrueColor24 = TrueColorTab,
        ColorBooks24 = ColorBookTab,
        FillTab24 = GradientTab,
    }

    /// <summary>
    /// Defines what color scheme the icon is designed for.
    /// </summary>
    public enum IconStyle
    {
        /// <summary>
        /// Normal icon colorings.
        /// </summary>
        Normal = 0x0000,
        /// <summary>
        /// Light gray is selected.
        /// </summary>
        LightGrey = 0x0001,
        /// <summary>
        /// Dark gray is selected.
        /// </summary>
        DarkGrey = 0x0002,
        /// <summary>
        /// Disabled icon colorings.
        /// </summary>
        Disabled = 0x0003,
        /// <summary>
        /// Normal icon colorings, under the other names callers use.
        /// </summary>
        Standard = Normal,
        /// <summary>
        /// All of these aliases equal Normal (0). The styles form a plain sequence, not bits:
        /// LightGrey | DarkGrey gives 3, which is Disabled.
        /// </summary>
        Default = Normal,
        Regular = Normal,
        NormalColor = Normal,
        None = Normal,
        /// <summary>
        /// Full color icon.
        /// </summary>
        Color = 0x0004,
        /// <summary>
        /// Icon drawn for a menu.
        /// </summary>
        Menu = 0x0005,
        /// <summary>
        /// Large icon.
        /// </summary>
        Large = 0x0006,
    }

    /// <summary>
    /// Describes the types of icons for MicroStation
    /// </summary>
    public enum IconType
    {
        /// Used only for IconPopup items.
        IconPopup = 1766879088,
        /// Small BMP or Large BMP.
        SmallOrLargeBitmap = 1114919756,
        /// Small BMP.
        Bitmap = 1114207309,
        /// Windows ICO.
        WindowsIcon = 1464427374,
        /// Resource ICO.
        Custom = 1231253358,
        /// Used only for IconCmdLargeIcon items.
        Large = 1766018151,
        /// Used only for IconCmdSmallIcon items.
        Small = 1766019949,
        /// Use this if you want MicroStation to go looking for one of the above icon types.
        SmallOrLarge = 0,
        /// Resource ICO (same as Custom).
        Icon = Custom,
        /// Icon looked up by its name.
        FromName = 1315007845,
        /// Single byte (indexed color) icon, looked up by its name.
        SingleByteIcon = 1396853091,
        /// 32x32 palette icon.
        Palette32x32 = 1349268274,
        /// Icon of an element type.
        ElementType = 1164727417,
        /// The primary icon of an application.
        PrimaryIconId = 1349667172,
        /// Named PNG image.
        NamedPng = 1313893991,
        /// Scalable (vector) icon.
        Scalable = 1399021932,
        /// Icon of a command window user icon.
        CmdWindowUsrIcon = 1129796937,
    }

    /// <summary>
    /// The Resource type for hidden commands, unnamed tools, named tools and icon popups.
    /// </summary>
    public enum RType
    {
          /// Resource Type definition for an Icon Toggle Cmd
        ToggleIcon = 1952926051,
          /// Resource Type Definition for Icon Popup
        IconPopup = 1766879088,
          /// Resource Type Definition for Icon Command
        IconCmdX = 1766026584,
          /// Resource Type Definition for Icon Command
        IconCmd = 1766026596,
          /// Resource Type Definition for Named Tool Box
        NamedToolBox = 1852658754,
          /// Resource Type Definition  Named Tool
        NamedTool = 1852658796,
          /// Resource Type Definition for Un-named Tool Box 
        ToolBox = 1950510968,
          /// Resource Type Definition for Icon Command with Large icons
        IconCmdLargeIcon = 1766018151,
          /// Resource Type Definition for Icon Command with Small icons
        IconCmdSmallIcon = 1766019949,
          /// Resource Type Definition for Command in a Combobox.
        ComboBox = 1668104824,
          /// Resource Type Definition for Hidden Icon Command
        Icon = 1231253358
    }

    /// <summary>
    /// Defines the way a floating an Image can be expanded.
    /// </summary>
    public enum WindowMovingCorner
    {
        /// Corner dragged to upper left corner.
        UpperLeft = 0,
        /// Corner dragged to lower left corner.
        LowerLeft = 1,
        /// Corner dragged to lower right corner.
        LowerRight = 2,
        /// Corner dragged to upper right corner.
        UpperRight = 3,
        /// Corner dragged such that X and Y sides may be freely resized.
        All = 4,
        /// Same as all.
        AllResize
    }
    #endregion

    #region Structs
    /// <summary>
    /// Class that contains all the definations for MS GUI Dockable windows.
    /// </summary>
    /// <remarks>
    /// IGuiDockable is an interface that allows MicroStation GUI Windows be treated as Dockable.
    /// Dockable windows will autohide when the user takes the mouse cursor out of the attachment area.<br/>
    /// IGuiDockable allows MicroStation to 'know' the characteristics of when the docking windows will pop out as well as the size.
    /// </remarks>
    public interface IGuiDockable
    {
        /// <summary>
        /// U1 marshals the bool as a single byte instead of a four-byte Win32 BOOL. The native
        /// caller must read one byte.
        /// </summary>
        [return: MarshalAs (UnmanagedType.U1)]
        bool GetDockedExtent (GuiDockPosition dockPosition, ref GuiDockExtent extentFlag, ref System.Drawing.Size dockSize);
        /// <summary>
        /// Same single-byte bool marshalling as above. newSize is passed by ref, so the
        /// implementation can change the proposed size.
        /// </summary>
        [return: MarshalAs (UnmanagedType.U1)]
        bool WindowMoving (WindowMovingCorner corner, ref System.Drawing.Size newSize);
    }

    /// <summary>
    /// An enumeration of how a docking window is docked into a frame window.
    /// </summary>
    public enum GuiDockPosition:int
    {
        /// <summary>
        /// Left docking window attached to the middle of the left side of
        /// frame window's client area, extending the top-left to bottom-left.
        /// </summary>
        Left = 1,
        /// <summary>
        /// Right docking window attached to the middle of  the right side of frame 
        /// window's client area, extending from top-right to bottom-right.
        /// </summary>
        Right,
        /// <summary>
        /// Top docking window attached to the top side of the frame window 
        /// client area from top-left to top-right. Bottom docking window 
        /// attached to the bottom side of the frame window client area
        /// from bottom-left to bottom-right.
        /// </summary>
        Top,
        /// <summary>
        /// Bottom docking window attached to the bottom side of the frame 
        /// window client area from bottom-left to bottom-right.
        /// </summary>
        Bottom,
        /// <summary>
        /// A value that indicates that the Dockable Window was docked
        /// but is no longer visible.
        /// </summary>
        NotShown,
        /// <summary>
        /// A special case center window.
        /// </summary>
        Center,
        /// <summary>
        /// Never indicate that the Dockable Window should be automatically docked.
        /// </summary>
        NotDocked = 0,
    }

    /// <summary>
    /// An enumeration of how the width or height of a dialog is adjusted.
    /// </summary>
    public enum GuiDockExtent
    {
        /// <summary>
        /// Don't care how the width or height of a dialog is adjusted.
        /// </summary>
        DontCare = 0x0000,
        /// <summary>
        /// Full width or height.
        /// </summary>
        FullWidthOrHeight = 0x0001,
        /// <summary>
        /// Specified width or height in pixels.
        /// </summary>
        Specified = 0x0002,
        /// <summary>
        /// A control is not align on the form.
        /// </summary>
        InvalidRegion = 0x0003,
    }
    #endregion
}
